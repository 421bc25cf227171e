/*
 * Holds one gift offer's settings and the list of all offers, converting each to and from a
 * string-keyed dictionary of parsed JSON. GiftsConf reads the "gifts_config" list and builds one
 * GiftItemData per entry through the JSON helper. Each entry needs a name, a numeric id and a SKU,
 * and the other fields fall back to defaults.
 */
using System.Collections.Generic;
using H_System_UInt32 = global::System.UInt32;

public class GiftItemData : IJSONObj
{
    public string name;
    public int id;
    public string sku;
    public List<long> bonusList;
    public string tip;
    public string image;
    public string startTime;
    public string endTime;
    public int	countDown;
    public int	maxBuy;
    public long	color;
    public int  debug;
    public int  icon;

    public bool downLoadOK;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> objDict = new Dictionary<string, object>();
        objDict["name"] = name;
        objDict["id"] = id;
        objDict["sku"] = sku;
        objDict["tip"] = tip;
        objDict["image"] = image;
        objDict["startTime"] = startTime;
        objDict["endTime"] = endTime;
        objDict["countDown"] = countDown;
        // Written under "bonus", the same key the loader reads, so the list round-trips.
        objDict["bonus"] = bonusList;
        objDict["color"] = color;
        objDict["maxBuy"] = maxBuy;
        objDict["debug"] = debug;
        objDict["icon"] = icon;
        
        return objDict;
    }

    public bool LoadFromJSONObj(Dictionary<string, object> objDict)
    {
        downLoadOK = false;

        // Name, id and SKU are required. A missing key, or an id that does not parse as an int,
        // fails the load, and a non-string name or SKU becomes null.
        if(!objDict.ContainsKey("name"))
            return false;
        name = objDict["name"] as string;

		System.Nullable<int> oi;

        oi = Utilities.parseIntFromJsonDict(objDict, "id");
        if (!oi.HasValue)
            return false;
        id = oi.Value;

        if (!objDict.ContainsKey("sku"))
            return false;
        sku = objDict["sku"] as string;

        // Tip, image and bonus are not reset when absent, so a reused object keeps its earlier
        // values.
        if (objDict.ContainsKey("tip"))
            tip = objDict["tip"] as string;
        if (objDict.ContainsKey("image"))
            image = objDict["image"] as string;

        // Start and end times default to empty. A non-string value becomes null, which the
        // countdown also treats as having no end time.
        startTime = string.Empty;
        if (objDict.ContainsKey("startTime"))
            startTime = objDict["startTime"] as string;
        endTime = string.Empty;
        if (objDict.ContainsKey("endTime"))
            endTime = objDict["endTime"] as string;

        if (objDict.ContainsKey("bonus"))
        {
            List<object> l = objDict["bonus"] as List<object>;
            if(null != l)
                bonusList = Utilities.parseInt64List(l);
        }

		System.Nullable<long> ol;
        color = 4294902015;     // some special color
        ol = Utilities.parseInt64FromJsonDict(objDict, "color");
        if (ol.HasValue)
            color = ol.Value;

        // Missing or unparseable optional numbers fall back to defaults: one purchase for maxBuy,
        // and zero for debug, icon and countDown.
        maxBuy = 1;
        oi = Utilities.parseIntFromJsonDict(objDict, "maxBuy");
        if (oi.HasValue)
            maxBuy = oi.Value;

        debug = 0;
        oi = Utilities.parseIntFromJsonDict(objDict, "debug");
        if (oi.HasValue)
            debug = oi.Value;

        icon = 0;
        oi = Utilities.parseIntFromJsonDict(objDict, "icon");
        if (oi.HasValue)
            icon = oi.Value;

        countDown = 0;
        oi = Utilities.parseIntFromJsonDict(objDict, "countDown");
        if (oi.HasValue)
            countDown = oi.Value;

        return true;
    }
}


public class GiftsConf : IJSONObj
{
    public List<GiftItemData> items;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> objDict = new Dictionary<string, object>();
        objDict["gifts_config"] = JsonHelper.ToListOfObjs(items);
        return objDict;
    }
    public bool LoadFromJSONObj(Dictionary<string, object> objDict)
    {
        // The "gifts_config" key must be present, because the dictionary indexer throws when it is
        // missing. A value that is not a list fails the load.
        List<object> l = objDict["gifts_config"] as List<object>;
        if (null == l)
            return false;
        items = JsonHelper.LoadFromListOfObjs<GiftItemData>(l);

        return true;
    }
}
