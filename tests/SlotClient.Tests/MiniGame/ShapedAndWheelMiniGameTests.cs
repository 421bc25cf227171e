/*
 * Tests the Diamond, Witch, IceFire and Classic7 views. Each machine has its own scene class that
 * enters the machine once for its test class. Tests either rewrite trigger blocks and spin against
 * the server, or hand results straight to MiniGameController and read back labels, box objects and
 * sliders. Fixtures are shared within a class, so box counts and pot bars carry over between tests
 * until a free play or a prize resets them.
 */
using System;
using DALROVAN.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using S = MiniGameScene;

public class DiamondScene : MiniGameScene { public DiamondScene() { Enter("s8", "Diamond"); } }
public class WitchScene : MiniGameScene { public WitchScene() { Enter("s9", "Witch"); } }
public class IceFireScene : MiniGameScene { public IceFireScene() { Enter("s10", "IceFire"); } }
public class Classic7Scene : MiniGameScene { public Classic7Scene() { Enter("s6", "Classic7"); } }

// Diamond: red roses fill to free play, blue roses fill to the bonus prize, the prize pot grows.
[Collection("lobby")]
public class DiamondMiniGameTests : IClassFixture<DiamondScene>
{
	const string Mini = "MiniGame/DiamondMiniGames/";
	readonly DiamondScene s;
	public DiamondMiniGameTests(DiamondScene s) { this.s = s; }

	[Fact]
	public void RedRoseFillsABoxAndTheFifthBringsFreePlay()
	{
		// Roses fill the first reel, two below the three it shows: the server counts three, as the view does.
		s.Trigger("{\"box\":{\"count\":4,\"trigger\":\"redRose\"},\"reels\":[[[18,1]],[[1,1]],[[2,1]],[[3,1]],[[4,1]]]}");
		s.User.Engines.Clear();
		// Three roses do not reach the block's count of 4, so the spin brings no mini-game result.
		Assert.Empty(s.Spin().gameResults);
		ServerFixture.Until(S.Idle);
		for (int n = 1; n <= 5; n++)
		{
			// Each loop round places a rose. Play 504 with total n must show box n and the label
			// "n/5".
			S.Tile(2, 2, 17);
			ServerFixture.Until(S.Play(504, MiniGameResultType.PRIZEPOT, 0, n));
			Assert.True(S.Shown(Mini + "RedRose/root/Box" + n));
			Assert.Equal(n + "/5", S.Label(Mini + "RedRose/label"));
		}
		// The free play after the fifth box empties the boxes and resets the label to 0/5.
		ServerFixture.Until(S.Play(501, MiniGameResultType.FREEPLAY, 8));
		Assert.False(S.Shown(Mini + "RedRose/root/Box1"));
		Assert.Equal("0/5", S.Label(Mini + "RedRose/label"));
		Assert.True(S.Shown("mainCamera/Bottom/FreeSpin"));
		S.Find("effectCamera/FxFreeGame").SetActive(false);
	}

	[Fact]
	public void BlueRoseCountsPotGrowsAndTheBonusPrizePaysIt()
	{
		S.Tile(1, 3, 18);
		ServerFixture.Until(S.Play(505, MiniGameResultType.PRIZEPOT, 3));
		Assert.Equal("3/9", S.Label("mainCamera/GameMain/blueRoseLabel"));
		ServerFixture.Until(S.Play(502, MiniGameResultType.PRIZEPOT, 100, 50));
		Assert.Equal("150", S.Label("mainCamera/GameMain/tokenLabel"));
		string shown = null;
		Func<bool> done = S.Play(503, MiniGameResultType.TOKEN, 0, 150);
		// The gold number is gone by the time the handback fires, so its text is captured while
		// the test waits.
		ServerFixture.Until(() => { GameObject g = S.Find("effectCamera/GoldNumber(Clone)"); if (g != null) shown = g.GetComponent<UILabel>().text; return done(); });
		Assert.Equal("150", shown);
		Assert.Null(S.Find("effectCamera/GoldNumber(Clone)"));
		Assert.Equal("0", S.Label("mainCamera/GameMain/tokenLabel"));
		Assert.Equal("0/9", S.Label("mainCamera/GameMain/blueRoseLabel"));
	}
}

// Witch: keys to free play, the prize pot bar to its one-in-3, the 602 one-in-3 (OneIn3Game by its serialized id), random wilds.
[Collection("lobby")]
public class WitchMiniGameTests : IClassFixture<WitchScene>
{
	const string Mini = "MiniGame/WitchMiniGames/";
	readonly WitchScene s;
	public WitchMiniGameTests(WitchScene s) { this.s = s; }

	[Fact]
	public void FreePlayFromTheFifthKeyRunsDownAndTheServerKeepsTheCash()
	{
		// A stored key count of 4 makes the triggered key the fifth, which starts 5 free spins.
		s.User.Persist["s9"] = new System.Text.Json.Nodes.JsonObject { ["s9_Count"] = 4 };
		s.Trigger("{\"box\":{\"percent\":100,\"trigger\":\"flyGhost\"}}", "{\"freePlay\":[5]}");
		s.Spin();
		// A key during the free spins would bring 50 more: the free reels hold no ghost.
		s.Trigger("{\"box\":{\"count\":1,\"trigger\":\"flyGhost\"}}", "{\"freePlay\":[50]}");
		s.User.Persist["s9"]["s9_Count"] = 4;
		// Waiting for 2 or fewer first shows the spins running down before the test waits for 0.
		ServerFixture.Until(() => s.User.FreeSpins["s9"] <= 2);
		ServerFixture.Until(() => s.User.FreeSpins["s9"] == 0);
		ServerFixture.Until(() => S.Shown("MiniGame/freeMiniGameResult"));
		S.Click("MiniGame/freeMiniGameResult/collect");
		ServerFixture.Until(S.Idle);
		// The flush sends the client's count, after which the cash must equal what the server
		// keeps.
		S.Flush();
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
	}

	[Fact]
	public void WildMiniOneIn3EmptiesTheServersBarAfterThePotFillsIt()
	{
		// The pot starts at 40%. The prize pot block collects 20 more on the spin.
		s.User.Persist["s9"] = new System.Text.Json.Nodes.JsonObject { ["s9_Percent"] = 40 };
		s.Trigger("{\"scatter\":{\"percent\":100,\"trigger\":\"wildMini\"},\"bonus\":{\"percent\":100,\"collect\":20,\"trigger\":\"prizePot\"}}");
		s.Spin();
		s.Trigger("{}");
		// Once the spin has filled the bar, the server's stored percent is back at 0.
		Assert.Equal(0, (int)s.User.Persist["s9"]["s9_Percent"]);
		ServerFixture.Until(() => S.Shown(Mini + "WildMini/root/gameItem1"));
		EngineHost.RunFor(0.5f);
		S.Click(Mini + "WildMini/root/gameItem1");
		ServerFixture.Until(() => S.Shown(Mini + "WildMini/resultDlg/returnBtn"));
		S.Click(Mini + "WildMini/resultDlg/returnBtn");
		ServerFixture.Until(S.Idle);
	}

	[Fact]
	public void EmptyPotShowsAnEmptyBarOnEntry()
	{
		// A 0 percent is stored, then the test goes home and re-enters, so the bar is read on
		// entry.
		s.User.Persist["s9"] = new System.Text.Json.Nodes.JsonObject { ["s9_Percent"] = 0 };
		S.Click("mainCamera/Top/Home");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby");
		s.Enter("s9", "Witch");
		Assert.Equal(0f, S.Find(Mini + "Pot/bar").GetComponent<UISlider>().value);
	}

	[Fact]
	public void GhostKeyFillsABoxAndTheFullRowBringsFreePlay()
	{
		S.Tile(1, 1, 9);
		// Play 605 with total 1 fills the first key box.
		ServerFixture.Until(S.Play(605, MiniGameResultType.PRIZEPOT, 0, 1));
		Assert.True(S.Shown(Mini + "Keys/root/Box1"));
		Assert.Equal("1/5", S.Label(Mini + "Keys/label"));
		ServerFixture.Until(S.Play(601, MiniGameResultType.FREEPLAY, 8));
		Assert.Equal("0/5", S.Label(Mini + "Keys/label"));
		Assert.True(S.Shown("mainCamera/Bottom/FreeSpin"));
		S.Find("effectCamera/FxFreeGame").SetActive(false);
	}

	[Theory]
	[InlineData(603, "OneIn3/root/freePlay2", "OneIn3")]
	[InlineData(602, "WildMini/root/gameItem2", "WildMini")]
	public void PrizePotBarThenOneIn3PaysThePotTimesThePickEachTime(int id, string pick, string view)
	{
		S.Tile(2, 3, 10);
		// A pot total of 40 puts the bar at 0.4, compared to three decimals.
		ServerFixture.Until(S.Play(604, MiniGameResultType.PRIZEPOT, 0, 40));
		Assert.Equal(0.4f, S.Find(Mini + "Pot/bar").GetComponent<UISlider>().value, 3);
		for (int round = 0; round < 2; round++)
		{
			// Each round pays multiplier 100 times bonus 3, which the result dialog shows as "100
			// x 3 = 300". The picked item shows the bonus of 3.
			Func<bool> done = S.Play(id, MiniGameResultType.TOKEN, 3, 300, 100, 2, 5);
			EngineHost.RunFor(0.5f);
			S.Click(Mini + pick);
			EngineHost.RunFor(5);
			Assert.Equal("3", S.Label(Mini + pick + "/OrderPanel/betLabel"));
			Assert.Equal("100 x 3 = 300", S.Label(Mini + view + "/resultDlg/label"));
			S.Click(Mini + view + "/resultDlg/returnBtn");
			ServerFixture.Until(done);
		}
		// After the one-in-3, the bar is back at 0.
		Assert.Equal(0f, S.Find(Mini + "Pot/bar").GetComponent<UISlider>().value);
	}

	[Fact]
	public void RandomWildTurnsItsCellsWild()
	{
		// The single list value is 1 << 16 | 2. The assertion then expects a wild at reel 2,
		// items[5], which is row 3 under Tile's 2 + row indexing.
		ServerFixture.Until(S.Play(606, MiniGameResultType.PRIZEPOT, 0, 0, 0, 1 << 16 | 2));
		Assert.Equal((int)TILE_TYPE.Wild, SlotBase.Inst._reelArray[2].items[2 + 5 - 1 - 1].GetTileType());
	}
}

// IceFire (s10): free play, envelope, the physics wheel with back and continue, boxes.
[Collection("lobby")]
public class IceFireMiniGameTests : IClassFixture<IceFireScene>
{
	const string Mini = "MiniGame/IceFireMiniGames/";

	[Fact]
	public void FreePlayPickShowsTheSpinsAndHandsBack()
	{
		// A free play of 15 spins. The picked item must show 15 before the handback.
		Func<bool> done = S.Play(611, MiniGameResultType.FREEPLAY, 15);
		EngineHost.RunFor(1);
		S.Click(Mini + "FreePlay/root/freePlay1");
		EngineHost.RunFor(0.5f);
		Assert.Equal("15", S.Label(Mini + "FreePlay/root/freePlay1/label"));
		ServerFixture.Until(done);
		S.Find("effectCamera/FxFreeGame").SetActive(false);
	}

	[Fact]
	public void EnvelopeOpensOnATapAndShowsItsPrize()
	{
		Func<bool> done = S.Play(612, MiniGameResultType.TOKEN, 0, 250);
		EngineHost.RunFor(1);
		S.Click(Mini + "Envelope/root/envelopBtn");
		EngineHost.RunFor(2.2f);
		Assert.Equal("250", S.Label(Mini + "Envelope/root/envelopTokenLabel"));
		ServerFixture.Until(done);
	}

	[Fact]
	public void WheelContinueAddsTheWinAgainAndBackHandsBack()
	{
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 1, 10);
		// Input is closed as it is during a spin's mini-games, so the spin button reaches only the
		// wheel.
		S.Busy();
		// The result is kept in a variable because the wheel writes the doubled win back into it.
		var r = new MiniGameResult { ResultId = 613, ResultType = MiniGameResultType.DELAYTOKENTRUSTC, BonusPayout = 100, TotalPayout = 100, Multiplier = 20, ListData = new System.Collections.Generic.List<int>() };
		bool done = false;
		MiniGameController.Instance.ProcessMiniGame(new IMiniGameResult[] { r }, () => done = true);
		ServerFixture.Until(() => S.Shown(Mini + "Wheel/root"));
		EngineHost.RunFor(3);
		S.Click("mainCamera/Bottom/BtnSpin");
		string result = Mini + "Wheel/root/Wheel(Clone)/result/";
		ServerFixture.Until(() => S.Shown(result + "continueWheelGameBtn"));
		S.Click(result + "continueWheelGameBtn");
		EngineHost.RunFor(1);
		S.Click("mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => S.Shown(result + "backMainGameBtn"));
		S.Click(result + "backMainGameBtn");
		ServerFixture.Until(() => done);
		// Continue added the win again, so TotalPayout goes from 100 to 200.
		Assert.Equal(200, r.TotalPayout);
	}

	[Fact]
	public void BoxFillsFromTheBoxSymbol()
	{
		// A BONUS_1 tile on reel 3, row 0. A multiplier of 2 fills Box2.
		S.Tile(3, 0, (int)TILE_TYPE.BONUS_1);
		ServerFixture.Until(S.Play(614, MiniGameResultType.PRIZEPOT, 0, 0, 2));
		Assert.True(S.Shown(Mini + "Box/root/Box2"));
	}
}

// Classic7: the wheel spins to its value, the arrow stops at the multiple, continue adds the win again, back returns to the reels.
[Collection("lobby")]
public class Classic7MiniGameTests : IClassFixture<Classic7Scene>
{
	const string Mini = "MiniGame/Classic7MiniGames/";
	readonly Classic7Scene s;
	public Classic7MiniGameTests(Classic7Scene s) { this.s = s; }

	[Fact]
	public void WheelShowsMultipleTimesValueTimesLinesContinuesAndReturns()
	{
		// Bonus symbols on the first three reels, as the view finds them.
		s.Trigger("{\"bonus\":{\"count\":3,\"mustOnActivePayLine\":true,\"trigger\":\"wheel\"},\"reels\":[[[11,1]],[[11,1]],[[11,1]],[[1,1]],[[2,1]]]}", "{\"wheel\":[75],\"wheelMultiplier\":[[10,19],[15,1]]}");
		s.User.Engines.Clear();
		var r = s.Spin().gameResults[0];
		s.User.Engines.Clear();
		s.Trigger("{}");
		long before = s.User.Chips;
		ServerFixture.Until(() => S.Shown("mainCamera/Bottom/BtnSpin") && S.Shown(Mini + "Wheel/root/Wheel(Clone)/wheelMain"));
		EngineHost.RunFor(2);
		S.Click("mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => S.Shown(Mini + "Wheel/result/continueWheelGameBtn"));
		// The result label shows the multiple, the wheel's value of 75 and the result's line
		// count.
		Assert.Equal("1.5 x 75 x " + r.lineNum, S.Label(Mini + "Wheel/result/label"));
		S.Click(Mini + "Wheel/result/continueWheelGameBtn");
		EngineHost.RunFor(1);
		S.Click("mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => S.Shown(Mini + "Wheel/result/backMainGameBtn"));
		EngineHost.RunFor(3);
		// After continue, the total is the result's payout plus 75, which must also be the cash
		// gained on return.
		Assert.Equal((r.totalPayout + 75).ToString("#,##0"), S.Label(Mini + "Wheel/result/total"));
		S.Click(Mini + "Wheel/result/backMainGameBtn");
		ServerFixture.Until(() => S.Idle() && S.Cash() == before + r.totalPayout + 75);
		S.Flush();
		Assert.Equal(S.Cash(), s.User.Chips);
	}
}
