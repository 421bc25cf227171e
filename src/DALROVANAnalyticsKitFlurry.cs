using System.Collections.Generic;
using UnityEngine;

// The Flurry back end of the analytics kit: with no analytics service here it records each event in the log.
public class DALROVANAnalyticsKitFlurry : DALROVANAnalyticsKitBase
{
	public override void LogEvent(string eventName)
	{
		Debug.Log("analytics event " + eventName);
	}

	public override void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("analytics event " + eventName + " " + MiniJSON.Json.Serialize(parameters));
	}

	public override void BeginLogEvent(string eventName)
	{
		Debug.Log("analytics timed event " + eventName);
	}
}
