/*
 * Acts as a lazily created singleton that plugs its handlers into DataManager's callbacks and
 * answers them from DataStoreAgent, and it builds and caches one slot engine per game name. The
 * first read of Instance creates the object and wires every delegate, so DataManager callbacks and
 * GetSlotEngine only work after something has touched Instance. Most handlers forward to
 * DataStoreAgent and add defaults for missing values. The shield handlers combine lobby shield
 * settings, the user's last shield time and per-threshold flags kept in the user's extra config.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DALROVAN.Data;

namespace DALROVAN.Data
{
public class GameManager {
	/// <summary>
	/// Base of the extra-config keys that mark shield thresholds as used; IsShieldSpin appends the
	/// threshold, and the customer branch turns it into customer_shieldKey_NN.
	/// </summary>
	public const string SHIELD_KEY_PREFIX = "shieldKey";
	static GameManager _instance;
	/// <summary>
	/// Cache of built engines, created in Initialize, so it exists only after Instance has been
	/// read once.
	/// </summary>
	static Dictionary<SlotGameName,SlotEngine> _slotEngineDic;
	// Game Manager의 초기값들을 넣어준다.
	public static GameManager Instance 
	{
		get
		{
			if(_instance == null)
			{
				// _instance is assigned before Initialize runs because Initialize subscribes
				// methods through _instance.
				_instance = new GameManager();
				if(_instance != null)
					_instance.Initialize();
			}
			return _instance;
		}
	}
	void Initialize()
	{
		// Initialize runs only when the getter creates the instance, so each handler is added
		// once.
		DataManager.Instance.readDataFile += _instance.ReadDataFile;
		DataManager.Instance.isInShield += _instance.IsInShield;
		DataManager.Instance.isShieldSpin += _instance.IsShieldSpin;
		DataManager.Instance.getUserChip += _instance.GetUserChip;
		DataManager.Instance.modifyUserChip += _instance.ModifyUserChip;
		DataManager.Instance.getUserExp += _instance.GetUserExp;
		DataManager.Instance.setUserExp += _instance.SetUserExp;
		DataManager.Instance.incUserExp += _instance.IncUserExp;
		DataManager.Instance.getGameDataLong += _instance.GetLGameData;
		DataManager.Instance.setGameDataLong += _instance.SetLGameData;
		DataManager.Instance.getUserConfigInt += _instance.GetUserConfigInt;
		DataManager.Instance.setUserConfigInt += _instance.SetUserConfigInt;

		DataManager.Instance.initLevelConfig += _instance.InitLevelConfig;
       DataManager.Instance.outputLog += _instance.OutputLog;

       DataManager.Instance.getInterSceneParamInt += _instance.GetInterSceneParamInt;
       DataManager.Instance.clearInterSceneParamInt += _instance.ClearInterSceneParamInt;
       DataManager.Instance.getAsyncParamIntData += _instance.GetAsyncParamIntData;

		_slotEngineDic = new Dictionary<SlotGameName,SlotEngine>();		
	}

	/// <summary>
	/// Returns the cached engine for the game, or creates, initializes and caches a new one. s10
	/// and ICEFIRE both build an IceFireSlotEngine but are cached under separate keys. An engine
	/// whose Initialize returns false is logged and not cached, so a later call tries again; a name
	/// with no case gives null.
	/// </summary>
	public SlotEngine GetSlotEngine( SlotGameName slotGameType )
	{
		if( _slotEngineDic.ContainsKey(slotGameType) )
			return _slotEngineDic[slotGameType];
		SlotEngine slotGameEngine = null;
		switch(slotGameType)
		{
		case SlotGameName.FRUITFIESTA:
			slotGameEngine = new FruitFiestaSlotEngine();
			break;
		case SlotGameName.CANDYMAGIC:
			slotGameEngine = new CandyMagicSlotEngine();
			break;
		case SlotGameName.LUCKYVEGAS:
			slotGameEngine = new LuckyVegasSlotEngine();
			break;
		case SlotGameName.PIRATE:
			slotGameEngine = new PirateSlotEngine();
			break;
		case SlotGameName.FORESTADVENTURE:
			slotGameEngine = new ForestAdventureSlotEngine();
			break;
		case SlotGameName.CLASSIC7:
			slotGameEngine = new Classic7SlotEngine();
			break;
		case SlotGameName.DIAMOND:
			slotGameEngine = new DiamondSlotEngine();
			break;
		case SlotGameName.MYTHSOFGREECE:
			slotGameEngine = new MythsOfGreeceSlotEngine();
			break;
		case SlotGameName.s10:
		case SlotGameName.ICEFIRE:
			slotGameEngine = new IceFireSlotEngine();
			break;
		case SlotGameName.WITCH:
			slotGameEngine = new WitchSlotEngine();
			break;
		}
		if(slotGameEngine != null)
		{
			if( slotGameEngine.Initialize())
			{
				_slotEngineDic[slotGameType] = slotGameEngine;
				return slotGameEngine;
			}
			Debug.Log("Error : slotGameEngine initialize failed : " + slotGameType );
		}else
			Debug.Log("Error : slotGameEngine is null : " + slotGameType );
		return null;
	}

	bool ReadDataFile( string file, out byte[] data)
	{
		data = null;
      // Every file read switches DataManager out of web config mode before loading from
      // DataStoreAgent.
      DataManager.Instance.WebConfigMode = false;
      Debug.Log( "data file : " + file);
      data = DataStoreAgent.Instance().GetGameData(file);
      if (data == null)
      {
         Debug.LogError( "no game data " + file );
         return false;
      }
      Debug.Log( "got game data len " + data.Length + " , file : " + file);
		return true;
	}

   /// <summary>
   /// XORs every byte in place with a fixed value, so running it twice restores the input; null is
   /// ignored.
   /// </summary>
   public void BytesXor(byte[] buf)
   {
      if (buf == null) return;
      for (int i = 0; i < buf.Length; i++)
         buf[i] = (byte)(buf[i] ^ 124);
   }

    /// <summary>
    /// True only when lobby shield settings exist, the rookie or customer flag is on, _shieldMinute
    /// is positive and the last shield time is at most that many minutes old; with _shieldMinute
    /// 30, a shield recorded 20 minutes ago gives true and one 40 minutes ago gives false.
    /// </summary>
    bool IsInShield()
    {
        bool isInShield = false;
        LobbyData tLobby = DataStoreAgent.Instance().GetLobbyData();

        if (tLobby == null )
            return false;
        ShieldInfoConf shieldConf = tLobby.shieldInfoConf;
        if( shieldConf == null )
                return false;
        if (shieldConf._rookie == false && shieldConf._customer == false)
            return false;
        if (shieldConf._shieldMinute > 0)
        {
            DateTime? lastShieldTime = DataStoreAgent.Instance().GetUserShieldTime();
            if (lastShieldTime != null)
            {
                if ((DateTime.Now - lastShieldTime.Value).TotalMinutes <= shieldConf._shieldMinute)
                    isInShield = true;
            }
        }
        return isInShield;
    }

    /// <summary>
    /// Grants a shielded spin at most once per threshold. Amount must be non-zero because of the
    /// division. A rate above the first list entry ends with false; otherwise the first entry at or
    /// above the rate whose key is unset or 0 gets set to 1 and true is returned, so that threshold
    /// cannot fire again.
    /// </summary>
    bool IsShieldSpin(int Amount)
    {
        if (IsInShield() == false)
            return false;
        LobbyData tLobby = DataStoreAgent.Instance().GetLobbyData();
        ShieldInfoConf shieldConf = tLobby.shieldInfoConf;
        // Integer division: 5000 chips and Amount 100 give rate 50; with a rookie list of 100, 50,
        // 20 the first match is 100, key shieldKey100.
        long rate = DataStoreAgent.Instance().getUserChip() / (long)Amount;
        string KeyPrefix = SHIELD_KEY_PREFIX;
        if (shieldConf._rookie)
        {
            if (shieldConf._rookieDataList == null)
                return false;
            if (shieldConf._rookieDataList.Count <= 0)
                return false;
            if (rate > shieldConf._rookieDataList[0])
                return false;
            for (int i = 0; i < shieldConf._rookieDataList.Count; i++)
            {
               // The #00 format pads to at least two digits, so a threshold of 5 gives
               // shieldKey05.
               string Key = KeyPrefix + shieldConf._rookieDataList[i].ToString("#00");
                if (shieldConf._rookieDataList[i] >= rate)
                {
                    int? signValue = DataStoreAgent.Instance().GetUserExtraConf(Key);
                    if (signValue != null)
                    {
                        if (signValue.Value == 0 && signValue != null)
                        {
                            DataStoreAgent.Instance().SetUserExtraConf(Key, 1);
                            return true;
                        }
                    }
                    else
                    {
                        DataStoreAgent.Instance().SetUserExtraConf(Key, 1);
                        return true;
                    }
                }
            }
        }
        // Reached when the rookie flag is off or every matching rookie key is already 1; a rookie
        // list that is null, empty or below the rate has returned false before this point.
        if (shieldConf._customer)
        {
            KeyPrefix = "customer_" + KeyPrefix + "_";
            if (shieldConf._customerDataList == null)
                return false;
            if (shieldConf._customerDataList.Count <= 0)
                return false;
            if (rate > shieldConf._customerDataList[0])
                return false;

            for (int i = 0; i < shieldConf._customerDataList.Count; i++)
                if (shieldConf._customerDataList[i] >= rate)
                {
               string Key = KeyPrefix + shieldConf._customerDataList[i].ToString("#00");
                    int? signValue = DataStoreAgent.Instance().GetUserExtraConf(Key);
                    if (signValue != null)
                    {
                        if (signValue.Value == 0 && signValue != null)
                        {
                            DataStoreAgent.Instance().SetUserExtraConf(Key, 1);
                            return true;
                        }
                    }
                    else
                    {
                        DataStoreAgent.Instance().SetUserExtraConf(Key, 1);
                        return true;
                    }
                }
        }
        return false;
    }

    /// <summary>
    /// A missing key reads as 0.
    /// </summary>
    int GetUserConfigInt(string key)
    {
        return DataStoreAgent.Instance().GetUserExtraConf(key).GetValueOrDefault();
    }

    void SetUserConfigInt(string Key, int value)
    {
        DataStoreAgent.Instance().SetUserExtraConf(Key, value);
    }

    /// <summary>
    /// Copies each lobby level row into listListData and appends three values: the row's level,
    /// then the ratio min and max carried forward, where a zero ratio takes the last non-zero one
    /// seen. Ratio mins 5, 0, 8 across three rows append 5, 5, 8. Each row is read with row 0's
    /// column count, and lobby data with at least one row is required.
    /// </summary>
    bool InitLevelConfig(List<List<long>> listListData)
    {
        LobbyData tLobby = DataStoreAgent.Instance().GetLobbyData();
        List<List<long>> listLevelConfig = tLobby.levelConfig;
        long lRatioMin = listLevelConfig[0][3], lRatioMax = listLevelConfig[0][4];
        for (int i = 0; i < listLevelConfig.Count; i++)
        {
            List<long> lNextLevelConf = new List<long>();
            long lLevel = 0;
            for (int j = 0; j < listLevelConfig[0].Count; j++)
            {
                if (j == (int)PandoraLevelConfig.LEVEL)
                {
                    lLevel = listLevelConfig[i][j];
                    lNextLevelConf.Add(lLevel);
                }
                else if (j == (int)PandoraLevelConfig.RATIO_MIN)
                {
                    if (listLevelConfig[i][j] != 0)
                        lRatioMin = listLevelConfig[i][j];
                    lNextLevelConf.Add(listLevelConfig[i][j]);
                }
                else if (j == (int)PandoraLevelConfig.RATIO_MAX)
                {
                    if (listLevelConfig[i][j] != 0)
                        lRatioMax = listLevelConfig[i][j];
                    lNextLevelConf.Add(listLevelConfig[i][j]);
                }
                else
                    lNextLevelConf.Add(listLevelConfig[i][j]);
            }
            lNextLevelConf.Add((long)lLevel);
            lNextLevelConf.Add((long)lRatioMin);
            lNextLevelConf.Add((long)lRatioMax);
            listListData.Add(lNextLevelConf);
        }

        return true;
    }
    long GetUserChip()
    {
        return DataStoreAgent.Instance().getUserChip();
    }

    void ModifyUserChip(long delta,string comment=null)
    {
        DataStoreAgent.Instance().modifyUserChip(delta, true);
    }

    /// <summary>
    /// Any exception from the store is logged and reported as 0 experience.
    /// </summary>
    long GetUserExp()
    {
        try
        {
            return DataStoreAgent.Instance().getUserExp();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return 0;
    }

    void SetUserExp(long exp)
    {
        DataStoreAgent.Instance().setUserExp(exp);
    }

    void IncUserExp(long delta)
    {
        DataStoreAgent.Instance().incUserExp(delta);
    }

    /// <summary>
    /// Returns -1 when the key has no stored value, so a stored -1 looks the same as a missing key.
    /// </summary>
    long GetLGameData(string key)
    {
        long? data = DataStoreAgent.Instance().GetUserExtraConfLong(key);
        if(data != null)
            return data.Value;
        return -1;
    }

    /// <summary>
    /// Two keys come from lobby settings instead of the store. L_max_Multiple gives maxMultiple
    /// when positive, else 100. L_free_spins gives 0 without lobby settings; otherwise a VIP level
    /// above 0 uses vipFreeSpins when non-negative, else 10, and other users get freeSpins when
    /// non-negative, else 0. Other keys go to DataStoreAgent.
    /// </summary>
    int? GetInterSceneParamInt(string key)
    {
        int maxMultiple = 0;
        int freeSpins = 0;
        if (key == "L_max_Multiple")
        {
            maxMultiple = 100;
            LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
            if (lobbyData != null && lobbyData.lobbyGameConf != null && lobbyData.lobbyGameConf.maxMultiple > 0)
                maxMultiple = lobbyData.lobbyGameConf.maxMultiple;
            return new int?(maxMultiple);
        }
        if (key == "L_free_spins")
        {
            freeSpins = 0;
            LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
            if (lobbyData != null && lobbyData.lobbyGameConf != null)
            {
                if (VipLogic.Instance.VipLevel > 0)
                {
                    freeSpins = 10;//Vip Use 10
                    if (lobbyData.lobbyGameConf.vipFreeSpins >= 0)
                        freeSpins = lobbyData.lobbyGameConf.vipFreeSpins;
                }
                else
                {
                    if (lobbyData.lobbyGameConf.freeSpins >= 0)
                        freeSpins = lobbyData.lobbyGameConf.freeSpins;
                }
            }
            return new int?(freeSpins);
        }
        return DataStoreAgent.Instance().GetInterSceneParamInt(key);
    }

    void ClearInterSceneParamInt(string key)
    {
        DataStoreAgent.Instance().ClearInterSceneParamInt(key);
    }

    /// <summary>
    /// Invokes the callback at once with null for every key.
    /// </summary>
    void GetAsyncParamIntData(string key, Action<int?> action)
    {
        action(null);
    }

    void SetLGameData(string key,long lData)
    {
        DataStoreAgent.Instance().SetUserExtraConfLong(key, lData);
    }

    /// <summary>
    /// Every log line goes out at error level.
    /// </summary>
    void OutputLog(string strLog)
    {
        Debug.LogError(strLog);
    }
}
}
