/*
 * Presses the SocketTest helper view's GUI buttons in order over the shared logged-in fixture and
 * checks the server's user record after each request.
 */
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// The SocketTest helper's buttons against the server stand-in, on the link the fixture logged in.
[Collection("server")]
public class SocketTestTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public SocketTestTests(ServerFixture f) { this.f = f; }

	static string Here([CallerFilePath] string p = "") { return p; }

	/// <summary>
	/// The step after each press lets the button's handler run and send.
	/// </summary>
	static void Press(string label) { EngineHost.Gui(label); EngineHost.Step(0.02f); }

	[Fact]
	public void ButtonsLogInThenInitJoinAndSpinOnTheServer()
	{
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		GameObject view = EngineHost.Open("Helpers/SocketTest");
		long chips = f.User.Chips;
		Press("Connect Server");
		Press("Send VERIFY_REQ Msg");
		// INIT is pressed again on each poll until the server records game s1.
		ServerFixture.Until(() => { Press("Send INIT_GAME_REQ Msg"); return f.User.Game == "s1"; });
		Press("Send JOIN_TABLE_REQ Msg");
		ServerFixture.Until(() => f.User.Table != null);
		Press("Send SPIN Msg");
		ServerFixture.Until(() => f.User.Chips != chips);
		// The test expects a bet of 10 × 8 = 80 and takes DailyWin as what the spin paid back.
		Assert.Equal(chips - 10 * 8, f.User.Chips - f.User.DailyWin);
		Object.DestroyImmediate(view);
	}
}
