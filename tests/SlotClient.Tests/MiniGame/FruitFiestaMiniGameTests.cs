/*
 * Plays FruitFiesta's mini-games the way a real spin brings them. Each test rewrites the machine's
 * trigger blocks with Trigger, spins, and taps through the view until the reels are idle again. It
 * then compares the client's cash with the server's chips. xUnit makes a new instance for every
 * test, so each test gets its own MiniGameScene and server, already inside machine s1, and Dispose
 * stops that server.
 */
using System;
using DALROVAN.Protocol.slot;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using S = MiniGameScene;

// FruitFiesta's mini-games as a spin brings them: the view plays as the player taps, shows and pays the win, and hands back.
[Collection("lobby")]
public class FruitFiestaMiniGameTests : IDisposable
{
	/// <summary>
	/// The scene is created once per test, together with its own server and data folder.
	/// </summary>
	readonly S s = new S();
	const string Mini = "MiniGame/FruitFiestaMiniGames/";

	public FruitFiestaMiniGameTests() { s.Enter("s1", "FruitFiesta"); }
	public void Dispose() { s.Dispose(); }

	[Fact]
	public void FreePlayPickGivesFreeSpinsThatRunDownAndPayTheirTotal()
	{
		// Scatters on every base cell and none on the free reels (the server's engine made again from them): the free spins end only on the free reels.
		s.Trigger("{\"scatter\":{\"count\":3,\"trigger\":\"freePlay\"},\"reels\":[[[10,1]],[[10,1]],[[10,1]],[[10,1]],[[10,1]]],\"freeSpinReels\":[[[1,1]],[[2,1]],[[3,1]],[[4,1]],[[5,1]]]}", "{\"freePlay\":[3]}");
		// Clearing the player's engines makes the server build the engine again from the rewritten
		// reels.
		s.User.Engines.Clear();
		SlotSpinAck ack = s.Spin();
		Assert.Equal(151, ack.gameResults[0].resultId);
		ServerFixture.Until(() => S.Shown(Mini + "FreePlay/root/freePlay2"));
		EngineHost.RunFor(1);
		S.Click(Mini + "FreePlay/root/freePlay2");
		EngineHost.RunFor(0.5f);
		Assert.Equal("3", S.Label(Mini + "FreePlay/root/freePlay2/label"));
		ServerFixture.Until(() => S.Shown("MiniGame/freeMiniGameResult"));
		// The server has run the free spins down to zero by the time the result dialog appears.
		Assert.Equal(0, s.User.FreeSpins["s1"]);
		S.Click("MiniGame/freeMiniGameResult/collect");
		ServerFixture.Until(S.Idle);
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
	}

	[Fact]
	public void WheelSpinsContinuesOnceAndBackPaysBothSpinsByTheClientsCount()
	{
		s.Trigger("{\"bonus\":{\"percent\":100,\"trigger\":\"wheel\"}}", "{\"wheel\":[20]}");
		SlotSpinAck ack = s.Spin();
		// The trigger blocks are removed right after the triggering spin, so no later spin starts
		// another mini-game.
		s.Trigger("{}");
		long before = s.User.Chips, win = ack.gameResults[0].bonusPayout;
		Assert.Equal(20, ack.gameResults[0].multiplier);
		ServerFixture.Until(() => S.Shown(Mini + "Wheel/root"));
		S.Click("mainCamera/Bottom/BtnSpin");
		string result = Mini + "Wheel/root/Wheel(Clone)/result/";
		ServerFixture.Until(() => S.Shown(result + "continueWheelGameBtn"));
		// The first wheel spin shows the result's bonus payout as its win.
		Assert.Equal(win.ToString("#,##0"), S.Label(result + "winResult"));
		S.Click(result + "continueWheelGameBtn");
		EngineHost.RunFor(0.5f);
		S.Click("mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => S.Shown(result + "backMainGameBtn"));
		S.Click(result + "backMainGameBtn");
		ServerFixture.Until(S.Idle);
		Assert.False(S.Shown(Mini + "Wheel/root"));
		Assert.False(S.Find(result.TrimEnd('/')).activeSelf);
		// Continue spins the wheel a second time, and the client pays the same win again, so the
		// balance rises by twice the bonus payout.
		Assert.Equal(before + 2 * win, DataStoreAgent.Instance().getUserChip());
		// The next run, with no report between: the chip log carries the client's count to the server.
		HitMillionsCasinoSDK.CloseSocket();
		// Closing the socket and reloading means the second win was never reported during play. It
		// must reach the server through the chip log when the client logs in again.
		EngineHost.LoadScene("Loading");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && s.User.Chips == before + 2 * win);
	}

	[Fact]
	public void FifthBoxFliesTheBoxesAndTheEnvelopeOpensOnATapAndPays()
	{
		// A stored box count of 4 makes this spin's box the fifth, which opens the envelope.
		s.User.Persist["s1"] = new System.Text.Json.Nodes.JsonObject { ["FruitFiesta_BoxCount"] = 4 };
		s.Trigger("{\"box\":{\"percent\":100,\"trigger\":\"box\"}}", "{\"envelope\":[7]}");
		SlotSpinAck ack = s.Spin();
		s.Trigger("{}");
		Assert.Equal(5, ack.gameResults[0].multiplier);
		Assert.Equal(152, ack.gameResults[1].resultId);
		ServerFixture.Until(() => S.Shown(Mini + "Envelope/root/envelopBtn"));
		S.Click(Mini + "Envelope/root/envelopBtn");
		ServerFixture.Until(() => S.Shown(Mini + "Envelope/root/envelopTokenLabel"));
		EngineHost.RunFor(1.2f);
		// The envelope shows the second result's total payout whenever its line count is positive,
		// and 0 otherwise.
		Assert.Equal((7 * ack.gameResults[1].lineNum > 0 ? ack.gameResults[1].totalPayout : 0).ToString("#,##0"), S.Label(Mini + "Envelope/root/envelopTokenLabel"));
		ServerFixture.Until(S.Idle);
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
		Assert.False(S.Shown(Mini + "Box/root/Box1"));
	}

	[Fact]
	public void SpinAcrossALevelPaysItsRewardAndGoingToTheBackgroundSendsTheCashToTheServer()
	{
		s.Trigger("{}");
		// Setting exp to 32399 puts the player just short of the next level, so one spin crosses
		// into level 19.
		DataStoreAgent.Instance().setUserExp(32399);
		s.Spin();
		ServerFixture.Until(() => S.Shown("UpgradeLevel/UpgradLevelRoot"));
		Assert.Equal("19", S.Label("UpgradeLevel/UpgradLevelRoot/level"));
		// Level 19's reward puts the client's cash 9,500 above the server's chips until the client
		// reports.
		ServerFixture.Until(() => S.Cash() == s.User.Chips + 9500);
		// A win's achievements pay 3 s after the spin ends.
		ServerFixture.Until(S.Idle);
		EngineHost.RunFor(3.5f);
		// Pausing the engine takes the client to the background. While paused, the cash must reach
		// the server with no further frames.
		EngineHost.Pause(true);
		ServerFixture.Until(() => S.Cash() == s.User.Chips);
		EngineHost.Pause(false);
	}
}
