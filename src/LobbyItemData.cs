//
// 这里描述客户端启动时请求的游戏数据层结构
//
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Describes one lobby entry parsed from the JSON game data. LoadFromJSONObj requires type, gameId,
/// unlockLevel, sceneVersion, dataVersion and minBet, and fills the remaining fields with defaults.
/// </summary>
public class LobbyItemData : IJSONObj
{
	public int type;      // LobbyItemType
	public string gameId;
	public int unlockLevel;
	public int sceneVersion;
	public int dataVersion;
	public int minBet;
	public string panelURL;
	public string downloadURL;
	public int position;
	public int size;
	public int flag;
	public int jackpotPool;

	/// <summary>
	/// Writes every field, including the optional ones, so a round trip through LoadFromJSONObj
	/// keeps all values.
	/// </summary>
	public Dictionary<string, object> ToJSONObj()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data["type"] = type;
		data["gameId"] = gameId;
		data["unlockLevel"] = unlockLevel;
		data["sceneVersion"] = sceneVersion;
		data["dataVersion"] = dataVersion;
		data["minBet"] = minBet;
		data["panelURL"] = panelURL;
		data["downloadURL"] = downloadURL;
		data["position"] = position;
		data["size"] = size;
		data["flag"] = flag;
		data["jackpotPool"] = jackpotPool;
		return data;
	}
	
	/// <summary>
	/// Returns false at the first missing required field, with the fields read before it already
	/// overwritten.
	/// </summary>
	public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{  
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "type");
			if (val == null) return false;
			type = (int)val;
		}
		
		// Only the presence of the key is checked. A non-string value gives a null gameId, and the
		// load still continues.
		if (!objDict.ContainsKey("gameId")) return false;
		gameId = objDict["gameId"] as string;
		
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "unlockLevel");
			if (val == null) return false;
			unlockLevel = (int)val;
		}

		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "sceneVersion");
			if (val == null) return false;
			sceneVersion = (int)val;
		}
		
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "dataVersion");
			if (val == null) return false;
			dataVersion = (int)val;
		}

		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "minBet");
			if (val == null) return false;
			minBet = (int)val;
		}
		
		// The URLs are optional and keep their previous values when absent.
		if (objDict.ContainsKey("panelURL")) panelURL = objDict["panelURL"] as string;
		if (objDict.ContainsKey("downloadURL")) downloadURL = objDict["downloadURL"] as string;
		
		// Optional integers are reset to a default on every load, so a reused object does not keep
		// old values: position, flag and jackpotPool reset to 0, and size to 65538.
		position = 0;
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "position");
			if (val != null) position = (int)val;
		}
		
		size = 65538;
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "size");
			if (val != null) size = (int)val;
		}

		flag = 0;
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "flag");
			if (val != null) flag = (int)val;
		}

		jackpotPool = 0;
		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "jackpotPool");
			if (val != null) jackpotPool = (int)val;
		}
		
		return true;
	}
}
