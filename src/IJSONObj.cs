/*
 * Converts an object to a string-keyed dictionary and loads it back, reporting success.
 */
using System.Collections.Generic;

public interface IJSONObj
{
    Dictionary<string, object> ToJSONObj();
    bool LoadFromJSONObj(Dictionary<string, object> objDict);
}
