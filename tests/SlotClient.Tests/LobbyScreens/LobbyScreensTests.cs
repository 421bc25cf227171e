/*
 * Drives the lobby through its UI the way a player would and checks each screen against the
 * server's records of the player. Each test gets a fresh data folder and a server built from a
 * copy of the test data, with FruitFiesta's trigger blocks removed. The client is then loaded to
 * the lobby. When a test edits the server's User record, it calls Start again, because the client
 * picks up server values only while loading into the lobby. Dispose stops the server after every
 * test.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// The lobby's screens as a player opens them from the lobby's buttons, against the server stand-in on loopback ports.
[Collection("lobby")]
public class LobbyScreensTests : IDisposable
{
	readonly GameServer.Server srv;

	public LobbyScreensTests()
	{
		// Here() gives this source file's own path at compile time, so the root is four
		// directories above this file wherever the tests run.
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		// A new GUID folder per test instance keeps the client's saved data and the server data
		// copy apart from every other test.
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N"));
		// FruitFiesta without trigger blocks: no mini-game holds the spin that completes an achievement.
		string data = Path.Combine(EngineHost.DataPath, "server"), s1 = Path.Combine(data, "static", "gd", "s1_1");
		// The server works on a copy, so the edits below and the state written during a test never
		// touch the test data in the build output.
		ServerFixture.Copy(Path.Combine(AppContext.BaseDirectory, "data"), data);
		JsonObject c = JsonNode.Parse(File.ReadAllText(s1)).AsObject();
		foreach (string k in new[] { "scatter", "bonus", "gift", "box", "prizePot" }) c.Remove(k);
		File.WriteAllText(s1, c.ToJsonString());
		srv = new GameServer.Server(data);
		ServerFixture.Serve(srv);
		// With the flag off, a player with no profile gets the profile dialog in the lobby, which
		// NewPlayerSavesTheProfileAndSeesItInMyInfo relies on.
		StoreKeys.isNotShowProfileUI = false;
		// The player logs in and reaches the lobby before any test body runs.
		Start();
	}

	// A chip flush still on its way when the server stops would hold the client's flush flag for the next test.
	public void Dispose() { ServerFixture.Stop(srv); }

	static string Here([CallerFilePath] string f = "") { return f; }

	/// <summary>
	/// Reloads the client from the Loading scene into the lobby. The wait also needs a non-empty
	/// token label, which is set only once the lobby has its player data. The extra 0.2 s lets the
	/// lobby finish setting itself up before a test clicks.
	/// </summary>
	static void Start()
	{
		EngineHost.LoadScene("Loading");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("topUI/btnCollection/tokenCountLabel") != "");
		EngineHost.RunFor(0.2f);
	}

	static GameObject Find(string path) { return EngineHost.Find("UI Root/" + path); }
	static T Get<T>(string path) { return Find(path).GetComponent<T>(); }
	static string Label(string path) { return Get<UILabel>(path).text; }
	/// <summary>
	/// Fails the test if nothing took the click, then steps one 20 ms frame so the click's handlers
	/// have run before the next assertion.
	/// </summary>
	static void Click(string path) { Assert.True(EngineHost.Click("UI Root/" + path)); EngineHost.Step(0.02f); }
	/// <summary>
	/// A missing object counts as not shown. activeInHierarchy also treats an object whose parent
	/// is inactive as hidden.
	/// </summary>
	static bool Shown(string path) { GameObject g = Find(path); return g != null && g.activeInHierarchy; }
	/// <summary>
	/// The server's record for the player the client is logged in as, looked up by the client's
	/// current uid.
	/// </summary>
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }

	[Fact]
	public void SettingsTurnSoundOffAndOnThenContactCloses()
	{
		Click("topUI/btnSetting");
		// The sprite name tracks the sound state. One tap turns it off, turns the SoundManager
		// flag off and disables the UI camera's AudioSource.
		Assert.Equal("on", Get<UISprite>("settingUI/dlg/sound").spriteName);
		Click("settingUI/dlg/sound");
		Assert.Equal("off", Get<UISprite>("settingUI/dlg/sound").spriteName);
		Assert.False(SoundManager.Inst.isSoundOn);
		Assert.False(Get<AudioSource>("uiCamera").enabled);
		Click("settingUI/dlg/sound");
		Assert.True(SoundManager.Inst.isSoundOn);
		Click("settingUI/dlg/contact");
		// The settings dialog closes over an animation, so half a second passes before it can be
		// checked as hidden.
		EngineHost.RunFor(0.5f);
		Assert.False(Shown("settingUI"));
	}

	[Fact]
	public void VipScreenShowsProgressAndTableUpToTheTopLevel()
	{
		// 150 points is VIP 1. The expected "350 Points to VIP 2" and "150/500" together put VIP 2
		// at 500 points.
		User.VipPoints = 150;
		Start();
		Click("topUI/btnVip");
		Assert.Equal("Current Level: VIP 1, 350 Points to VIP 2", Label("VIPDialogUI/dlg/info"));
		Assert.Equal("150/500", Label("VIPDialogUI/dlg/progress/label"));
		Assert.Equal("x1.2", Label("VIPDialogUI/dlg/columns/vip2/mul"));
		Assert.True(Shown("VIPDialogUI/dlg/columns/vip1/bg"));
		Click("VIPDialogUI/dlg/close");
		// 2500 points lands on VIP 3, the top column checked. Start reloads so the client sees the
		// new points.
		User.VipPoints = 2500;
		Start();
		Click("topUI/btnVip");
		Assert.StartsWith("Current Level: VIP 3,", Label("VIPDialogUI/dlg/info"));
		Assert.True(Shown("VIPDialogUI/dlg/columns/vip3/bg"));
	}

	[Fact]
	public void LeaderboardFourTabsShowTheTopAndThePlayersRank()
	{
		Click("topUI/btnBoard");
		// Board entries come from the server, so the test waits for the first name rather than
		// checking right after the click.
		ServerFixture.Until(() => Label("boardUI/dlg/items/1/name") == "Lucky Lou");
		Assert.Equal("120", Label("boardUI/dlg/items/1/vip"));
		Assert.Equal("4", Label("boardUI/dlg/me/rank"));
		// The arrays are indexed by tab number. Slot 0 is never read because tab 0 is the default
		// view checked above. Tab 1 shows no reward, so its expected text is empty.
		string[] first = { null, "900,000", "900,000", "45,000" };
		string[] reward = { null, "", "200000", "20000" };
		for (int tab = 1; tab < 4; tab++)
		{
			Click("boardUI/dlg/tabs/tab" + tab);
			// Each tab loads its own list, so the test waits for the coin column before reading
			// it.
			ServerFixture.Until(() => Shown("boardUI/dlg/items/1/coins"));
			Assert.Equal(first[tab], Label("boardUI/dlg/items/1/coins"));
			Assert.Equal("4", Label("boardUI/dlg/me/rank"));
			Assert.Equal(reward[tab], Label("boardUI/dlg/me/reward"));
			Assert.True(Shown("boardUI/dlg/tabs/tab" + tab + "/on"));
		}
	}

	[Fact]
	public void AchievementListClaimsAFinishedOne()
	{
		// Adds a status-0 achievement with value 12. The lobby counts it as claimable, so the
		// badge shows 1 after the reload.
		User.Achievements.Add(JsonNode.Parse("{\"achid\":1,\"status\":0,\"star\":1,\"value\":12}"));
		Start();
		Assert.Equal("1", Label("xiaui/achieve/badge/count"));
		Click("xiaui/achieve");
		ServerFixture.Until(() => Shown("AchieveUI/dlg/grid/3"));
		Assert.Equal("1/9", Label("AchieveUI/dlg/stars"));
		Assert.Equal("Hold 55,000 coins", Label("AchieveUI/dlg/grid/1/desc"));
		Click("AchieveUI/dlg/grid/1/claim");
		// After the claim, the row moves on to its next target, 200,000, and keeps the value 12.
		Assert.Equal("12/200,000", Label("AchieveUI/dlg/grid/1/progress/label"));
		// The client adds the reward to its balance when the claim is tapped. The server's status
		// change is awaited separately on the next line.
		Assert.Equal(50500, DataStoreAgent.Instance().getUserChip());
		// The claim is sent to the server on its own schedule, so the test polls until the record
		// reads status 1.
		ServerFixture.Until(() => (int)User.Achievements[0]["status"] == 1);
		Assert.False(Shown("xiaui/achieve/badge"));
	}

	[Fact]
	public void AchievementClaimedWhileTheServerIsDownReachesItWithTheNextSync()
	{
		User.Achievements.Add(JsonNode.Parse("{\"achid\":1,\"status\":0,\"star\":1,\"value\":12}"));
		Start();
		Click("xiaui/achieve");
		ServerFixture.Until(() => Shown("AchieveUI/dlg/grid/3"));
		// With the server stopped, the claim cannot be sent when it is tapped.
		srv.Stop();
		Click("AchieveUI/dlg/grid/1/claim");
		EngineHost.RunFor(1);
		ServerFixture.Serve(srv);
		// Fifty simulated seconds give the client time to sync again once the server is back. The
		// claim must then arrive with that sync.
		EngineHost.RunFor(50);
		ServerFixture.Until(() => (int)User.Achievements[0]["status"] == 1);
	}

	[Fact]
	public void AchievementCompletedInAMachinePopsUpAndPays()
	{
		// 60,000 chips already exceeds the "Hold 55,000 coins" goal, so the first spin completes
		// it. The constructor removed the trigger blocks, so no mini-game holds that spin.
		User.Chips = 60000;
		Start();
		Click("menuView/Widget/s1/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == "FruitFiesta" && User.Table != null && User.Table.SlotId == "s1");
		EngineHost.RunFor(2);
		Click("mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => Shown("mainCamera/Bottom/MyInfo/AchieveNotifyPanel(Clone)"));
		Assert.Equal("Coin Holder", Label("mainCamera/Bottom/MyInfo/AchieveNotifyPanel(Clone)/anim/name"));
		Assert.Equal("500", Label("mainCamera/Bottom/MyInfo/AchieveNotifyPanel(Clone)/anim/coins"));
		ServerFixture.Until(() => User.Achievements.Count == 1 && (int)User.Achievements[0]["status"] == 1);
		// At this point the client's balance runs 500 ahead of the server's chip count, and that
		// 500 is the achievement's pay.
		Assert.Equal(User.Chips + 500, DataStoreAgent.Instance().getUserChip());
	}

	[Fact]
	public void NewPlayerSavesTheProfileAndSeesItInMyInfo()
	{
		Assert.True(Shown("setUserProfileUI"));
		// The inputs are written directly because the EngineHost calls used here cannot type into
		// a text field.
		EngineHost.Find("UI Root/setUserProfileUI/dlg/name").GetComponent<UIInput>().value = "Ann";
		EngineHost.Find("UI Root/setUserProfileUI/dlg/age").GetComponent<UIInput>().value = "33";
		Click("setUserProfileUI/dlg/female");
		Click("setUserProfileUI/dlg/pics/4");
		Click("setUserProfileUI/dlg/ok");
		ServerFixture.Until(() => User.Name == "Ann");
		Assert.Equal("Ann", Label("xiaui/MyInfo/name"));
		Assert.Equal(("FEMALE", 33, 4), (User.Gender, User.Age, User.PicID));
		Click("xiaui/MyInfo");
		Assert.Equal("Ann", Label("MyDetailInfo/dlg/MyInfo/MyNameLabel"));
		Assert.Equal("ID : " + User.Uid, Label("MyDetailInfo/dlg/ID"));
		// Opening the detail view must not add a second controller component to the dialog.
		Assert.Single(Find("MyDetailInfo").GetComponents<MyDetailInfoCtrl>());
		Click("MyDetailInfo/dlg/close");
		Assert.False(Shown("MyDetailInfo"));
	}

	[Fact]
	public void RateDialogShowsWhenDueOnTheNextLobby()
	{
		// The rate dialog is due on the next lobby only once this counter is cleared and the
		// isRatePopup flag is set.
		DataStoreAgent.Instance().ClearInterSceneParamInt("new_user_free_cnt");
		StoreKeys.isRatePopup = true;
		Start();
		// The dialog appears after a delay in the lobby, hence 3.5 s before checking.
		EngineHost.RunFor(3.5f);
		Assert.True(Shown("RATE"));
		Click("RATE/close");
		// Closing the dialog records rate_times as 2 in local storage.
		Assert.Equal(2, LocalStorageHelper.GetMiscIntConf("rate_times"));
		Assert.False(Shown("RATE"));
	}

	[Fact]
	public void JackpotPanelOpensAndCloses()
	{
		Click("topUI/btnJackpot");
		Assert.True(Shown("JackpotNet"));
		Click("JackpotNet/close");
		// The panel closes over an animation, so 0.5 s passes before the check.
		EngineHost.RunFor(0.5f);
		Assert.False(Shown("JackpotNet"));
	}

	[Fact]
	public void WheelSpinsForItsCostWithAddOnAndVipBonusThenBackToLobby()
	{
		// With 700 chips, the spin costs 500 and leaves 200, as checked right after the click. The
		// 150 VIP points put the player at VIP 1.
		User.Chips = 700;
		User.VipPoints = 150;
		Start();
		Click("topUI/btnWheel");
		ServerFixture.Until(() => EngineHost.SceneName == "WheelGame");
		Click("ui/btnSpin");
		Assert.Equal(200, DataStoreAgent.Instance().getUserChip());
		// Six seconds lets the wheel stop before its win is read.
		EngineHost.RunFor(6);
		int bet = int.Parse(Label("ui/wins"));
		// The balance gains twice the wheel's win. For example, a win of 300 takes 200 to 800.
		Assert.Equal(200 + 2 * bet, DataStoreAgent.Instance().getUserChip());
		long before = DataStoreAgent.Instance().getUserChip();
		Click("ui/addi/1");
		EngineHost.RunFor(6);
		bet = int.Parse(Label("ui/wins"));
		// The add-on pays 30% of the win with integer division. For a win of 55, 55 * 30 / 100 =
		// 16.
		Assert.Equal((bet * 30 / 100).ToString(), Label("ui/additional"));
		// The add-on spin costs 700 in total. It pays the doubled win plus the add-on share.
		Assert.Equal(before - 700 + 2 * bet + bet * 30 / 100, DataStoreAgent.Instance().getUserChip());
		Click("ui/btnBack");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Shown("xiaui/MyInfo"));
		EngineHost.RunFor(0.2f);
		// The lobby's cash label must show the balance the wheel left, formatted with thousands
		// separators.
		Assert.Equal(DataStoreAgent.Instance().getUserChip().ToString("#,##0"), Label("xiaui/MyInfo/cash"));
	}

	[Fact]
	public void TournamentListKeepsFiveAfterALobbyReloadAndEntersAMachine()
	{
		Click("topUI/tourament");
		// Child 4 is the fifth entry.
		Assert.True(Shown("tournamentUI/view/scroll/4"));
		Click("backToLobby");
		EngineHost.RunFor(0.5f);
		Assert.False(Shown("tournamentUI"));
		Start();
		Click("topUI/tourament");
		// After a lobby reload the list must still hold exactly five children, with no duplicates
		// from the second opening.
		Assert.Equal(5, Find("tournamentUI/view/scroll").transform.childCount);
		Assert.Equal("10,000", Label("tournamentUI/view/scroll/0/prize"));
		Click("tournamentUI/view/scroll/0/icon");
		Assert.True(HitMillionsCasinoSDK._isInTourmament);
		// The flag is static, so it is reset here and no later test starts out "in a tournament".
		HitMillionsCasinoSDK._isInTourmament = false;
		// Entering from entry 0 must take the player into machine s3, the Pirate scene.
		ServerFixture.Until(() => User.Game == "s3" && EngineHost.SceneName == "Pirate");
	}

	// A piece of the bundle has come and the tile shows its percent (pieces may come faster than frames).
	static bool Progressing(string tile)
	{
		// "Waiting" and other text without a percent sign are rejected. 0% and 100% are rejected
		// too, because they show no piece in progress.
		string p = Label(tile + "progressWidget/progressLabel");
		return p.EndsWith("%") && p != "0%" && p != "100%";
	}

	[Fact]
	public void DownloadShowsProgressOrWaitingOnItsTileAndADoubleTapCancelsIt()
	{
		// 3000 exp unlocks both s2 and s4 on the lobby.
		User.Exp = 3000;
		Start();
		string s2 = "menuView/Widget/s2/", s4 = "menuView/Widget/s4/";
		Click(s2 + "BGSprite");
		Click(s4 + "BGSprite");
		// Bundles download one at a time, so s4 queues as "Waiting" while s2 downloads.
		Assert.Equal("Waiting", Label(s4 + "progressWidget/progressLabel"));
		ServerFixture.Until(() => Progressing(s2));
		// Once s2's bundle is cached, s4's download must take over.
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s2", 1) && WebServiceClient.Instance().IsDownloadingGAB("s4"));
		Assert.False(Shown(s2 + "progressWidget"));
		ServerFixture.Until(() => Progressing(s4));
		string errors = "";
		// Every error or exception logged while cancelling is collected. The test requires none.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors += text; });
		// Two taps on a downloading tile cancel it. The tile then goes back to its download icon
		// and the client stops the download.
		Click(s4 + "BGSprite");
		Click(s4 + "BGSprite");
		Assert.False(Shown(s4 + "progressWidget"));
		Assert.True(Shown(s4 + "BGSprite/download"));
		Assert.False(WebServiceClient.Instance().IsDownloadingGAB("s4"));
		// Two more seconds give a cancelled download time to finish or log anything late before
		// the checks.
		EngineHost.RunFor(2);
		Application.RegisterLogCallback(null);
		Assert.Equal("", errors);
		Assert.False(DataStoreAgent.Instance().IsGameAssetBundleCached("s4", 1));
	}

	[Fact]
	public void LongPressOnADownloadedMachineDeletesIt()
	{
		Click("menuView/Widget/s2/BGSprite");
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s2", 1));
		EngineHost.RunFor(0.5f);
		Assert.False(Shown("menuView/Widget/s2/BGSprite/download"));
		// A 1.2 s press counts as a long press on a downloaded tile and opens the delete dialog
		// for that machine.
		EngineHost.Press("UI Root/menuView/Widget/s2/BGSprite", 1.2f);
		EngineHost.Step(0.02f);
		Assert.Equal("LuckyVegas ?", Label("delSlotUI(Clone)/name"));
		Click("delSlotUI(Clone)/yes");
		// Confirming removes the cached bundle, so the tile shows its download icon again.
		Assert.False(DataStoreAgent.Instance().IsGameAssetBundleCached("s2", 1));
		Assert.True(Shown("menuView/Widget/s2/BGSprite/download"));
	}
}
