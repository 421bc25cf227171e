/*
 * Holds the player's account state as loaded from and saved to a JSON dictionary. id, chips, exp
 * and lastClaimFreeTime are required for LoadFromJSONObj to succeed, while shortId, nick,
 * shieldTime and extraConf are optional. Times are written in the "o" round-trip format, which
 * DateTime.Parse reads back.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using System;

public class UserData : IJSONObj
{
	public string shortId;
	public string id;
	public long chips;
	public long exp;
	public string nick;
	public DateTime lastClaimFreeTime;
    public DateTime? shieldTime;
    public Dictionary<string, object> extraConf;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["id"] = id;
        data["shortId"] = shortId;
        data["chips"] = chips;
        data["exp"] = exp;
        data["nick"] = nick;
        data["lastClaimFreeTime"] = lastClaimFreeTime.ToString("o");
        if (shieldTime != null) data["shieldTime"] = ((DateTime)shieldTime).ToString("o");
        data["extraConf"] = extraConf;
        return data;
    }

    public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{
		if (!objDict.ContainsKey("id")) return false;
		id = objDict["id"] as string;
		// An absent shortId becomes an empty string instead of keeping a previous value.
		if(objDict.ContainsKey ("shortId")) shortId = objDict["shortId"] as string; else shortId = string.Empty;

		{
			long? val = Utilities.parseInt64FromJsonDict(objDict, "chips");
			if (val == null) return false;
			chips = (long)val;
		}
		
		{
			long? val = Utilities.parseInt64FromJsonDict(objDict, "exp");
			if (val == null) return false;
			exp = (long)val;
		}
		
		if (objDict.ContainsKey("nick")) nick = objDict["nick"] as string;

		try{
			// A missing key, a non-string value or a malformed time is logged and fails the load.
			lastClaimFreeTime = DateTime.Parse(objDict["lastClaimFreeTime"] as string);
		}
		catch(Exception e){
			Debug.LogError("parse lastClaimFreeTime time failed " + e.Message);
			return false;
		}

        if (objDict.ContainsKey("shieldTime") && objDict["shieldTime"] != null)
        {
            // A bad shieldTime is only logged. The load continues, and shieldTime keeps its
            // previous value.
            try
            {
                shieldTime = DateTime.Parse(objDict["shieldTime"] as string);
            }
            catch (Exception e)
            {
                Debug.LogError("parse shieldTime time failed " + e.Message);
            }
        }

        if (objDict.ContainsKey("extraConf") && objDict["extraConf"] != null)
        {
            Dictionary<string, object> extraConfObjs = objDict["extraConf"] as Dictionary<string, object>;
            if (extraConfObjs != null)
                extraConf = extraConfObjs;
        }

        return true;
	}
		
}
