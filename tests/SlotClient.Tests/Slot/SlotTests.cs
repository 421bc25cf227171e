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
	readonly GameServer.Server srv = new GameServer.Server();

	public SlotTests()
	{
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "slot-tests-" + Guid.NewGuid().ToString("N"));
		Start();
	}

	void Start()
	{
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		ServerFixture.Serve(srv);
		EngineHost.LoadScene("Loading");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("UI Root/topUI/btnCollection/tokenCountLabel") != "" && HitMillionsCasinoSDK._isVerifyOK);
	}

	public void Dispose() { ServerFixture.Stop(srv); }

	static string Here([CallerFilePath] string f = "") { return f; }

	static string Label(string path) { return EngineHost.Find(path).GetComponent<UILabel>().text; }
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }
	const string Bottom = "UI Root/mainCamera/Bottom/";

	static void Enter(string id, string scene)
	{
		EngineHost.Click("UI Root/menuView/Widget/" + id + "/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == scene && HitMillionsCasinoSDK._isInitGameOK && HitMillionsCasinoSDK._isSocketConnect);
		EngineHost.RunFor(2);
	}

	// Taps spin and runs until the reels have stopped and the spin button is back.
	static SlotSpinAck Spin()
	{
		EngineHost.Click(Bottom + "BtnSpin");
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		SlotSpinAck ack = SlotProtoHandler._spinAck;
		EngineHost.RunFor(4);
		return ack;
	}

	static int Reel(int reel, int item)
	{
		return EngineHost.Find("UI Root/mainCamera/GameMain/Reels/Reel0" + (reel + 1) + "/ReelItem0" + item).GetComponent<ReelItem>().GetTileType();
	}

	static short[,] Matrix(SlotSpinAck ack)
	{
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
		Assert.Equal(50000 - ack.payToken + ack.totalLinePayout + ack.totalMiniGamePayout, User.Chips);
		Assert.Equal(User.Chips.ToString("#,##0"), Label(Bottom + "MyInfo/MyCashLabel"));
		Assert.Equal(User.Chips, DataStoreAgent.Instance().getUserChip());
	}

	[Fact]
	public void MachineNotBuiltInIsDownloadedByTheFirstTapAndEnteredByTheNext()
	{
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
		User.Exp = 30000;
		HitMillionsCasinoSDK.CloseSocket();
		Start();
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameDataCached("s10", 1));
		EngineHost.Click("UI Root/menuView/Widget/s10/BGSprite");
		ServerFixture.Until(() => DataStoreAgent.Instance().IsGameAssetBundleCached("s10", 1));
		Enter("s10", "IceFire");
		Assert.Equal("s10", User.Game);
		Assert.Equal(159, EngineHost.Find("UI Root/mainCamera/GameMain/Reels/Reel02").transform.localPosition.x);
		SlotSpinAck ack = Spin();
		short[,] m = Matrix(ack);
		for (int reel = 0; reel < 5; reel++)
			Assert.Equal(m[0, reel] - 1, Reel(reel, 5));
	}
}
