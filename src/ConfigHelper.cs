/*
 * Loads a Resources asset by path, parses its text as JSON with MiniJSON, and wraps the resulting
 * dictionary in a ConfigDict.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ConfigHelper
{
	public static ConfigDict ParseJsonByResourcePath (string pathInResources)
	{
		Object dispatchObj = Resources.Load (pathInResources);
		Dictionary<string, object> config = Json.Deserialize (dispatchObj.ToString ()) as Dictionary<string, object>;
		return new ConfigDict (config);
	}
}
