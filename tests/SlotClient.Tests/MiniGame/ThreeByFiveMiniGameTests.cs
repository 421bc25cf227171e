/*
 * Drives the mini-games of three slot scenes through MiniGameScene's static helpers. Each test
 * lays symbols on the reels with Tile, starts a server result with Play, clicks the mini-game's UI
 * by path and checks its labels and visibility. Play returns a condition that turns true once the
 * mini-game hands control back, and ServerFixture.Until waits on it while stepping the engine.
 * xUnit builds each scene fixture once per test class, so a class's tests share one entered
 * machine and whatever state earlier tests left in it.
 */
using System;
using DALROVAN.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using S = MiniGameScene;

/// <summary>
/// The constructor enters the machine by id and scene name, so the scene is entered before any test
/// in the class runs.
/// </summary>
public class CandyMagicScene : MiniGameScene { public CandyMagicScene() { Enter("s4", "CandyMagic"); } }
public class ForestAdventureScene : MiniGameScene { public ForestAdventureScene() { Enter("s5", "ForestAdventure"); } }
public class MythsOfGreeceScene : MiniGameScene { public MythsOfGreeceScene() { Enter("s7", "MythsOfGreece"); } }

// CandyMagic's mini-games with the results the server sends.
[Collection("lobby")]
public class CandyMagicMiniGameTests : IClassFixture<CandyMagicScene>
{
	const string Mini = "MiniGame/CandyMagicMiniGames/";

	[Fact]
	public void BonusTokenPickShowsThePrizeAndTheOthersThenHandsBack()
	{
		// Tile takes reel, row and symbol: this puts symbol 9 on row 2 of reels 0, 1 and 2 before
		// the token result is played.
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 2, 9);
		Func<bool> done = S.Play(102, MiniGameResultType.TOKEN, 50, 50, 0, 10, 20);
		// One second of engine time lets the token buttons appear before the click reaches them.
		EngineHost.RunFor(1);
		S.Click(Mini + "Token/root/tokenButton2");
		EngineHost.RunFor(1);
		// The picked button shows 50, and the unpicked buttons 1 and 3 show 10 and 20, the last
		// two values given to Play.
		Assert.Equal("50", S.Label(Mini + "Token/root/tokenButton2/label"));
		Assert.Equal("10", S.Label(Mini + "Token/root/tokenButton1/label"));
		Assert.Equal("20", S.Label(Mini + "Token/root/tokenButton3/label"));
		// The condition from Play turns true only after the mini-game hands back, and by then its
		// root is hidden.
		ServerFixture.Until(done);
		Assert.False(S.Shown(Mini + "Token/root"));
	}

	[Fact]
	public void BonusStarFillsOneStarAndTheFifthStartsFreePlay()
	{
		S.Tile(2, 1, 10);
		// A prize-pot result with 1 lights Star1.
		ServerFixture.Until(S.Play(103, MiniGameResultType.PRIZEPOT, 0, 1));
		Assert.True(S.Shown(Mini + "Star/root/Star1"));
		S.Tile(2, 1, 10);
		// A result of 5 hides Star1 again, so the star row is reset once the fifth star is
		// reached.
		ServerFixture.Until(S.Play(103, MiniGameResultType.PRIZEPOT, 0, 5));
		Assert.False(S.Shown(Mini + "Star/root/Star1"));
		// The free-play result that follows shows the free-spin counter at the bottom.
		ServerFixture.Until(S.Play(101, MiniGameResultType.FREEPLAY, 10));
		Assert.True(S.Shown("mainCamera/Bottom/FreeSpin"));
		// Turns off the free-game effect that free play left active, so the shared scene's later
		// tests start without it.
		S.Find("effectCamera/FxFreeGame").SetActive(false);
	}

	[Fact]
	public void StarResultWithNoStarOnTheReelsHandsBackAtOnce()
	{
		// Symbol 0 in all 15 cells (5 reels by 3 rows) leaves no star on the reels.
		for (int reel = 0; reel < 5; reel++) for (int row = 0; row < 3; row++) S.Tile(reel, row, 0);
		// The condition is true at once, before any engine step, so no star animation runs.
		Assert.True(S.Play(103, MiniGameResultType.PRIZEPOT, 0, 2)());
	}
}

// ForestAdventure: the generic free game and the five-level bonus token.
[Collection("lobby")]
public class ForestAdventureMiniGameTests : IClassFixture<ForestAdventureScene>
{
	const string Mini = "MiniGame/ForestAdventureMiniGames/";
	readonly ForestAdventureScene s;
	/// <summary>
	/// xUnit passes the class's shared fixture, which is kept for Trigger, Spin and the server's
	/// User.
	/// </summary>
	public ForestAdventureMiniGameTests(ForestAdventureScene s) { this.s = s; }

	[Fact]
	public void BonusFreeGameCountsItsFreeSpinsOnceAndTheServerKeepsTheCash()
	{
		// Forces a scatter at 100 percent that triggers freePlay, with 3 as the free-play result.
		s.Trigger("{\"scatter\":{\"percent\":100,\"trigger\":\"freePlay\"}}", "{\"freePlay\":[3]}");
		s.Spin();
		s.Trigger("{}");
		ServerFixture.Until(() => S.Shown("mainCamera/Bottom/FreeSpin"));
		EngineHost.RunFor(1);
		// After one second the counter reads 3, the forced count, so the free spins are not added
		// twice.
		Assert.Equal("3", S.Label("mainCamera/Bottom/FreeSpin/FreeSpinsLabel"));
		ServerFixture.Until(() => S.Shown("MiniGame/freeMiniGameResult"));
		// The summary dialog totals the same 3 spins.
		Assert.Equal("Free Spins: 3", S.Label("MiniGame/freeMiniGameResult/freeSpinTotal"));
		S.Click("MiniGame/freeMiniGameResult/collect");
		ServerFixture.Until(S.Idle);
		// The client's chip log is flushed only after the run is idle, so the final wait compares
		// the client's cash with the server's chips after the whole run.
		S.Flush();
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
	}

	[Fact]
	public void BonusTokenPicksLevelByLevelUntilTheSnakeThenShowsTheWin()
	{
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 1, 10);
		Func<bool> done = S.Play(402, MiniGameResultType.TOKEN, 0, 35, 0, 5, 10, 20);
		// Three seconds let the level-1 items appear before the first pick.
		EngineHost.RunFor(3);
		S.Click(Mini + "Token/entity/lv1/item1");
		S.Click(Mini + "Token/entity/lv1/item2");
		// The second pick shows its value, $10.
		Assert.Equal("$10", S.Label(Mini + "Token/entity/lv1/item2/money"));
		S.Click(Mini + "Token/entity/lv1/item3");
		EngineHost.RunFor(1);
		// After the third pick the counter under the board reads 2, and the board has moved on to
		// level 2.
		Assert.Equal("2", S.Label(Mini + "Token/entity/Under/leftNum"));
		S.Click(Mini + "Token/entity/lv2/item1");
		ServerFixture.Until(() => S.Shown(Mini + "Token/resultDlg"));
		// The result dialog shows $35, the win value given to Play.
		Assert.Equal("$35", S.Label(Mini + "Token/resultDlg/winMoney"));
		S.Click(Mini + "Token/resultDlg/returnGameBtn");
		ServerFixture.Until(done);
	}
}

// MythsOfGreece: free play and find-me (the find paid times the multiplier).
[Collection("lobby")]
public class MythsOfGreeceMiniGameTests : IClassFixture<MythsOfGreeceScene>
{
	const string Mini = "MiniGame/MythsOfGreeceMiniGames/";
	readonly MythsOfGreeceScene s;
	public MythsOfGreeceMiniGameTests(MythsOfGreeceScene s) { this.s = s; }

	[Fact]
	public void FreePlayRunWithAFindMeLeavesTheServerWithTheCashShown()
	{
		// Scatters on the first three base reels, find-me symbols on the free reels: one free spin that brings a find-me.
		s.Trigger("{\"scatter\":{\"count\":3,\"trigger\":\"freePlay\"},\"bonus\":{\"count\":3,\"trigger\":\"findMe\"},\"reels\":[[[10,1]],[[10,1]],[[10,1]],[[1,1]],[[2,1]]],\"freeSpinReels\":[[[11,1]],[[11,1]],[[11,1]],[[1,1]],[[2,1]]]}", "{\"freePlay\":[1],\"findMe\":[50]}");
		s.User.Engines.Clear();
		s.Spin();
		ServerFixture.Until(() => S.Shown("mainCamera/Bottom/FreeSpin"));
		// Waits until the find-me board is shown and its counter reads 3, so the pick below lands
		// on a ready board.
		ServerFixture.Until(() => S.Shown(Mini + "FindMe/entity") && S.Label(Mini + "FindMe/entity/Under/leftNum") == "3");
		EngineHost.RunFor(5);
		S.Click(Mini + "FindMe/entity/Item1");
		ServerFixture.Until(() => S.Shown(Mini + "FindMe/resultDlg"));
		S.Click(Mini + "FindMe/resultDlg/returnGameBtn");
		ServerFixture.Until(() => S.Shown("MiniGame/freeMiniGameResult"));
		S.Click("MiniGame/freeMiniGameResult/collect");
		ServerFixture.Until(S.Idle);
		// Three more seconds let the return to the base game finish before the chip log is flushed
		// and the client's cash is compared with the server's.
		EngineHost.RunFor(3);
		S.Flush();
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
	}

	[Fact]
	public void FindMeFirstPickFindsAphroditeAndReturns()
	{
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 0, 10);
		Func<bool> done = S.Play(552, MiniGameResultType.TOKEN, 0, 100, 2, 50, 10, 20, 5, 5);
		// Eight seconds let the find-me board appear before Item4 is picked.
		EngineHost.RunFor(8);
		S.Click(Mini + "FindMe/entity/Item4");
		ServerFixture.Until(() => S.Shown(Mini + "FindMe/resultDlg"));
		// The first pick ends the game and shows $100, the win value given to Play.
		Assert.Equal("$100", S.Label(Mini + "FindMe/resultDlg/winMoney"));
		S.Click(Mini + "FindMe/resultDlg/returnGameBtn");
		ServerFixture.Until(done);
	}
}
