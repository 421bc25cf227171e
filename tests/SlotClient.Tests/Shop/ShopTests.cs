/*
 * Runs the client from its Loading scene into the lobby against a new in-process GameServer.Server
 * for each test, each with its own temporary data folder. It exercises the shop, promo, starter
 * gift, VIP, sales-promotion and out-of-coins flows by clicking UI paths and checking labels, the
 * client's DataStoreAgent and the server's User. PaidIAP stands in for the store. With no instance
 * set, a buy shows the Failure dialog. With one set, pay answers a receipt at once, or with Hold
 * keeps the callback for the test to answer later. Tests that need a returning player change
 * server state first and then call Restart.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// A store that takes every payment (test code only): the receipt is a purchase id and a signature.
class PaidIAP : IAP
{
	/// <summary>
	/// The callback kept by pay while Hold is set; the test calls it with a receipt, or with an
	/// empty string for a failed payment.
	/// </summary>
	public Action<string> Held;
	public bool Hold;

	/// <summary>
	/// Installs a new instance as the IAP singleton, so the client's purchases go through it.
	/// </summary>
	public static PaidIAP Use()
	{
		PaidIAP p = new PaidIAP();
		instance = p;
		return p;
	}

	/// <summary>
	/// With no instance, purchases fail and the client shows its Failure dialog.
	/// </summary>
	public static void Unpaid() { instance = null; }

	/// <summary>
	/// For sku chips_3 the receipt's purchase is order-chips_3.
	/// </summary>
	public override void pay(string sku, Action<string> callback)
	{
		if (Hold) Held = callback;
		else callback("{\"purchase\":\"order-" + sku + "\",\"signature\":\"sig\"}");
	}
}

// The shop, offers and bonuses from the lobby, as the Player runs them, against the server stand-in.
[Collection("lobby")]
public class ShopTests : IDisposable
{
	readonly GameServer.Server srv = new GameServer.Server();

	public ShopTests()
	{
		// The engine root is four directories above this source file, taken from the
		// compiler-supplied path.
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		// A fresh data folder per test makes each run a new player with 50,000 chips.
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "shop-tests-" + Guid.NewGuid().ToString("N"));
		PaidIAP.Unpaid();
		// These static flags survive between tests, so they are reset before the lobby starts.
		StoreKeys.isNotShowPromo = false;
		StoreKeys.isVipPrivPopup = false;
		ServerFixture.Serve(srv);
		Start();
	}

	public void Dispose()
	{
		PaidIAP.Unpaid();
		// Stop lets a pending chip-log flush reach this server before it shuts down.
		ServerFixture.Stop(srv);
	}

	static string Here([CallerFilePath] string f = "") { return f; }

	static void Start()
	{
		EngineHost.LoadScene("Loading");
		// A filled token-count label shows that the lobby has loaded the user's data from the
		// server.
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("topUI/btnCollection/tokenCountLabel") != "");
		EngineHost.RunFor(0.2f);
	}

	// The player comes back (not new): the lobby's start-of-run popups show again.
	void Restart()
	{
		DataStoreAgent.Instance().ClearInterSceneParamInt("new_user_free_cnt");
		StoreKeys.isNotShowPromo = false;
		StoreKeys.isVipPrivPopup = false;
		Start();
	}

	static GameObject Obj(string path) { return EngineHost.Find("UI Root/" + path); }
	/// <summary>
	/// A path with no object counts as hidden.
	/// </summary>
	static bool Shown(string path) { GameObject g = Obj(path); return g != null && g.activeInHierarchy; }
	static T Get<T>(string path) { return Obj(path).GetComponent<T>(); }
	static string Label(string path) { return Get<UILabel>(path).text; }
	static void Click(string path) { EngineHost.Click("UI Root/" + path); }
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }

	void OpenShop()
	{
		Click("topUI/btnShop");
		// Item 5 is the last of the six offers (0 to 5), so all of them are built once it shows.
		ServerFixture.Until(() => Shown("ShopPrefab/dlg/shopItem5"));
		EngineHost.RunFor(0.1f);
	}

	[Fact]
	public void ShopShowsSixOffersAndAnUnpaidBuyShowsTheFailureWithTheBalanceUnchanged()
	{
		OpenShop();
		Assert.Equal("Best value!", Label("ShopPrefab/dlg/upperPrompt"));
		Assert.Equal("55,000", Label("ShopPrefab/dlg/shopItem1/qian"));
		Assert.Equal("60,000", Label("ShopPrefab/dlg/shopItem1/qian2"));
		Assert.Equal("x1", Label("ShopPrefab/dlg/shopItem1/vip/baifenbi"));
		Assert.Equal("5pts", Label("ShopPrefab/dlg/shopItem1/vip/pts"));
		Assert.Equal("$4.99", Label("ShopPrefab/dlg/shopItem1/anniu/anniuLabel"));
		Assert.Equal("1,800,000", Label("ShopPrefab/dlg/shopItem5/qian2"));
		// No PaidIAP is installed, so this buy fails.
		Click("ShopPrefab/dlg/shopItem1/anniu");
		EngineHost.RunFor(0.2f);
		Assert.True(Shown("Failure/Dlg"));
		Assert.False(Shown("PurchasePending"));
		Assert.Equal("50,000", Label("xiaui/MyInfo/cash"));
		Assert.Equal(50000, DataStoreAgent.Instance().getUserChip());
		// After the failure the buy button is enabled again.
		Assert.True(Get<UIButton>("ShopPrefab/dlg/shopItem1/anniu").isEnabled);
		Click("Failure/Dlg/ok");
		EngineHost.RunFor(0.1f);
		Assert.False(Shown("Failure"));
	}

	[Fact]
	public void PendingDialogChecksWhileTheStoreWorks()
	{
		PaidIAP store = PaidIAP.Use();
		// Hold keeps the store's callback, so the purchase stays pending.
		store.Hold = true;
		OpenShop();
		Click("ShopPrefab/dlg/shopItem0/anniu");
		EngineHost.RunFor(0.1f);
		Assert.Equal("Checking payment status...", Label("PurchasePending/Dlg/text"));
		Assert.False(Shown("PurchasePending/Dlg/yes"));
		// The button stays disabled while the payment is pending.
		Assert.False(Get<UIButton>("ShopPrefab/dlg/shopItem0/anniu").isEnabled);
		// An empty receipt closes the pending dialog and shows the failure.
		store.Held("");
		EngineHost.RunFor(0.1f);
		Assert.False(Shown("PurchasePending"));
		Assert.True(Shown("Failure"));
	}

	[Fact]
	public void ShopClosedWhileAPaymentIsPendingStillGetsItsVipPointsAndExtra()
	{
		PaidIAP store = PaidIAP.Use();
		store.Hold = true;
		OpenShop();
		Click("ShopPrefab/dlg/shopItem2/anniu");
		// The shop is closed before the store answers.
		Click("ShopPrefab/dlg/close");
		EngineHost.RunFor(0.1f);
		// The receipt arrives with the shop gone: the VIP points (10) and the VDK extra (120,000)
		// are still credited.
		store.Held("{\"purchase\":\"order-chips_3\",\"signature\":\"sig\"}");
		EngineHost.RunFor(0.1f);
		Assert.Equal(10, VipLogic.Instance.VipPoint);
		Assert.Equal(120000, DataStoreAgent.Instance().GetUserExtraConfLong("VDK"));
		Assert.Null(Obj("ShopPrefab"));
	}

	[Fact]
	public void PaidPurchaseCreditsCoinsVipExtraAndPointsAndBonusListThenQueuesTheReceipt()
	{
		User.VipPoints = 100;
		// Restart makes the lobby load the server's 100 VIP points.
		Restart();
		// Closes the starter gift that a returning player sees at the lobby start.
		Click("GiftModal/dlg/close");
		PaidIAP.Use();
		OpenShop();
		// With 100 VIP points the multiplier on offer 2 is x1.1, against x1 for a new player.
		Assert.Equal("x1.1", Label("ShopPrefab/dlg/shopItem2/vip/baifenbi"));
		Click("ShopPrefab/dlg/shopItem2/anniu");
		// 120,000 + 20,000 added + 10 % VIP extra on the 120,000 base
		Assert.Equal(50000 + 140000 + 12000, DataStoreAgent.Instance().getUserChip());
		// 100 + 10 points for chips_3.
		Assert.Equal(110, VipLogic.Instance.VipPoint);
		Assert.Equal(120000 + 12000, DataStoreAgent.Instance().GetUserExtraConfLong("VDK"));
		// The receipt is queued in the "verify" log, and the server gets the points later.
		Assert.Contains(LocalStorageHelper.readLog("verify"), l => l.Contains("order-chips_3"));
		ServerFixture.Until(() => User.VipPoints == 110);
		// The starter gift's bonus list: 200000 >> 2 coins and 21 >> 2 free spins.
		Click("topUI/btnGifts");
		ServerFixture.Until(() => Shown("GiftModal"));
		Click("GiftModal/dlg/buy");
		// 152,000 from the purchase (140,000 + 12,000), plus the gift's 50,000.
		Assert.Equal(50000 + 152000 + 50000, DataStoreAgent.Instance().getUserChip());
		Assert.Equal(5, LocalStorageHelper.GetMiscIntConf("present_user_free_cnt"));
		Assert.Equal(1, DataStoreAgent.Instance().GetGiftUsedCnt(10001));
	}

	[Fact]
	public void PromoTileCountsDownAndBuysThroughTheStore()
	{
		string tile = "menuView/Widget/2001";
		// The countdown reads between 00:58:00 and 00:59:59.
		Assert.Matches("^00:5[89]:[0-5][0-9]$", Label(tile + "/downCountLabel"));
		Click(tile);
		EngineHost.RunFor(0.1f);
		// Without a store the promo buy fails and the chips stay at 50,000.
		Assert.True(Shown("Failure"));
		Assert.Equal(50000, DataStoreAgent.Instance().getUserChip());
		Click("Failure/Dlg/ok");
		PaidIAP.Use();
		Click(tile);
		// chips_2 base 55,000 with the promo's 20,000 in place of the shop's 5,000
		Assert.Equal(50000 + 75000, DataStoreAgent.Instance().getUserChip());
		// After the buy the promo data is cleared, and the tile is removed one frame later.
		Assert.Null(DataStoreAgent.Instance().GetPromoData());
		EngineHost.RunFor(0.1f);
		Assert.Null(Obj(tile));
	}

	[Fact]
	public void ClosingTheShopShowsThePromoModalOnceTheStarterGiftIsBought()
	{
		// Marks starter gift 10001 as bought on the server, so Restart shows no GiftModal.
		User.ExtraConf["activity_gift_10001"] = 1;
		Restart();
		Assert.False(Shown("GiftModal"));
		OpenShop();
		Click("ShopPrefab/dlg/close");
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("PromoModal"));
		Assert.Matches("^00:5[89]:[0-5][0-9]$", Label("PromoModal/dlg/downCountLabel"));
		Click("PromoModal/dlg/buy");
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("Failure"));
		// The failure shows over the PromoModal, which stays open.
		Assert.True(Shown("PromoModal"));
		Assert.Equal(50000, DataStoreAgent.Instance().getUserChip());
	}

	[Fact]
	public void StarterGiftShowsAtTheLobbyStartWithItsPictureAndFromTheGiftsButton()
	{
		// A new player's first lobby start shows no gift; after Restart marks a returning player,
		// it does.
		Assert.False(Shown("GiftModal"));
		Restart();
		ServerFixture.Until(() => Shown("GiftModal"));
		// The gift's picture texture has been loaded.
		Assert.NotNull(Get<UITexture>("GiftModal/dlg/bgSprite").mainTexture);
		Click("GiftModal/dlg/buy");
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("Failure"));
		Click("Failure/Dlg/ok");
		Click("GiftModal/dlg/close");
		EngineHost.RunFor(0.1f);
		Assert.False(Shown("GiftModal"));
		Click("topUI/btnGifts");
		ServerFixture.Until(() => Shown("GiftModal"));
	}

	[Fact]
	public void VipMonthlyBonusPaysLastMonthsPurchasesAndDailyFreeSpins()
	{
		// Subtracting the day of the month gives the last day of the previous month.
		DateTime last = DateTime.UtcNow.AddDays(-DateTime.UtcNow.Day);
		User.VipPoints = 100;
		User.ExtraConf["VDK"] = 300;
		// Packs the day into the low 8 bits, the month into bits 8 to 11 and the year from bit 12
		// up.
		User.ExtraConf["VDD"] = (last.Year << 12) | (last.Month << 8) | last.Day;
		Restart();
		ServerFixture.Until(() => Shown("VIPWelcome"));
		// VIP 1: 1000 % of last month's 300 coins bought, 5 free spins a day
		Assert.Equal("3000", Label("VIPWelcome/coins"));
		Assert.Equal("5", Label("VIPWelcome/freeSpins"));
		Click("VIPWelcome/claim");
		// 50,000 + the 3,000 bonus.
		Assert.Equal(53000, DataStoreAgent.Instance().getUserChip());
		Assert.Equal(5, LocalStorageHelper.GetMiscIntConf("present_user_free_cnt"));
		// Claiming resets the month's purchase total VDK to 0.
		Assert.Equal(0, DataStoreAgent.Instance().GetUserExtraConfLong("VDK"));
		EngineHost.RunFor(0.1f);
		Assert.False(Shown("VIPWelcome"));
	}

	[Fact]
	public void NewUserBonusShowsForANewPlayerAndNoClearsTheFreeSpins()
	{
		// A fresh data folder means a new player, so the bonus shows at the first lobby start.
		Assert.True(Shown("newUserBonus"));
		Assert.Equal("50,000", Label("newUserBonus/NewUserBonusDlg/money"));
		Assert.Equal("coins & 5 free spins!", Label("newUserBonus/NewUserBonusDlg/text2"));
		Assert.Equal("Collect Free Coin Bonus every 60 minutes!", Label("newUserBonus/NewUserBonusDlg/Collect"));
		Click("newUserBonus/NewUserBonusDlg/no");
		Assert.False(Shown("newUserBonus"));
		// No removes the carried free-spin count.
		Assert.Null(DataStoreAgent.Instance().GetInterSceneParamInt("new_user_free_cnt"));
	}

	[Fact]
	public void SalesPromotionShowsProgressAndClaimsAFinishedDay()
	{
		// Sets task 0_0 to 1, which the lobby shows as a day ready to claim (stat1), with a count
		// of 1 on tab 0.
		User.Tasks["0_0"] = 1;
		SalesPromotionLogic.Instance.SetProgressSyncFlag(false);
		Restart();
		ServerFixture.Until(() => Shown("SalesPromotion/t0d1/stat0"));
		// Progress text of $0 out of $4.99, with color markup between the two parts.
		Assert.Contains("$0[-][fff22a]/[-][5aff00]$4.99", Label("SalesPromotion/t0d1/infoLabel"));
		Assert.Equal("5,000", Label("SalesPromotion/t0d0/coinsLabel"));
		Assert.True(Shown("SalesPromotion/t0d0/stat1"));
		Assert.True(Shown("SalesPromotion/t0d2/stat3"));
		Assert.True(Shown("SalesPromotion/t1d0/stat0"));
		Assert.Equal("1", Label("SalesPromotion/tab0/count"));
		Click("SalesPromotion/t0d0/stat1");
		ServerFixture.Until(() => Shown("SalesPromotion/t0d0/stat2"));
		// 50,000 + the day's 5,000 coins.
		Assert.Equal(55000, DataStoreAgent.Instance().getUserChip());
		// The server moves the task to 2, claimed, and the tab count drops to 0.
		Assert.Equal(2, User.Tasks["0_0"]);
		Assert.Equal("0", Label("SalesPromotion/tab0/count"));
		Click("SalesPromotion/close");
		EngineHost.RunFor(0.1f);
		Assert.False(Shown("SalesPromotion"));
	}

	const string Bottom = "mainCamera/Bottom/";

	// Enters FruitFiesta from its lobby tile, with the server's chips set first.
	void EnterFruitFiesta(long chips)
	{
		// Chips are set on the server before Restart, so the lobby and the machine load this
		// balance.
		User.Chips = chips;
		Restart();
		Click("menuView/Widget/s1/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == "FruitFiesta" && HitMillionsCasinoSDK._isInitGameOK && Shown(Bottom + "BtnSpin"));
		EngineHost.RunFor(2);
	}

	[Fact]
	public void MachineShopOpensFromItsBuyButtonAndAnUnpaidBuyFails()
	{
		EnterFruitFiesta(50000);
		Click("mainCamera/Top/Buy");
		ServerFixture.Until(() => Shown("ShopPrefab/dlg/shopItem5"));
		// The shop opened in the machine scene is scaled 3, checked to 2 decimal places.
		Assert.Equal(3f, Obj("ShopPrefab").transform.localScale.x, 2);
		Click("ShopPrefab/dlg/shopItem2/anniu");
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("Failure"));
		Assert.Equal("50,000", Label(Bottom + "MyInfo/MyCashLabel"));
	}

	[Fact]
	public void OutOfCoinsOpensTheMiniShopWhoseMoreOpensTheShop()
	{
		// 5 chips are too few for a spin, so the spin opens the out-of-coins flow.
		EnterFruitFiesta(5);
		Click(Bottom + "BtnSpin");
		ServerFixture.Until(() => Shown("minishop/dlg/mini_jinbi"));
		Assert.Equal("$49.99", Label("minishop/dlg/mini_jinbi/money"));
		Assert.Equal("650,000 COINS + 150,000 COINS", Label("minishop/dlg/mini_jinbi/coins"));
		Click("minishop/dlg/mini_jinbi");
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("Failure"));
		Assert.Equal(5, DataStoreAgent.Instance().getUserChip());
		Click("Failure/Dlg/ok");
		Click("minishop/dlg/more_coins");
		ServerFixture.Until(() => Shown("ShopPrefab/dlg/shopItem5"));
		Assert.False(Shown("minishop"));
	}

	[Fact]
	public void OutOfCoinsOffersTheDailyFreeCoinsWhileAnyAreLeft()
	{
		EnterFruitFiesta(5);
		// With 2 daily free-coin grants left, the free-coins dialog shows in place of the mini
		// shop.
		LocalStorageHelper.UpdateMiscIntConf("daily_free_coins_count", 2);
		Click(Bottom + "BtnSpin");
		string dlg = "dailyFreeCoinsDlg(Clone)";
		ServerFixture.Until(() => Shown(dlg));
		Assert.False(Shown("minishop"));
		Assert.Equal("2", Label(dlg + "/NewUserBonusDlg/text2"));
		Click(dlg + "/NewUserBonusDlg/collect");
		// 5 + 2,000 coins, and the grants left drop from 2 to 1.
		Assert.Equal(2005, DataStoreAgent.Instance().getUserChip());
		Assert.Equal(1, LocalStorageHelper.GetMiscIntConf("daily_free_coins_count"));
		EngineHost.RunFor(1);
		// The machine's cash label catches up after a second.
		Assert.Equal("2,005", Label(Bottom + "MyInfo/MyCashLabel"));
		Assert.False(Shown(dlg));
	}

	[Fact]
	public void NewUserBonusYesTakesThePlayerToPirateWithTheFreeSpins()
	{
		// the lobby fetches each open machine's data a moment after it starts
		ServerFixture.Until(() => DataStoreAgent.Instance().GetGameData("s3") != null);
		// Yes only works once the s3 data above has arrived.
		Click("newUserBonus/NewUserBonusDlg/yes");
		Assert.False(Shown("newUserBonus"));
		ServerFixture.Until(() => EngineHost.SceneName == "Pirate" && HitMillionsCasinoSDK._isInitGameOK);
		// the machine's data came with the lobby, so its engine starts and shows the balance
		ServerFixture.Until(() => Label(Bottom + "MyInfo/MyCashLabel") == "50,000");
		// The 5 free spins are carried into Pirate as the new_user_free_cnt parameter.
		Assert.Equal(5, DataStoreAgent.Instance().GetInterSceneParamInt("new_user_free_cnt"));
	}
}
