/*
 * Enters the FruitFiesta machine from the lobby against a freshly started server, then checks its
 * win panels and coin showers by broadcasting Messenger messages and stepping engine time. The
 * constructor's order matters: it sets the root and a new data folder, serves, loads Loading,
 * waits for a verified lobby with its token label filled, then clicks the first tile and waits for
 * the machine's init. Each test has its own server, which Dispose stops after the client's chip
 * log flush ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// The effects that play inside a machine: FruitFiesta entered from the lobby against the server stand-in on loopback ports.
[Collection("lobby")]
public class MachineEffectsTests : IDisposable
{
	readonly GameServer.Server srv = new GameServer.Server();

	public MachineEffectsTests()
	{
		// Here() is this source file, so four steps up from it reach the repository root whatever
		// the working directory is.
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		// Each test instance gets a new temp folder, so data stored by one test is not read by the
		// next.
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "effects-tests-" + Guid.NewGuid().ToString("N"));
		ServerFixture.Serve(srv);
		EngineHost.LoadScene("Loading");
		// The click below needs a lobby that has finished starting: the scene loaded, the socket
		// verified and the token label given text.
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && HitMillionsCasinoSDK._isVerifyOK
			&& EngineHost.Find("UI Root/topUI/btnCollection/tokenCountLabel").GetComponent<UILabel>().text != "");
		EngineHost.Click("UI Root/menuView/Widget/s1/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == "FruitFiesta" && HitMillionsCasinoSDK._isInitGameOK);
		// Two seconds of frames let the machine settle before a test broadcasts.
		EngineHost.RunFor(2);
	}

	public void Dispose() { ServerFixture.Stop(srv); }

	static string Here([CallerFilePath] string f = "") { return f; }

	static bool Shown(string panel) { return EngineHost.Find("UI Root/effectCamera/" + panel).activeSelf; }

	// Runs the frames of one coin shower and gives the number of coins that flew, and how many are left at the end.
	static int[] Shower(int win, int bet)
	{
		Transform label = EngineHost.Find("UI Root/mainCamera/GameMain/WinInfo/WinLabel").transform;
		// The set keeps every coin seen in any frame, so coins destroyed before the end still
		// count; the second number counts those Unity does not report as destroyed.
		HashSet<GameObject> seen = new HashSet<GameObject>();
		Messenger.Broadcast<int, int>("GAME_MSG_BONUS_PAYOUT_COIN", win, bet);
		// 120 steps of 0.05 s give 6 s of engine time for the shower.
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Step(0.05f);
			foreach (Transform t in label.GetComponentsInChildren<Transform>()) if (t.gameObject.name == "jinbi(Clone)") seen.Add(t.gameObject);
		}
		return new[] { seen.Count, seen.Count(g => g != null) };
	}

	[Fact]
	public void WinPanelFollowsTheMultipleAndHidesItselfOnceAfterItsTime()
	{
		DALROVAN.Data.ConfigDataWins wins = SlotBase.Inst.Wins;
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 10, wins._jackpot, true);
		EngineHost.RunFor(2);
		Assert.True(Shown("Jackpot"));
		// The label is the first argument times the second, with thousands separators: 10 and a
		// threshold of 500 would read 5,000.
		Assert.Equal((10 * wins._jackpot).ToString("#,##0"), EngineHost.Find("UI Root/effectCamera/Jackpot/label").GetComponent<UILabel>().text);
		// After 2 + 3.6 = 5.6 s the panel has hidden itself.
		EngineHost.RunFor(3.6f);
		Assert.False(Shown("Jackpot"));
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 100, wins._big, true);
		EngineHost.RunFor(3.2f);
		Assert.True(Shown("BigWin"));
		EngineHost.RunFor(0.4f);
		Assert.False(Shown("BigWin"));
		// With the last argument false, MegaWin is up within 0.1 s; the BigWin call with true is
		// only checked at 3.2 s.
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 100, wins._mega, false);
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("MegaWin"));
		EngineHost.RunFor(3.5f);
		Assert.False(Shown("MegaWin"));
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 100, wins._jackpot, false);
		EngineHost.RunFor(0.1f);
		// A jackpot-level threshold with false shows MegaWin here, not Jackpot.
		Assert.True(Shown("MegaWin"));
		EngineHost.RunFor(3.5f);
		// The true argument includes inactive children, so no CoinStar clone may remain anywhere
		// under the effect camera.
		Assert.DoesNotContain(EngineHost.Find("UI Root/effectCamera").GetComponentsInChildren<Transform>(true), t => t.name == "CoinStar(Clone)");
		// Zero multiple and threshold bring FreeSpins; a threshold of 1 brings FiveOfAKind.
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("FreeSpins"));
		Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 100, 1, false);
		EngineHost.RunFor(0.1f);
		Assert.True(Shown("FiveOfAKind"));
	}

	[Fact]
	public void CoinShowerSendsCoinsByTheWinMultipleAndRemovesThemOnLanding()
	{
		DALROVAN.Data.ConfigDataWins wins = SlotBase.Inst.Wins;
		// 20 coins at a mega-level win, 10 at big, 5 when the win equals the bet; 0 left means
		// each coin removed itself within the 6 s.
		Assert.Equal(new[] { 20, 0 }, Shower(10 * wins._mega, 10));
		Assert.Equal(new[] { 10, 0 }, Shower(10 * wins._big, 10));
		Assert.Equal(new[] { 5, 0 }, Shower(10, 10));
	}
}
