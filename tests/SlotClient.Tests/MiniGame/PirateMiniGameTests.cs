/*
 * Checks Pirate's free-play, find-me and prize-pot views by writing tiles and passing results
 * straight to MiniGameScene.Play. xUnit creates one PirateScene for the class even though no test
 * reads it, so every test starts inside machine s3 and shares its reels. Each test waits until the
 * view hands back, then checks what the view left showing.
 */
using System;
using DALROVAN.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using S = MiniGameScene;

public class PirateScene : MiniGameScene { public PirateScene() { Enter("s3", "Pirate"); } }

// Pirate's mini-games with the results the server sends: free play, find-me, the prize pot and its bonus prize.
[Collection("lobby")]
public class PirateMiniGameTests : IClassFixture<PirateScene>
{
	const string Mini = "MiniGame/PirateMiniGames/";

	[Fact]
	public void FreePlayParrotsFlyToTheFreeSpinsAndHandBack()
	{
		// Puts three FreePlay_S1 tiles on row 1 of the first three reels, where the view looks for
		// the parrots.
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 1, (int)eSlotTile.FreePlay_S1);
		Func<bool> done = S.Play(301, MiniGameResultType.FREEPLAY, 10);
		ServerFixture.Until(done);
		Assert.True(S.Shown("mainCamera/Bottom/FreeSpin"));
		Assert.True(S.Shown("effectCamera/FxFreeGame"));
		// The free-game effect stays up after the handback. Hiding it keeps it out of the next
		// test.
		S.Find("effectCamera/FxFreeGame").SetActive(false);
	}

	[Fact]
	public void FindMeThreePicksFindTheMermaidShowTheWinAndReturn()
	{
		for (int reel = 0; reel < 3; reel++) S.Tile(reel, 0, (int)eSlotTile.Fish_S2);
		// A total of 80 and a list of five values. Three picks use up the picks, and the counter
		// shows 2 after the first.
		Func<bool> done = S.Play(302, MiniGameResultType.TOKEN, 0, 80, 1, 10, 20, 50, 5, 5);
		EngineHost.RunFor(8);
		S.Click(Mini + "FindMe/entity/Item1");
		Assert.Equal("2", S.Label(Mini + "FindMe/entity/Under/leftNum"));
		S.Click(Mini + "FindMe/entity/Item2");
		S.Click(Mini + "FindMe/entity/Item3");
		ServerFixture.Until(() => S.Shown(Mini + "FindMe/resultDlg"));
		Assert.Equal("$80", S.Label(Mini + "FindMe/resultDlg/winMoney"));
		Assert.Equal("CONGRATULATIONS! YOU FOUND THE MERMAID", S.Label(Mini + "FindMe/resultDlg/resultDescribe"));
		S.Click(Mini + "FindMe/resultDlg/returnGameBtn");
		ServerFixture.Until(done);
		EngineHost.RunFor(1.5f);
		Assert.True(S.Shown("mainCamera/Bottom/Lines"));
	}

	[Fact]
	public void PrizePotFillsThenTheBonusPrizePaysThePot()
	{
		// A bonus of 50 fills the pot's energy to 50%, and the total of 300 shows as the pot.
		ServerFixture.Until(S.Play(303, MiniGameResultType.PRIZEPOT, 50, 300, 1));
		EngineHost.RunFor(1.5f);
		Assert.Equal("300", S.Label(Mini + "Pot/pot"));
		Assert.Equal("50%", S.Label(Mini + "Pot/energy"));
		// The bonus prize pays the pot and clears the energy label.
		ServerFixture.Until(S.Play(304, MiniGameResultType.TOKEN, 0, 300));
		Assert.Equal("", S.Label(Mini + "Pot/energy"));
	}
}
