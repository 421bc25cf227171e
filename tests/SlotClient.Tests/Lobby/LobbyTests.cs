/*
 * Runs the client from the Loading scene into the lobby against a new server for each test and
 * checks login, the player panel, the machine tiles, free coins and the exit dialog. Start() can
 * run again on the same data folder to act as a restart. Tests set user fields straight on the
 * server record and then call Start() so the lobby shows them.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// One non-parallel collection for every test that drives the static engine host and SDK through
/// scenes.
/// </summary>
[CollectionDefinition("lobby", DisableParallelization = true)]
public class LobbyCollection { }

// The start and the lobby as the Player runs them: Loading scene against the server stand-in on loopback ports.
[Collection("lobby")]
public class LobbyTests : IDisposable
{
	readonly GameServer.Server srv = new GameServer.Server();

	public LobbyTests()
	{
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "lobby-tests-" + Guid.NewGuid().ToString("N"));
		ServerFixture.Serve(srv);
		Start();
	}

	public void Dispose() { ServerFixture.Stop(srv); }

	static string Here([CallerFilePath] string f = "") { return f; }

	static void Start()
	{
		EngineHost.LoadScene("Loading");
		// A filled token label marks the lobby as having its data; 0.2 s more lets the rest of the
		// views update.
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("topUI/btnCollection/tokenCountLabel") != "");
		EngineHost.RunFor(0.2f);
	}

	static T Get<T>(string path) { return EngineHost.Find("UI Root/" + path).GetComponent<T>(); }
	static string Label(string path) { return Get<UILabel>(path).text; }
	/// <summary>
	/// The server's record for the uid the client holds.
	/// </summary>
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }

	[Fact]
	public void NewPlayerLogsInThenTheSameAfterRestart()
	{
		string uid = DataStoreAgent.Instance().Uid;
		Assert.Equal(User.Skey, DataStoreAgent.Instance().Skey);
		Assert.Equal(5, DataStoreAgent.Instance().GetInterSceneParamInt("new_user_free_cnt"));
		// Verify must finish before the restart; afterwards the uid is the same and the server
		// still holds a single user.
		ServerFixture.Until(() => HitMillionsCasinoSDK._isVerifyOK);
		Start();
		Assert.Equal(uid, DataStoreAgent.Instance().Uid);
		Assert.Single(srv.State.Users);
	}

	[Fact]
	public void LobbyShowsPlayerAndOneTilePerMachineLockedByLevel()
	{
		// With 250 exp the panel reads level 2 and the bar is half full; only s1 to s3 are open,
		// and s4's lock reads level 5.
		User.Exp = 250;
		User.Name = "Ann";
		Start();
		Assert.Equal("Ann", Label("xiaui/MyInfo/name"));
		Assert.Equal("50,000", Label("xiaui/MyInfo/cash"));
		Assert.Equal("2", Label("xiaui/MyInfo/level"));
		Assert.Equal(0.5f, Get<UISprite>("xiaui/MyInfo/exp").fillAmount, 3);
		for (int i = 1; i <= 9; i++)
		{
			GameObject tile = EngineHost.Find("UI Root/menuView/Widget/s" + i);
			Assert.Equal(i > 3, tile.transform.Find("locked").gameObject.activeSelf);
		}
		Assert.Equal("5", Label("menuView/Widget/s4/locked/levelLabel"));
	}

	[Fact]
	public void FreeCoinsCollectWhenReadyAndRefusedBefore()
	{
		Assert.Equal("COLLECT", Label("topUI/btnCollection/tokenCountLabel"));
		// The first claim adds 2,000 (50,000 to 52,000) and starts the countdown; a second click
		// is refused with a prompt and the chips stay put.
		EngineHost.Click("UI Root/topUI/btnCollection");
		ServerFixture.Until(() => Label("xiaui/MyInfo/cash") == "52,000");
		Assert.Equal(52000, User.Chips);
		Assert.StartsWith("00:59:", Label("topUI/btnCollection/tokenCountLabel"));
		EngineHost.Click("UI Root/topUI/btnCollection");
		EngineHost.RunFor(1);
		Assert.StartsWith("Free coins in 00:59:", Label("promptLabel"));
		Assert.Equal(52000, User.Chips);
	}

	[Fact]
	public void EscapeOpensTheExitDialogAndNoClosesIt()
	{
		GameObject dlg = EngineHost.Find("UI Root/exitDlg");
		Assert.False(dlg.activeSelf);
		EngineHost.Key("Escape");
		// The key is handled on the next frame, while clicking "no" hides the dialog at once.
		EngineHost.Step(0.02f);
		Assert.True(dlg.activeSelf);
		EngineHost.Click("UI Root/exitDlg/no");
		Assert.False(dlg.activeSelf);
	}
}
