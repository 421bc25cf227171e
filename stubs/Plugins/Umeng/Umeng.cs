// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): each event is logged and nothing else.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		public static void Event(string eventId)
		{
			Debug.Log("Umeng event " + eventId);
		}

		public static void Event(string eventId, Dictionary<string, string> attributes)
		{
			Debug.Log("Umeng event " + eventId + " " + string.Join(",", attributes.Select(kv => kv.Key + "=" + kv.Value)));
		}

		/// <summary>
		/// EventBegin and EventEnd only log here, whereas Umeng's SDK times the span between them
		/// and reports it with the event.
		/// </summary>
		public static void EventBegin(string eventId)
		{
			Debug.Log("Umeng begin " + eventId);
		}

		public static void EventEnd(string eventId)
		{
			Debug.Log("Umeng end " + eventId);
		}

		public static void EventEndWithPrimarykey(string eventId, string primaryKey)
		{
			Debug.Log("Umeng end " + eventId + " " + primaryKey);
		}
	}

	public static class GA
	{
		public enum PaySource { AppStore = 1 }
		public enum BonusSource { Source2 = 2 }

		public static void Pay(double cash, PaySource source, double coin)
		{
			Debug.Log("Umeng GA pay " + cash + " " + source + " " + coin);
		}

		public static void Bonus(double coin, BonusSource source)
		{
			Debug.Log("Umeng GA bonus " + coin + " " + source);
		}

		public static void SetUserLevel(int level)
		{
			Debug.Log("Umeng GA level " + level);
		}

		public static void StartLevel(string level)
		{
			Debug.Log("Umeng GA start level " + level);
		}

		public static void FinishLevel(string level)
		{
			Debug.Log("Umeng GA finish level " + level);
		}
	}
}
