using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using DALROVAN.Data;
using UnityEngine;
using Xunit;

[CollectionDefinition("core", DisableParallelization = true)]
public class CoreCollection {}

// The data rules the jobs rest on, through the first-commit callers: GameManager wires DataManager to DataStoreAgent and local storage.
[Collection("core")]
public class CoreDataTests
{
	static string Data(string name, [CallerFilePath] string here = "")
	{
		return File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "data", name));
	}

	static CoreDataTests()
	{
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "core-tests-" + System.Guid.NewGuid().ToString("N"));
		LocalStorageHelper.UpdateConf("lb", Data("lobby.json"));
		LocalStorageHelper.UpdateConf("usr", "{\"id\":\"u1\",\"chips\":1000,\"exp\":0,\"lastClaimFreeTime\":\"2020-01-01T00:00:00Z\"}");
		LocalStorageHelper.UpdateGameData("s3", 1, System.Text.Encoding.UTF8.GetBytes(Data("s3.json")));
		DataStoreAgent.Instance().SetUserChip(1000);
		DataStoreAgent.Instance().setUserExp(0);
	}

	// Made as GameManager.GetSlotEngine makes it, without its cache of engines.
	static SlotEngine Pirate()
	{
		Assert.NotNull(GameManager.Instance);
		SlotEngine engine = new PirateSlotEngine();
		Assert.True(engine.Initialize());
		return engine;
	}

	[Fact]
	public void MachineConfigFromStorageInitialisesItsEngine()
	{
		SlotEngine engine = Pirate();
		Assert.Equal("s3", engine.Id);
		Assert.Equal(3, engine.MaxPayLines);
		Assert.Equal(100, engine.Wins._jackpot);
		Assert.False(new DiamondSlotEngine().Initialize());
	}

	[Fact]
	public void LevelTableGivesLevelsExpAndUnlockedBets()
	{
		SlotEngine engine = Pirate();
		DataManager dm = DataManager.Instance;
		Assert.Equal(1, dm.GetLevelData(0)[0]);
		Assert.Equal(2, dm.GetLevelData(150)[0]);
		Assert.Equal(3, dm.GetLevelData(100000)[0]);
		Assert.Equal(100, dm.GetLevelExp(1));
		Assert.Equal(300, dm.GetLevelExp(2));
		Assert.Equal(new long[] { 2, 300, 1000, 5, 0, 2, 5, 10 }, dm.LevelDataList[1].ToArray());
		Assert.Equal(new[] { 1 }, engine.AllowedBets);
		DataStoreAgent.Instance().setUserExp(150);
		Assert.Equal(new[] { 1, 5 }, engine.AllowedBets);
		DataStoreAgent.Instance().setUserExp(0);
	}

	[Fact]
	public void ChipChangeIsLoggedAndReadBack()
	{
		LocalStorageHelper.purgeLog("chip_exp");
		long before = DataManager.Instance.GetUserChip();
		DataStoreAgent.Instance().modifyUserChip(50);
		Assert.Equal(before + 50, DataManager.Instance.GetUserChip());
		Assert.Contains("\"chips\":" + (before + 50), LocalStorageHelper.GetConf("usr").Replace(" ", ""));
		Assert.Equal(new List<string> { "50;0" }, LocalStorageHelper.readLog("chip_exp"));
		LocalStorageHelper.popLog("chip_exp");
		Assert.Empty(LocalStorageHelper.readLog("chip_exp"));
	}

	[Fact]
	public void MiscConfIsKeptInItsFile()
	{
		LocalStorageHelper.UpdateMiscIntConf("core_test", 7);
		LocalStorageHelper.UpdateMiscStringConf("core_test", "seven");
		Assert.Equal(7, LocalStorageHelper.GetMiscIntConf("core_test"));
		Assert.True(File.Exists(LocalStorageFileNames.getMiscConfIntFullName("core_test")));
		Assert.Equal("seven", LocalStorageHelper.GetMiscStringConf("core_test"));
		LocalStorageHelper.ClearMiscStringConf("core_test");
		Assert.Null(LocalStorageHelper.GetMiscStringConf("core_test"));
		Assert.Null(LocalStorageHelper.GetMiscIntConf("core_unset"));
	}

	[Fact]
	public void GameSingletonGivesOneInstancePerName()
	{
		object a = GameSingleton.GetInstance("DataStoreAgent");
		Assert.IsType<DataStoreAgent>(a);
		Assert.Same(a, GameSingleton.GetInstance("DataStoreAgent"));
		Assert.Same(a, DataStoreAgent.Instance());
		Assert.NotSame(a, GameSingleton.GetInstance("Dispatcher"));
	}
}
