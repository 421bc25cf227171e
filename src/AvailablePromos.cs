/*
 * Wraps a list of promo items for JSON transfer: ToJSONObj writes them under "items" and
 * LoadFromJSONObj reads them back through JsonHelper.
 */
using System.Collections.Generic;
using UnityEngine;


public class AvailablePromos : IJSONObj {

    public List<PromoItemData> items;
	
	
	public Dictionary<string, object> ToJSONObj()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();

		data["items"] = JsonHelper.ToListOfObjs(items);
		
		return data;
	}
	
	public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{  
        {
        // The load returns false, leaving items unchanged, when "items" is absent or is not a
        // list.
        if (!objDict.ContainsKey("items")) return false;
        List<object> jsonObjs = objDict["items"] as List<object>;
        if (jsonObjs == null) return false;
        items = JsonHelper.LoadFromListOfObjs<PromoItemData>(jsonObjs);
        }
        
        return true;
	}
}
