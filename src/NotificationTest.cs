/*
 * An IMGUI test panel for local push notifications, drawn as full-width buttons each 12% of the
 * screen height. The buttons schedule a daily-bonus notification after a `DelayAction` coroutine,
 * schedule a repeating or one-shot notification directly, or cancel the daily-bonus and
 * collect-coins notifications.
 */
using UnityEngine;

public class NotificationTest : MonoBehaviour {

	void Start () {
	}
	
	void OnGUI () {
		if (GUILayout.Button("每日奖励测试", GUILayout.Height(Screen.height * 0.12f))) {
			// This uses 30 where the Daily Alarm button below uses 86400, and the id is the same
			// in both.
			StartCoroutine(Utilities.DelayAction(3, () => LocalPushNotification.SendDailyRepeatingNotification(LocalPushNotification.AFTER_24H_BONUS_ID,30, LocalPushNotification.DAILY_BONUS)));
		}

		if (GUILayout.Button("Daily Alarm", GUILayout.Height(Screen.height * 0.12f))) {
			// Cancelling the daily-bonus id first keeps only one notification under that id before
			// the new one is scheduled.
			LocalPushNotification.CancelNotification(LocalPushNotification.AFTER_24H_BONUS_ID);
				// The value 60 * 60 * 24 = 86400 is the number of seconds in one day.
				StartCoroutine(Utilities.DelayAction(3,
						() => LocalPushNotification
						.SendDailyRepeatingNotification(LocalPushNotification.AFTER_24H_BONUS_ID, 60 * 60 * 24, LocalPushNotification.DAILY_BONUS)));
		}

		if (GUILayout.Button("Alarm 60s", GUILayout.Height(Screen.height * 0.12f)))
			LocalPushNotification.SendRepeatingNotification(4, 8, 60, " Alarm delay 8s interval 60s");		

		if (GUILayout.Button("8 SECONDS", GUILayout.Height(Screen.height * 0.12f))) 
			LocalPushNotification.SendNotification(1, 8, " Alarm delay 8s one time！");


		// Cancels only the two ids shown; the ids 4 and 1 used by the two buttons above are not
		// cancelled here.
		if (GUILayout.Button("STOP", GUILayout.Height(Screen.height * 0.12f))) {
			LocalPushNotification.CancelNotification(LocalPushNotification.AFTER_24H_BONUS_ID);
			LocalPushNotification.CancelNotification(LocalPushNotification.COLLECT_COINS_ID);
		}
	}
}
