/*
 * Asks the player for a gift code on the touch keyboard and, if it matches a fixed string, grants
 * a one-time 30,000-coin reward message. OnActiveGiftCode opens the keyboard and starts a
 * coroutine that waits for the input. On a match, the coroutine stores the activation time and the
 * code, then builds, stores and dispatches the message. Start sizes the dialog to the screen's
 * aspect ratio.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;

public class ActiveGiftCode : MonoBehaviour
{
	const float acceptableUIAspectMin = 1.778f;
	TouchScreenKeyboard _keyboard;
    
	public void OnActiveGiftCode()
    {
        // The keyboard is kept in a field so the coroutine started next can poll its state.
        _keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false, false, "Enter Gift Code:");
        StartCoroutine(GetUserInput());
    }
	
	IEnumerator GetUserInput()
    {
        // Checks once per frame until the player submits or cancels.
        while (!_keyboard.done && !_keyboard.wasCanceled)
        {
            yield return null;
        }
		
		if (_keyboard.wasCanceled) {
			yield break;
		}
		
		string giftcode = _keyboard.text;
		if(giftcode != null && giftcode.Equals("hitmillionscasino"))
		{
			string msg = "You have successfully activated the 30,000 coins bonus, come back tomorrow for more rewards.";
			DataStoreAgent.Instance().SetUserExtraConfString("gift_code_active_time", DateTime.UtcNow.ToString("o"));
			
			// The message is a JSON array with one entry, so it parses as a list. created_time
			// uses the default DateTime format, not the round-trip "o" format used for the
			// activation time.
			string json = "[{\"id\": \"giftcode\",\"type\": 3,\"created_time\": \"" + DateTime.UtcNow.ToString() + "\",\"message\": \"" + msg + "\",\"rewards_type\": 1,\"rewards_amount\": 30000}]";
			
			DataStoreAgent.Instance().SetUserExtraConfString("Gift_Message", json);
			
			List<object> msgList = Json.Deserialize(json) as List<object>;
			if (msgList != null)
			{
				MessageManager.Instance().ProcessDALROVANMessage(msgList, false);
			}
			
			DataStoreAgent.Instance().SetUserExtraConfString("Gift_code", giftcode);
			
			gameObject.SetActive(false);
		}
		
	}
	
	void Start ()
	{
		float ActiveUIAspect = HUD.getActiveUIAspect();
		// An aspect of 1.5 gives 1.5 / 1.778 ≈ 0.84. Wider screens are clamped to 1.
		float UIScale = ActiveUIAspect / acceptableUIAspectMin;
		
		if (UIScale > 1.0f)
			UIScale = 1.0f;
		transform.localScale = Vector3.one *UIScale;
		if (Application.loadedLevelName != "Lobby")
			transform.localScale = Vector3.one * 3f *UIScale;
	}
}
