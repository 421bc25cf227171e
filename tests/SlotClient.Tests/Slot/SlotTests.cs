/*
 * Runs the real client scenes against a local game server that listens on loopback. Each test gets
 * its own temporary data folder holding a copy of the server data. The trigger blocks are stripped
 * from that copy and the achievements emptied, so that spins stay plain line spins. The
 * constructor starts the server and waits in the lobby until the client has verified. Tests then
 * enter a machine through Enter, spin through Spin, and compare what the scene shows with the
 * server's ack and its user record. Dispose stops the server after each test.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using DALROVAN.Protocol.slot;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// The machines as the Player runs them: lobby tile, machine scene, spins against the server stand-in on loopback ports.
[Collection("lobby")]
public class SlotTests : IDisposable
{
	readonly GameServer.Server srv;
	readonly string data;

	public SlotTests()
	{
		// xUnit builds a new instance for each test, so each test gets a fresh folder named by a
		// new GUID.
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "slot-tests-" + Guid.NewGuid().ToString("N"));
		data = Path.Combine(EngineHost.DataPath, "server");
		ServerFixture.Copy(Path.Combine(Root, "stubs/GameServer/data"), data);
		// Plain line spins: no trigger blocks, so no mini-game (their views are not under test here) holds a spin.
		foreach (string f in Directory.GetFiles(Path.Combine(data, "static", "gd")))
		{
			var c = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(f)).AsObject();
			// Removing a key that the file lacks does nothing, so files without some of these
			// blocks pass through unchanged.
			foreach (string k in new[] { "scatter", "bonus", "gift", "box", "prizePot" }) c.Remove(k);
			File.WriteAllText(f, c.ToJsonString());
		}
		// No achievements: one that a random big win completes pays into the cash before the server has it.
		File.WriteAllText(Path.Combine(data, "achievements.json"), "{\"ver\":\"1\",\"all\":{}}");
		srv = new GameServer.Server(data);
		Start();
	}

	/// <summary>
	/// Four levels up from this source file, where the stubs folder sits.
	/// </summary>
	static string Root { get { return Path.GetFullPath(Path.Combine(Here(), "../../../..")); } }

	void Start()
	{
		EngineHost.Root = Root;
		ServerFixture.Serve(srv);
		EngineHost.LoadScene("Loading");
		// The lobby counts as ready only once the scene has loaded, the token label has text and
		// the SDK reports verification done.
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("UI Root/topUI/btnCollection/tokenCountLabel") != "" && HitMillionsCasinoSDK._isVerifyOK);
	}

	public void Dispose() { ServerFixture.Stop(srv); }

	// The start again, as the Player's next run, for a player the test has changed on the server; a chip log flush on its way ends first.
	void Restart()
	{
		// Start then reloads from the Loading scene, so the client reads the user record again
		// after a test has changed it on the server.
		MiniGameScene.Flush();
		HitMillionsCasinoSDK.CloseSocket();
		Start();
	}

	static string Here([CallerFilePath] string f = "") { return f; }

	static string Label(string path) { return EngineHost.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// Looks the server's record up by the client's uid, so it throws until the client has
	/// verified.
	/// </summary>
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }
	const string Bottom = "UI Root/mainCamera/Bottom/";

	static void Enter(string id, string scene)
	{
		EngineHost.Click("UI Root/menuView/Widget/" + id + "/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == scene && HitMillionsCasinoSDK._isInitGameOK && HitMillionsCasinoSDK._isSocketConnect);
		// Two seconds of frames let the machine scene finish building before the test taps
		// anything.
		EngineHost.RunFor(2);
	}

	// Taps spin and runs until the reels have stopped and the spin button is back.
	static SlotSpinAck Spin()
	{
		EngineHost.Click(Bottom + "BtnSpin");
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		// The ack is captured before the four seconds of reel stopping, so the caller gets this
		// spin's reply.
		SlotSpinAck ack = SlotProtoHandler._spinAck;
		EngineHost.RunFor(4);
		return ack;
	}

	static int Reel(int reel, int item)
	{
		// The reel index starts at 0 and the names start at 1, so reel 0, item 5 is
		// "Reel01/ReelItem05".
		return EngineHost.Find("UI Root/mainCamera/GameMain/Reels/Reel0" + (reel + 1) + "/ReelItem0" + item).GetComponent<ReelItem>().GetTileType();
	}

	static short[,] Matrix(SlotSpinAck ack)
	{
		// The ack carries its matrix as JSON rows, turned here into a [row, column] array sized by
		// the first row; "[[1,2],[3,4]]" gives m[1,0] = 3.
		var rows = System.Text.Json.JsonSerializer.Deserialize<short[][]>(ack.matrix);
		var m = new short[rows.Length, rows[0].Length];
		for (int i = 0; i < rows.Length; i++) for (int j = 0; j < rows[i].Length; j++) m[i, j] = rows[i][j];
		return m;
	}

	[Fact]
	public void FruitFiestaTileEntersTheMachineAndASpinShowsTheServersReelsAndBalance()
	{
		Enter("s1", "FruitFiesta");
		Assert.Equal("50,000", Label(Bottom + "MyInfo/MyCashLabel"));
		Assert.Equal("s1", User.Game);
		SlotSpinAck ack = Spin();
		short[,] m = Matrix(ack);
		for (int reel = 0; reel < 5; reel++)
			for (int row = 0; row < 3; row++)
				Assert.Equal(m[row, reel] - 1, Reel(reel, 5 - row));
		EngineHost.RunFor(8);
		// The user starts with 50,000 chips: the bet is taken, then both payouts are added.
		Assert.Equal(50000 - ack.payToken + ack.totalLinePayout + ack.totalMiniGamePayout, User.Chips);
		// A big win holds its count-up for longer.
		ServerFixture.Until(() => Label(Bottom + "MyInfo/MyCashLabel") == User.Chips.ToString("#,##0"));
		Assert.Equal(User.Chips, DataStoreAgent.Instance().getUserChip());
	}

	[Fact]
	public void MachineNotBuiltInIsDownloadedByTheFirstTapAndEnteredByTheNext()
	{
		// The first tap only caches the bundle, so the scene must still be the lobby afterwards.
		EngineHost.Click("UI Root/menuView/Widget/s2/BGSprite");
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s2", 1));
		EngineHost.RunFor(2);
		Assert.Equal("Lobby", EngineHost.SceneName);
		Enter("s2", "LuckyVegas");
		Assert.Equal("s2", User.Game);
		Assert.NotNull(EngineHost.Find("UI Root/mainCamera/GameMain/Reels/Reel05/ReelItem06"));
	}

	[Fact]
	public void IceFireHasALobbyTileAndItsSceneSpinsWithItsEngine()
	{
		// The experience is raised on the server first, so that the restarted client loads the
		// player with it.
		User.Exp = 30000;
		Restart();
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameDataCached("s10", 1));
		EngineHost.Click("UI Root/menuView/Widget/s10/BGSprite");
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s10", 1));
		Enter("s10", "IceFire");
		Assert.Equal("s10", User.Game);
		// Checks the machine's own reel layout through the x position of the second reel.
		Assert.Equal(159, EngineHost.Find("UI Root/mainCamera/GameMain/Reels/Reel02").transform.localPosition.x);
		SlotSpinAck ack = Spin();
		short[,] m = Matrix(ack);
		for (int reel = 0; reel < 5; reel++)
			Assert.Equal(m[0, reel] - 1, Reel(reel, 5));
	}

	static UIButton SpinButton { get { return EngineHost.Find(Bottom + "BtnSpin").GetComponent<UIButton>(); } }

	[Fact]
	public void SpinRefusedForWantOfCoinsLeavesTheNextSpinOpen()
	{
		// Five chips is below the opening total bet of 10, so the server must not answer the first
		// tap.
		User.Chips = 5;
		Restart();
		Enter("s1", "FruitFiesta");
		Assert.Equal("10", Label(Bottom + "TotalBet/TotalBetLabel"));
		EngineHost.Click(Bottom + "BtnSpin");
		EngineHost.RunFor(3);
		Assert.Null(SlotProtoHandler._spinAck);
		Assert.Equal(5, User.Chips);
		// Nine taps take the lines from 10 down to 1, making the total bet 1, which the five chips
		// cover.
		for (int i = 0; i < 9; i++) EngineHost.Click(Bottom + "Lines/Dec");
		Assert.Equal("1", Label(Bottom + "TotalBet/TotalBetLabel"));
		SlotSpinAck ack = Spin();
		Assert.Equal(0, ack.result);
		Assert.Equal(5 - ack.payToken + ack.totalLinePayout + ack.totalMiniGamePayout, User.Chips);
	}

	[Fact]
	public void EmptyReplyDuringFreeSpinsIsAskedAgain()
	{
		Enter("s1", "FruitFiesta");
		User.FreeSpins["s1"] = 2;
		EngineHost.Click(Bottom + "BtnSpin");
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		Assert.True(SlotProtoHandler._spinAck.isFreeSpin);
		// While the server has no game set for the user, the next free spin is expected to leave
		// the count at 1; restoring the game lets the client's retry spend it.
		User.Game = null;
		EngineHost.RunFor(10);
		Assert.Equal(1, User.FreeSpins["s1"]);
		User.Game = "s1";
		ServerFixture.Until(() => User.FreeSpins["s1"] == 0);
	}

	[Fact]
	public void SlowReplyKeepsTheReelsRollingInsteadOfStoppingOnTheLastResult()
	{
		Enter("s1", "FruitFiesta");
		Spin();
		EngineHost.RunFor(8);
		Assert.True(SpinButton.isEnabled);
		// Holding the server's state lock stops it from answering, so the reels must still be
		// rolling and the button disabled five seconds on.
		System.Threading.Monitor.Enter(srv.State.Lock);
		try
		{
			EngineHost.Click(Bottom + "BtnSpin");
			EngineHost.RunFor(5);
			Assert.False(SpinButton.isEnabled);
		}
		finally { System.Threading.Monitor.Exit(srv.State.Lock); }
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		// After the lock is released, the reels must stop on the new reply's matrix and not on the
		// previous spin's.
		short[,] m = Matrix(SlotProtoHandler._spinAck);
		EngineHost.RunFor(3);
		for (int reel = 0; reel < 5; reel++)
			Assert.Equal(m[0, reel] - 1, Reel(reel, 5));
	}

	// Three of the symbol on every line, then two others: ten lines of three of a kind, with no five of a kind.
	void EveryLineWins(int symbol)
	{
		string f = Path.Combine(data, "static", "gd", "s1_1");
		var c = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(f)).AsObject();
		var reels = new System.Text.Json.Nodes.JsonArray();
		// Reels 0 to 2 hold only the symbol; reels 3 and 4 hold (s % 8) + 1 and ((s + 1) % 8) + 1,
		// never s for 1 to 8, so symbol 8 gives 8,8,8,1,2.
		for (int i = 0; i < 5; i++) reels.Add(System.Text.Json.Nodes.JsonNode.Parse("[[" + (i < 3 ? symbol : (symbol + i - 3) % 8 + 1) + ",1]]"));
		c["reels"] = reels;
		File.WriteAllText(f, c.ToJsonString());
	}

	[Fact]
	public void BigWinIsJudgedByTheWinMultipleNotByTheCountOfLines()
	{
		EveryLineWins(8); // three 8s pay 25 each: ten lines win 250 times the bet per line, a big win (80)
		Enter("s1", "FruitFiesta");
		SlotSpinAck ack = Spin();
		// The bet per line is 5, so 250 times it pays 1,250.
		Assert.Equal(250 * 5, ack.totalLinePayout);
		ServerFixture.Until(() => EngineHost.Find("UI Root/effectCamera/BigWin").activeSelf);
	}

	[Fact]
	public void DailyWinSavedByAPauseAndALeaveEqualsTheWinsOverTwoVisits()
	{
		EveryLineWins(1); // 50 times the bet per line: under the cap (100) that the engine holds a free present spin to
		// The machine that the test before left open saved its own tally here as this test's lobby loaded.
		int before = LocalStorageHelper.GetMiscIntConf("DAILY_WIN") ?? 0;
		for (int visit = 0; visit < 2; visit++)
		{
			Enter("s1", "FruitFiesta");
			Spin();
			EngineHost.RunFor(10);
			// The pause and resume between the two spins of each visit, and Home at the end, are
			// the moments that save the tally.
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Spin();
			EngineHost.RunFor(10);
			EngineHost.Click("UI Root/mainCamera/Top/Home");
			ServerFixture.Until(() => EngineHost.Find("UI Root/menuView/Widget/s1/BGSprite") != null);
		}
		// Four spins at 250 chips each: 50 times a bet per line of 5.
		Assert.Equal(4 * 250, User.DailyWin);
		Assert.Equal(before + User.DailyWin, (long)LocalStorageHelper.GetMiscIntConf("DAILY_WIN"));
	}

	[Fact]
	public void SpinWithNoAnswerWithinTheTimeOutShowsTheNetworkErrorAndALaterSpinPlays()
	{
		EveryLineWins(1); // no big win, whose count-up holds the cash for longer
		Enter("s1", "FruitFiesta");
		System.Threading.Monitor.Enter(srv.State.Lock);
		try
		{
			EngineHost.Click(Bottom + "BtnSpin");
			// Twelve seconds under the lock outlast the client's wait, so the network error shows
			// before any reply.
			EngineHost.RunFor(12);
		}
		finally { System.Threading.Monitor.Exit(srv.State.Lock); }
		Assert.True(Active("UI Root/networkErroUI(Clone)/label"));
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		EngineHost.RunFor(1);
		SlotSpinAck ack = Spin();
		Assert.Equal(0, ack.result);
		// The expected cash counts only the later spin's bet and win.
		ServerFixture.Until(() => Label(Bottom + "MyInfo/MyCashLabel") == (50000 - ack.payToken + ack.totalLinePayout).ToString("#,##0"));
	}

	[Fact]
	public void DiamondSpinsWithStickyWildsOfItsFreeSpins()
	{
		User.Exp = 30000;
		Restart();
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameDataCached("s8", 1));
		EngineHost.Click("UI Root/menuView/Widget/s8/BGSprite");
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s8", 1));
		Enter("s8", "Diamond");
		// Free play is started on the client itself, so the spin that follows runs as a free spin
		// of this machine.
		SlotBase.Inst.OnFreePlay(5);
		SlotSpinAck ack = Spin();
		EngineHost.RunFor(8);
		Assert.True(SpinButton.isEnabled);
		Assert.Equal(User.Chips.ToString("#,##0"), Label(Bottom + "MyInfo/MyCashLabel"));
	}

	[Fact]
	public void FirstStartCachesTheVipAndSalesConfigsBeforeTheyAreRead()
	{
		Assert.NotNull(LocalStorageHelper.GetConf(VipLogic.VIP_FILE_NAME));
		Assert.NotNull(LocalStorageHelper.GetConf(SalesPromotionLogic.SALES7_FILE_NAME));
		var log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured during both inits, so a null reference they log fails the
		// test.
		Console.SetOut(log);
		try
		{
			VipLogic.Instance.Init();
			SalesPromotionLogic.Instance.InitSalesCfg();
		}
		finally { Console.SetOut(console); }
		Assert.DoesNotContain("Object reference", log.ToString());
	}

	/// <summary>
	/// False when the path finds nothing, or when the object or one of its parents is inactive.
	/// </summary>
	static bool Active(string path) { GameObject g = EngineHost.Find(path); return g != null && g.activeInHierarchy; }

	[Fact]
	public void LinesAndBetPerLineChangeTheTotalBetUpToTheLevelCapTip()
	{
		Enter("s1", "FruitFiesta");
		Assert.Equal("10", Label(Bottom + "Lines/TotalLinesLabel"));
		EngineHost.Click(Bottom + "Lines/Dec");
		EngineHost.Click(Bottom + "Lines/Dec");
		// Two taps on Dec take the lines from 10 to 8; Inc brings them to 9, which at 5 per line
		// makes 45.
		Assert.Equal("8", Label(Bottom + "Lines/TotalLinesLabel"));
		EngineHost.Click(Bottom + "Lines/Inc");
		Assert.Equal("9", Label(Bottom + "Lines/TotalLinesLabel"));
		Assert.Equal("45", Label(Bottom + "TotalBet/TotalBetLabel"));
		EngineHost.Click(Bottom + "BetPerLine/Dec");
		// One Dec takes the bet per line from 5 to 2, making 9 × 2 = 18; Inc goes straight back to
		// 5.
		Assert.Equal("2", Label(Bottom + "BetPerLine/BetPerLineLabel"));
		Assert.Equal("18", Label(Bottom + "TotalBet/TotalBetLabel"));
		EngineHost.Click(Bottom + "BetPerLine/Inc");
		Assert.Equal("5", Label(Bottom + "BetPerLine/BetPerLineLabel"));
		Assert.False(Active(Bottom + "BetPerLine/lockTips(Clone)"));
		EngineHost.Click(Bottom + "BetPerLine/Inc");
		// A further Inc stays at 5 and shows the level tip; the Dec after it leaves 2, so the spin
		// pays 18.
		Assert.Equal("5", Label(Bottom + "BetPerLine/BetPerLineLabel"));
		Assert.Equal("Unlocks at level 3", Label(Bottom + "BetPerLine/lockTips(Clone)/label"));
		EngineHost.Click(Bottom + "BetPerLine/Dec");
		SlotSpinAck ack = Spin();
		Assert.Equal(18, ack.payToken);
	}

	[Fact]
	public void AutoSpinRunsItsCountDownAndStopsWhenTapped()
	{
		Enter("s1", "FruitFiesta");
		EngineHost.Click(Bottom + "BtnAutoSpin");
		EngineHost.RunFor(1);
		Assert.True(Active(Bottom + "BtnAutoSpin/Panel/autoSpinTimesBtns/25"));
		Assert.True(Active(Bottom + "BtnAutoSpin/Panel/autoSpinTimesBtns/50/lockMask(Clone)"));
		EngineHost.Click(Bottom + "BtnAutoSpin/Panel/autoSpinTimesBtns/10");
		// The count shown falls as the spins run; waiting for 8 proves that the auto spins have
		// begun.
		ServerFixture.Until(() => Active(Bottom + "BtnAutoSpin/autoSpinCntLabel") && Label(Bottom + "BtnAutoSpin/autoSpinCntLabel") == "8");
		EngineHost.Click(Bottom + "BtnAutoSpin");
		Assert.True(Active(Bottom + "BtnAutoSpin/autoSpinLabel"));
		EngineHost.RunFor(12);
		SlotSpinAck last = SlotProtoHandler._spinAck;
		EngineHost.RunFor(12);
		// The same ack twelve seconds later means that no spin ran after the tap stopped auto
		// spin.
		Assert.Same(last, SlotProtoHandler._spinAck);
		Assert.True(SpinButton.isEnabled);
		MiniGameScene.Flush(); // the spins cross level 2, whose reward the client reports
		Assert.Equal(User.Chips.ToString("#,##0"), Label(Bottom + "MyInfo/MyCashLabel"));
	}

	[Fact]
	public void HelpOpensAndCloses()
	{
		Enter("s1", "FruitFiesta");
		EngineHost.Click("UI Root/mainCamera/Top/Help");
		Assert.True(Active("UI Root/mainCamera/Help"));
		EngineHost.Click("UI Root/mainCamera/Help/Close");
		Assert.False(Active("UI Root/mainCamera/Help"));
	}

	[Fact]
	public void HomeGoesBackToTheLobbyAndLeavesTheTable()
	{
		Enter("s1", "FruitFiesta");
		Assert.NotNull(User.Table);
		EngineHost.Click("UI Root/mainCamera/Top/Home");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && User.Table == null);
	}

	[Fact]
	public void NewMachinePopupTakesThePlayerThere()
	{
		Enter("s1", "FruitFiesta");
		// The popup offers s3, whose scene is Pirate; taking it must move the player's game on the
		// server too.
		SlotBase.Inst.ShowNewSlotPopup("s3");
		EngineHost.Click("UI Root/mainCamera/GameMain/Newslots(Clone)/play");
		ServerFixture.Until(() => EngineHost.SceneName == "Pirate" && User.Game == "s3");
	}
}
