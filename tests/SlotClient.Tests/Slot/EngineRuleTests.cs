/*
 * Tests the slot engines directly by pointing the shared DataManager's delegates at an in-memory
 * store and at the data files under the test stubs. Each engine call goes through With, which
 * swaps the delegates in and then restores the saved set, even when the call throws. Because the
 * hub is a process-wide singleton, the class joins the "lobby" collection, so xUnit runs it in
 * sequence with the other tests that touch it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALROVAN.Data;
using Xunit;

// The engines' rules as the server stand-in runs them: DataManager pointed at a player's store for the length of a test.
[Collection("lobby")]
public class EngineRuleTests
{
	/// <summary>
	/// Backs the engine's game-data reads and writes; a key never set reads back as -1.
	/// </summary>
	readonly Dictionary<string, long> store = new Dictionary<string, long>();
	/// <summary>
	/// Answers every inter-scene parameter with 100 unless a test replaces it before the engine
	/// runs.
	/// </summary>
	Func<string, int?> param = k => 100;

	/// <summary>
	/// Resolves the path from this source file's location, three levels up to the stubs, so "s3"
	/// reads the file "gd/s3_1".
	/// </summary>
	static string Gd(string id, [CallerFilePath] string here = "")
	{
		return Path.Combine(Path.GetDirectoryName(here), "../../../stubs/GameServer/data/static/gd", id + "_1");
	}

	// Runs f with the engines' data hub on this test's store, then puts the host's hub back.
	T With<T>(Func<T> f)
	{
		DataManager d = DataManager.Instance;
		// The ten delegates replaced below, saved as one tuple so that the finally block can put
		// all of them back at once.
		var keep = (d.readDataFile, d.getUserChip, d.modifyUserChip, d.getUserExp, d.getGameDataLong, d.setGameDataLong, d.getInterSceneParamInt, d.clearInterSceneParamInt, d.initLevelConfig, d.getAsyncParamIntData);
		// A fresh balance for each With call, so chips won or lost in one spin do not carry into
		// the next.
		long chips = 100000;
		d.readDataFile = (string id, out byte[] data) => { data = File.ReadAllBytes(Gd(id)); return true; };
		d.getUserChip = () => chips;
		d.modifyUserChip = (delta, c) => chips += delta;
		d.getUserExp = () => 0;
		d.getGameDataLong = k => store.ContainsKey(k) ? store[k] : -1;
		d.setGameDataLong = (k, v) => store[k] = v;
		d.getInterSceneParamInt = k => param(k);
		d.clearInterSceneParamInt = k => store.Remove(k);
		// The callback runs at once with null, as if no async value were stored.
		d.getAsyncParamIntData = (k, cb) => cb(null);
		d.initLevelConfig = rows => { rows.Add(new List<long> { 1, 100000, 500, 5, 25, 1, 10, 100 }); return true; };
		try { return f(); }
		finally { (d.readDataFile, d.getUserChip, d.modifyUserChip, d.getUserExp, d.getGameDataLong, d.setGameDataLong, d.getInterSceneParamInt, d.clearInterSceneParamInt, d.initLevelConfig, d.getAsyncParamIntData) = keep; }
	}

	/// <summary>
	/// Initialize runs inside With, so it loads its reel data through Gd rather than the host's
	/// reader.
	/// </summary>
	SlotEngine Pirate()
	{
		SlotEngine e = new PirateSlotEngine();
		Assert.True(With(e.Initialize));
		return e;
	}

	[Fact]
	public void EachResultKeepsItsOwnReelsAndLinesAfterLaterSpins()
	{
		SlotEngine e = Pirate();
		// The matrix and line wins are cloned as soon as each spin returns; comparing the clones
		// against the live arrays after all six spins fails if a later spin overwrote an earlier
		// result's arrays.
		var results = new List<(ISpinResult r, short[,] m, long[] w)>();
		for (int i = 0; i < 6; i++)
		{
			ISpinResult r = With(() => e.Spin(1, 10, false));
			results.Add((r, (short[,])r.Matrix.Clone(), (long[])r.LineWins.Clone()));
		}
		foreach (var x in results)
		{
			Assert.Equal(x.m, x.r.Matrix);
			Assert.Equal(x.w, x.r.LineWins);
		}
	}

	[Fact]
	public void GiftSpinEndsWhenNoMaximumMultipleIsSet()
	{
		// Only the free-spin parameter is set; every other key, the maximum multiple among them,
		// reads null.
		param = k => k == ConfigDataTag.L_free_spins ? 5 : (int?)null;
		store[ConfigDataTag.PRESENTUSERFREECOUNT] = 3;
		store[ConfigDataTag.FREESPININFODATA] = 0;
		SlotEngine e = Pirate();
		// Runs on a worker with a five-second limit, so a spin that never ends fails the test
		// instead of hanging it.
		Task<ISpinResult> spin = Task.Run(() => With(() => e.Spin(1, 10, false)));
		Assert.True(spin.Wait(5000));
		Assert.Equal(0, spin.Result.PayToken);
		// The gift spin costs no tokens and takes one present spin from the count of 3.
		Assert.Equal(2, store[ConfigDataTag.PRESENTUSERFREECOUNT]);
	}
}
