/*
 * Holds one purchasable chip package, parsed from and written to a JSON dictionary. id, baseChip,
 * addChip, status and the freePercent key are required. price and fbObjId are optional strings,
 * and cost and point default to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkuItemData : IJSONObj
{
	public string id;
	public int baseChip;
	public int addChip;
	public int status;
	public string freePercent;
	public string price;
	public string fbObjId; // Buy via UnityFacebookSDKPlugin.Payment.PayDialog object
	public float cost;
	public int point;
	
	public Dictionary<string, object> ToJSONObj()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data["id"] = id;
		data["baseChip"] = baseChip;
		data["addChip"] = addChip;
		data["status"] = status;
		data["freePercent"] = freePercent;
		data["price"] = price;
		data["fbObjId"] = fbObjId;
		data ["cost"] = cost;
		data ["point"] = point;
		
		return data;
	}
	
	/// <summary>
	/// Returns false at the first missing required value, with the fields read before it already
	/// overwritten.
	/// </summary>
	public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{ 
		if (!objDict.ContainsKey("id")) return false;
		id = objDict["id"] as string;

		{
			long? val = Utilities.parseIntFromJsonDict(objDict, "baseChip");
			if (val == null) return false;
			baseChip = (int)val;
		}

		{
			long? val = Utilities.parseIntFromJsonDict(objDict, "addChip");
			if (val == null) return false;
			addChip = (int)val;
		}
		
		{
			long? val = Utilities.parseIntFromJsonDict(objDict, "status");
			if (val == null) return false;
			status = (int)val;
		}

		if (!objDict.ContainsKey ("freePercent")) return false;
		freePercent = objDict["freePercent"] as string;
		
		if (objDict.ContainsKey("price")) price = objDict["price"] as string;
		if (objDict.ContainsKey("fbObjId")) fbObjId = objDict["fbObjId"] as string;

		// cost is read with the float parser. Like point, it resets to 0 when absent, so a reused
		// object keeps no old value.
		cost = 0;
		{
			float? val = Utilities.parseFloatFromJsonDict(objDict, "cost");
			if (val != null) cost = (float)val;
		}

		point = 0;
		{
			long? val = Utilities.parseIntFromJsonDict(objDict, "point");
			if (val != null) point = (int)val;
		}
		
		return true;
	}
}
