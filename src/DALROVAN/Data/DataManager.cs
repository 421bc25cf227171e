using System;
using System.Collections.Generic;

namespace DALROVAN.Data
{
	// The hub between the engines and the client: GameManager.Initialize fills the delegates; a host without scenes may set them itself.
	public class DataManager
	{
		public delegate bool ReadDataFileHandler(string file, out byte[] data);

		static DataManager _instance;
		public static DataManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new DataManager();
				return _instance;
			}
		}

		public ReadDataFileHandler readDataFile;
		public Func<bool> isInShield;
		public Func<int, bool> isShieldSpin;
		public Func<long> getUserChip;
		public Action<long, string> modifyUserChip;
		public Func<long> getUserExp;
		public Action<long> setUserExp;
		public Action<long> incUserExp;
		public Func<string, long> getGameDataLong;
		public Action<string, long> setGameDataLong;
		public Func<string, int> getUserConfigInt;
		public Action<string, int> setUserConfigInt;
		public Func<List<List<long>>, bool> initLevelConfig;
		public Action<string> outputLog;
		public Func<string, int?> getInterSceneParamInt;
		public Action<string> clearInterSceneParamInt;
		public Action<string, Action<int?>> getAsyncParamIntData;

		public bool DebugMode { get; set; }
		public bool WebConfigMode { get; set; }

		// The client has no math-check mode: chips always move.
		public bool GetCheckDataLogic()
		{
			return false;
		}

		// Read afresh on each call: the engines that ask keep their config.
		public ConfigData getSlotData(string id)
		{
			byte[] bytes;
			if (readDataFile == null || !readDataFile(id, out bytes) || bytes == null)
				return null;
			SLotDataFile file = new SLotDataFile();
			if (!file.processData(bytes))
			{
				if (outputLog != null) outputLog("bad slot data " + id);
				return null;
			}
			return file._configData;
		}

		public long GetUserChip() { return getUserChip(); }
		public void ModifyUserChip(long delta, string comment) { modifyUserChip(delta, comment); }
		public long GetUserExp() { return getUserExp(); }
		public void IncUserExp(long delta) { incUserExp(delta); }
		public long GetGameDataLong(string key) { return getGameDataLong(key); }
		public void SetGameDataLong(string key, long value) { setGameDataLong(key, value); }
		public void ClearInterSceneParamInt(string key) { clearInterSceneParamInt(key); }
		public void GetAsyncParamIntData(string key, Action<int?> action) { getAsyncParamIntData(key, action); }
		public bool IsShieldSpin(int amount) { return isShieldSpin(amount); }

		// Rows as InitLevelConfig builds them from the current lobby data: [level, exp that ends it, reward, new bet, new auto, level, max bet, max auto].
		public List<List<long>> LevelDataList
		{
			get
			{
				List<List<long>> rows = new List<List<long>>();
				if (initLevelConfig != null && !initLevelConfig(rows))
					rows.Clear();
				return rows;
			}
		}

		public List<long> GetLevelData(long exp)
		{
			List<List<long>> rows = LevelDataList;
			foreach (List<long> row in rows)
				if (exp < row[(int)PandoraLevelConfig.EXP])
					return row;
			return rows.Count > 0 ? rows[rows.Count - 1] : null;
		}

		public int GetLevelExp(int level)
		{
			int exp = 0;
			List<List<long>> rows = LevelDataList;
			// The last level has no end: a player past its exp stays at it and levels up no more.
			if (rows.Count > 0 && level >= rows[rows.Count - 1][(int)PandoraLevelConfig.LEVEL])
				return int.MaxValue;
			foreach (List<long> row in rows)
				if (row[(int)PandoraLevelConfig.LEVEL] <= level)
					exp = (int)row[(int)PandoraLevelConfig.EXP];
			return exp;
		}
	}
}
