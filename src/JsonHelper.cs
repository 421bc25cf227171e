/*
 * Converts between IJSONObj objects and lists of JSON dictionaries, and parses typed values out of
 * deserialized JSON. The scalar parsers turn the stored value into text and parse it. They return
 * null when the key is missing or the text does not parse, but the list parsers have no such
 * guard.
 */
using System.Collections.Generic;
using UnityEngine;
using H_System_Collections_Generic_List_TYPE = global::System.Collections.Generic.List<object>;
using H_System_UInt32 = global::System.UInt32;

public static class JsonHelper
{
    public static List<object> ToListOfObjs<T>(List<T> list) where T : IJSONObj
    {
        if (null == list)
            return null;
        List<object> objList = new List<object>();
        foreach (T obj in list)
            objList.Add(obj.ToJSONObj());

        return objList;
    }

    /// <summary>
    /// Each element must be a dictionary, or the cast throws. One element that fails to load
    /// discards the whole list and returns null.
    /// </summary>
    public static List<T> LoadFromListOfObjs<T>(List<object> listObj) where T:IJSONObj, new()
    {
        if (null == listObj)
            return null;

        List<T> l = new List<T>();
        foreach (var obj in listObj)
        {
            Dictionary<string, object> objDict = (Dictionary<string, object>)obj;
            T t = new T();
            if(!t.LoadFromJSONObj(objDict))
                return null;
            l.Add(t);
        }
        return l;
    }

    public static System.Nullable<bool> parseBoolFromJsonDict(Dictionary<string, object> dict, string key) {
        if(!dict.ContainsKey(key))
            return null;

        bool v = false;
        try {
            // bool.Parse accepts "true" or "false" in any letter case, which covers the "True"
            // text of a boxed bool.
            v = bool.Parse(dict[key].ToString());
        } catch (System.Exception) {
            return null;
        }

        return v;
    }

	public static System.Nullable<long> parseInt64FromJsonDict(Dictionary<string, object> dict, string key) {
        if(!dict.ContainsKey(key))
            return null;

        long v = 0;
        try {
            v = long.Parse(dict[key].ToString());
        } catch (System.Exception) {
            return null;
        }

        return v;
    }
	
	public static System.Nullable<int> parseIntFromJsonDict(Dictionary<string, object> dict, string key) {
        if(!dict.ContainsKey(key))
            return null;

        int v = 0;
        try {
            // A value with a fraction, such as 3.5, or one beyond the int range fails here and
            // returns null.
            v = int.Parse(dict[key].ToString());
        } catch (System.Exception) {
            return null;
        }

        return v;
    }

	public static System.Nullable<float> parseFloatFromJsonDict(Dictionary<string, object> dict, string key) {
        if(!dict.ContainsKey(key))
            return null;

        float v = 0;
        try {
            v = float.Parse(dict[key].ToString());
        } catch (System.Exception) {
            return null;
        }

        return v;
    }

    public static List<int> parseIntList(H_System_Collections_Generic_List_TYPE objectList) {
        List<int> intList = new List<int>();
        // An element that does not parse throws out of this method.
        for(int i = 0; i < objectList.Count; ++i)
            intList.Add(int.Parse(objectList[i].ToString()));

        return intList;
    }


    public static List<long> parseInt64List(H_System_Collections_Generic_List_TYPE objectList) {
        List<long> intList = new List<long>();
        for(int i = 0; i < objectList.Count; ++i)
            intList.Add(long.Parse(objectList[i].ToString()));

        return intList;
    }

    /// <summary>
    /// A missing or unparseable key yields 0, so a stored 0 cannot be told apart from absence.
    /// </summary>
    public static int ParseIntFromStringData(string data, string key) {
        Dictionary<string, object> objList = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
        if (null == objList)
            return 0;
        System.Nullable<int> ValueList = parseIntFromJsonDict(objList, key);
        return ValueList.GetValueOrDefault();
    }
}
