using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using DALROVAN.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// The server stand-in on loopback ports, driven by the client's own calls: login and verify, lobby, spin, chip sync, an error answer.
public sealed class ServerFixture : IDisposable
{
	public readonly GameServer.Server Server = new GameServer.Server();
	public WebServiceClient.LoginRes Login;

	public ServerFixture()
	{
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
		Serve(Server);
		WebServiceClient.Instance().Login(null, null, true, r => Login = r);
		Until(() => Login != null);
		DataStoreAgent.Instance().Uid = Login.uid;
		DataStoreAgent.Instance().Skey = Login.skey;
		DataStoreAgent.Instance().UpdateUserData(Login.userData);
		HitMillionsCasinoSDK.Init();
		HitMillionsCasinoSDK.SendVerifyReq();
		Until(() => HitMillionsCasinoSDK._isVerifyOK && User.Session != null);
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	// A copy of a folder and all below it (a server data copy a test may rewrite).
	public static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	// Starts server on two free loopback ports and points the client's web prefix and socket at them, with no socket open.
	public static void Serve(GameServer.Server server)
	{
		int http = FreePort(), tcp = FreePort();
		server.Start(http, tcp);
		URLs.URL_PREFIX = "http://127.0.0.1:" + http;
		HitMillionsCasinoSDK._serverIP = "127.0.0.1";
		HitMillionsCasinoSDK._port = tcp;
		HitMillionsCasinoSDK.CloseSocket();
	}

	public GameServer.User User { get { return Server.State.Users[Login.uid]; } }

	// A chip log flush still on its way ends against this server before it stops: the next test has another data folder.
	public static void Stop(GameServer.Server server)
	{
		DataStoreAgent ds = DataStoreAgent.Instance();
		bool flushed = false;
		Until(() => { if (!flushed) ds.FlushLocalLogToServer(ds.getUserChip(), ds.getUserExp(), (ok, c, e) => flushed = true); return flushed; });
		HitMillionsCasinoSDK.CloseSocket();
		server.Stop();
	}

	// Frames at twice the wall clock: the client's own 12 s HTTP timeout stays well above a loaded machine's answer time.
	// The kept DataStoreAgent's Update runs HitMillionsCasinoSDK.Update (heartbeat, socket messages) each frame.
	public static void Until(Func<bool> done)
	{
		for (int i = 0; i < 1500 && !done(); i++) { EngineHost.Step(0.02f); Thread.Sleep(10); }
		Assert.True(done());
	}

	public void Dispose()
	{
		HitMillionsCasinoSDK.CloseSocket();
		Server.Stop();
	}
}

[CollectionDefinition("server", DisableParallelization = true)]
public class ServerCollection { }

[Collection("server")]
public class ServerTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public ServerTests(ServerFixture f) { this.f = f; }

	[Fact]
	public void LoginGivesSessionCookiesAndTheSocketVerifiesThem()
	{
		Assert.Equal(0, f.Login.retcode);
		Assert.Equal(f.User.Skey, f.Login.skey);
		Assert.Equal(f.User.Chips, f.Login.userData.chips);
		Assert.True(HitMillionsCasinoSDK._isVerifyOK);
		Assert.NotNull(f.User.Session);
	}

	[Fact]
	public void LobbyParsesIntoTilesLevelsAndGifts()
	{
		LobbyData lobby = null;
		WebServiceClient.Instance().GetLobby(d => lobby = d);
		ServerFixture.Until(() => lobby != null);
		Assert.Equal(10, lobby.items.FindAll(i => i.type == 3).Count);
		Assert.Equal("s10", lobby.items[lobby.items.Count - 1].gameId);
		Assert.Equal(20, lobby.levelConfig.Count);
		Assert.Equal(2000, lobby.freeChipsConf.amount);
		Assert.Equal(10001, lobby.giftsConf.items[0].id);
	}

	[Fact]
	public void SpinAckBecomesMatrixAndLineWinsOfThePayTable()
	{
		HitMillionsCasinoSDK.SendInitGameReq("slot", "s3");
		SlotProtoHandler.SendJoinTableReq("s3");
		ServerFixture.Until(() => HitMillionsCasinoSDK._isInitGameOK && SlotProtoHandler._joinTableAck != null);
		long before = f.User.Chips;
		SlotProtoHandler.ClearSlotSpinData();
		SlotProtoHandler.SendSpinReq(10, 5);
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);

		var slot = (SlotBase)RuntimeHelpers.GetUninitializedObject(typeof(SlotMachine));
		BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		typeof(SlotBase).GetField("_slotData", all).SetValue(slot, new SlotData { _betLines = 10, _betPerLines = 5 });
		typeof(SlotBase).GetField("_freePlayData", all).SetValue(slot, new FreePlayData());
		try { typeof(SlotBase).GetMethod("ParseSpinResult", all).Invoke(slot, new object[] { SlotProtoHandler._spinAck }); }
		catch (TargetInvocationException) { } // after parsing, SpinResultCallback drives the scene's views, which this test has none of
		var r = (ISpinResult)typeof(SlotBase).GetField("_result", all).GetValue(slot);

		Assert.Equal(3, r.Matrix.GetLength(0));
		Assert.Equal(5, r.Matrix.GetLength(1));
		var pay = GameServer.Slots.Config(f.Server.State, "s3")["payTable"];
		long lines = 0;
		foreach (long w in r.LineWins)
			if (w != 0)
			{
				Assert.Equal((int)pay[PandoraConst.PANDORA_LINE_POS_X(w)][PandoraConst.PANDORA_LINE_POS_Y(w)], PandoraConst.PANDORA_LINE_GET_DATA(w));
				lines += PandoraConst.PANDORA_LINE_GET_DATA(w) * 5;
			}
		Assert.Equal(lines, r.TotalLinePayout);
		Assert.Equal(before - r.PayToken + r.TotalPayout, f.User.Chips);
	}

	[Fact]
	public void ChipSyncPayloadIsAppliedOnBothSides()
	{
		DataStoreAgent ds = DataStoreAgent.Instance();
		long server = f.User.Chips, exp = f.User.Exp;
		ds.modifyUserChip(500, true);
		ds.incUserExp(50);
		ds.FlushLocalLogToServer(ds.getUserChip(), ds.getUserExp(), (ok, c, e) => { });
		ServerFixture.Until(() => f.User.Chips == server + 500 && ds.getUserChip() == server + 500);
		Assert.Equal(exp + 50, f.User.Exp);
		Assert.Equal(exp + 50, ds.getUserExp());
	}

	[Fact]
	public void ErrorAnswerTakesTheClientsErrorPath()
	{
		bool called = false;
		WebServiceClient.ClaimFreeResult res = null;
		WebServiceClient.Instance().ClaimFree(f.Login.uid, "bad", r => { res = r; called = true; });
		ServerFixture.Until(() => called);
		Assert.Null(res);
	}
}
