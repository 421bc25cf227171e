//------------------------------
// 包括首充代金券和折扣代金券
//------------------------------
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Holds one promo voucher. LoadFromJSONObj requires every field except lifeTimeLimit and returns
/// false at the first one missing.
/// </summary>
public class PromoItemData : IJSONObj
{
	public string id;
	public string skuId;
	public int addChip;
	public string freePercent;
	public DateTime expireTime;
	public int lifeTimeLimit;

	public Dictionary<string, object> ToJSONObj()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		
		data["id"] = id;
		data["skuId"] = skuId;
		data["addChip"] = addChip;
		data["freePercent"] = freePercent;
		// The "o" round-trip format writes an ISO 8601 timestamp that DateTime.Parse reads back in
		// LoadFromJSONObj.
		data["expireTime"] = expireTime.ToString("o");

		return data;
	}
	
	public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{ 
		if (!objDict.ContainsKey("id")) return false;
		id = objDict["id"] as string;

		if (!objDict.ContainsKey("skuId")) return false;
		skuId = objDict["skuId"] as string;

		{
			int? val = Utilities.parseIntFromJsonDict(objDict, "addChip");
			if (val == null) return false;
			addChip = (int)val;
		}

		if (!objDict.ContainsKey ("freePercent")) return false;
		freePercent = objDict["freePercent"] as string;

		// A missing key throws KeyNotFoundException, and a non-string value gives null, which
		// DateTime.Parse rejects. These cases, like a malformed string, are logged and fail the
		// load.
		try {
			expireTime = DateTime.Parse (objDict ["expireTime"] as string);
		} catch (Exception e) {
			Debug.LogError("parse expireTime time failed " + e.Message);
			return false;
		}

		return true;
	}
}
