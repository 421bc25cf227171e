/*
 * Carries a list of message entries plus an unread count, converted to and from JSON dictionaries.
 * MessageData hands its list to JsonHelper, which runs MessageDataItem.LoadFromJSONObj on each
 * entry. Both loads treat every key as optional and always return true.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageData : IJSONObj
{
    public List<MessageDataItem> _mdis;
    public int _unReadCount;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["_mdis"] = JsonHelper.ToListOfObjs<MessageDataItem>(_mdis);
        data["_unReadCount"] = _unReadCount;
        return data;
    }

    public bool LoadFromJSONObj(Dictionary<string, object> objDict)
    {
        // When "_mdis" is absent or is not a list, _mdis keeps whatever it held before rather than
        // being cleared.
        if (objDict.ContainsKey("_mdis"))
        {
            List<object> mdiObjs = objDict["_mdis"] as List<object>;
            if (mdiObjs != null) _mdis = JsonHelper.LoadFromListOfObjs<MessageDataItem>(mdiObjs);
        }

        // The unread count is reset to 0 so that a missing key cannot leave a stale value.
        _unReadCount = 0;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "_unReadCount");
            if (val != null) _unReadCount = (int)val;
        }

        return true;
    }
}

public class MessageDataItem : IJSONObj
{
    public int _id;
    public string _icon;
    public string _body;
    public int _type;
    public int _number;
    public int _readFlag;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["_id"] = _id;
        data["_icon"] = _icon;
        data["_body"] = _body;
        data["_type"] = _type;
        data["_number"] = _number;
        data["_readFlag"] = _readFlag;
        return data;
    }
    
    public bool LoadFromJSONObj(Dictionary<string, object> objDict) 
    {
        // The strings keep their previous values when their keys are missing, while the integer
        // fields below are reset to 0 first. A non-string value sets a string to null.
        if (objDict.ContainsKey("_icon")) _icon = objDict["_icon"] as string;
        if (objDict.ContainsKey("_body")) _body = objDict["_body"] as string;

        _id = 0;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "_id");
            if (val != null) _id = (int)val;
        }

        _type = 0;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "_type");
            if (val != null) _type = (int)val;
        }

        _number = 0;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "_number");
            if (val != null) _number = (int)val;
        }

        _readFlag = 0;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "_readFlag");
            if (val != null) _readFlag = (int)val;
        }

        return true;
    }
}
