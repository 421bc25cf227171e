/*
 * Tests LuckyVegas's mini-game views, mostly by writing tiles into the reels and passing results
 * straight to MiniGameController through MiniGameScene.Play. One LuckyVegasScene is shared by
 * every test in the class, so reel tiles and the VEGAS letters carry over from test to test. The
 * deal-or-no-deal test spins against the server instead. It then checks the payout the client
 * computes from the removed cases against the server's chips after a flush.
 */
using System;
using System.Linq;
using DALROVAN.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using S = MiniGameScene;

/// <summary>
/// Creating the fixture enters machine s2 from the lobby and downloads its bundle first if needed.
/// </summary>
public class LuckyVegasScene : MiniGameScene { public LuckyVegasScene() { Enter("s2", "LuckyVegas"); } }

// LuckyVegas: bonus tokens turned to wilds, the VEGAS letters, and deal-or-no-deal whose payout the client counts.
[Collection("lobby")]
public class LuckyVegasMiniGameTests : IClassFixture<LuckyVegasScene>
{
	const string Mini = "MiniGame/LuckyVegasMiniGames/";
	readonly LuckyVegasScene scene;
	public LuckyVegasMiniGameTests(LuckyVegasScene scene) { this.scene = scene; }

	[Fact]
	public void BonusTokensShowTheirPrizesAndTurnWild()
	{
		scene.Trigger("{}");
		scene.Spin();
		ServerFixture.Until(S.Idle);
		// Sets all 15 visible cells to tile 0, so only the two tokens placed next are left for the
		// view to find.
		for (int reel = 0; reel < 5; reel++) for (int row = 0; row < 3; row++) S.Tile(reel, row, 0);
		S.Tile(0, 1, 10);
		S.Tile(3, 2, 10);
		// Two bonus tokens are handed to the view with a 35 total. Each token cell, items[2 +
		// row], must then become tile 11.
		ServerFixture.Until(S.Play(201, MiniGameResultType.TOKEN, 5, 35, 0, 2, 5));
		EngineHost.RunFor(1);
		Assert.Equal("35", S.Label("mainCamera/GameMain/WinInfo/WinLabel"));
		Assert.Equal(11, SlotBase.Inst._reelArray[0].items[3].GetTileType());
		Assert.Equal(11, SlotBase.Inst._reelArray[3].items[4].GetTileType());
	}

	[Fact]
	public void LetterLightsItsPlaceAndTheFifthPays()
	{
		// A letter tile at reel 2, row 1. A bonus of 1 lights the first letter place.
		S.Tile(2, 1, 16);
		ServerFixture.Until(S.Play(203, MiniGameResultType.TOKEN, 1));
		Assert.True(S.Shown(Mini + "Lighten/root/v"));
		Assert.Equal(11, SlotBase.Inst._reelArray[2].items[3].GetTileType());
		S.Tile(2, 1, 16);
		// A bonus of 5 pays the 500 total, and the letter lights go out again.
		ServerFixture.Until(S.Play(203, MiniGameResultType.TOKEN, 5, 500));
		Assert.Equal("500", S.Label("mainCamera/GameMain/WinInfo/WinLabel"));
		Assert.False(S.Shown(Mini + "Lighten/root/v"));
	}

	[Fact]
	public void DealOrNoDealAutoRemovesFiveTakesTheBankersOfferAndPaysItTimesTheBet()
	{
		// Scatters on the first three reels, as the view finds them.
		scene.Trigger("{\"scatter\":{\"count\":3,\"trigger\":\"dond\"},\"reels\":[[[10,1]],[[10,1]],[[10,1]],[[1,1]],[[2,1]]]}");
		// The engine is cleared before the spin so the server builds it from the rewritten reels.
		// It is cleared again afterwards so the next spin goes back to the plain reels.
		scene.User.Engines.Clear();
		var r = scene.Spin().gameResults[0];
		scene.User.Engines.Clear();
		scene.Trigger("{}");
		long before = scene.User.Chips;
		// listData is a JSON array of the 20 case values, in box order.
		int[] cases = System.Text.Json.JsonSerializer.Deserialize<int[]>(r.listData);
		string root = Mini + "Dond/root/";
		ServerFixture.Until(() => S.Shown(root + "chooseBox/roundTips/autoChoose"));
		Assert.Equal("5 CARDS TO REMOVE", S.Label(root + "chooseBox/roundTips/case"));
		S.Click(root + "chooseBox/roundTips/autoChoose");
		ServerFixture.Until(() => S.Shown(root + "bankOfferDetail/dealOrNotBtns"));
		int left = 0, n = 0;
		// A box counts as left if it is shown, or if it is active while its parent is hidden.
		for (int i = 1; i <= 20; i++) if (S.Shown(root + "chooseBox/boxes/box" + i) || S.Find(root + "chooseBox/boxes/box" + i).activeSelf) { left += cases[i - 1]; n++; }
		// The offer is 80% of the average value left, truncated. The small addition keeps a float
		// such as 15.9999 from dropping to 15. For example, 300 left over 15 boxes gives 16.
		int offer = (int)((float)left / n * 0.8f + 0.001f);
		// Auto-choose removes 5 of the 20 boxes, which leaves 15.
		Assert.Equal(15, n);
		Assert.Equal(offer + "x", S.Label(root + "bankOfferDetail/betValue/label"));
		S.Click(root + "bankOfferDetail/dealOrNotBtns/dealBtn");
		ServerFixture.Until(() => S.Shown(root + "bankOfferDeal/dealYesBtns/exitMiniGame"));
		Assert.Equal((offer * r.bonusPayout).ToString("#,##0"), S.Label(root + "bankOfferDeal/winTokens"));
		S.Click(root + "bankOfferDeal/dealYesBtns/exitMiniGame");
		ServerFixture.Until(() => S.Idle() && S.Cash() == before + offer * r.bonusPayout);
		// The flush sends the client's chip log to the server. Only then must the two balances
		// agree.
		S.Flush();
		Assert.Equal(S.Cash(), scene.User.Chips);
		Assert.True(S.Shown("mainCamera/GameMain/Reels"));
	}
}
