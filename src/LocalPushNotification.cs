/*
 * Schedules and cancels Android local notifications by calling methods on the current activity of
 * the app's main activity class. Each call looks the activity up again, and delays and intervals
 * are given in seconds. The daily variant fixes the repeat interval at 24 * 60 * 60 = 86,400
 * seconds.
 */
using UnityEngine;

// Local notifications, scheduled by the Android activity (ids, delays in seconds).
public static class LocalPushNotification
{
	public const int COLLECT_COINS_ID = 2;
	public const int AFTER_24H_BONUS_ID = 3;
	public const string COLLECT_COINS = "Your free coins are ready to collect!";
	public const string DAILY_BONUS = "Your daily bonus is waiting!";

	static void Call(string method, params object[] args)
	{
		// The using blocks dispose both wrappers once the call returns, which releases the Java
		// references they hold.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.tortezo.MainActivity"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call(method, args);
			}
		}
	}

	public static void SendNotification(int id, long delaySec, string text)
	{
		Call("sendNotification", id, delaySec, text);
	}

	public static void SendRepeatingNotification(int id, long delaySec, long intervalSec, string text)
	{
		Call("sendRepeatingNotification", id, delaySec, intervalSec, text);
	}

	public static void SendDailyRepeatingNotification(int id, long delaySec, string text)
	{
		SendRepeatingNotification(id, delaySec, 24 * 60 * 60, text);
	}

	public static void CancelNotification(int id)
	{
		Call("cancelNotification", id);
	}
}
