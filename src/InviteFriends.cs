/*
 * Runs the invite-friends dialog: it shows the player's own invite code, sends Facebook app
 * requests carrying that code, and lets the player type a code they were invited with. A code
 * entered on the number pad is checked by the web service and, if accepted, stored under
 * "Invited_by" and rewarded. Show must run before OnClose, since OnClose invokes the callback that
 * Show stores.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class InviteFriends : UnityEngine.MonoBehaviour 
{
	private const string INVITE_TITLE = "Send invitation to friends";
	private const string INVITE_CONTENT = "Come play slot game with me!";
	
	private UILabel _codeLabel;
	private Action _callback;

	private TouchScreenKeyboard _keyboard;

	private string inviteBy;

	void Start ()
	{
		_codeLabel = transform.FindChild ("Dlg/inviteCodeLabel/codeLabel").GetComponent<UILabel> ();
		_codeLabel.text = DataStoreAgent.Instance().inviteCode;
		
		// If the player already has an inviter, the activate-code button is hidden and the invite
		// button is moved to x = 0 so it sits alone in the centre.
		inviteBy = DataStoreAgent.Instance().GetUserExtraConfString("Invited_by") ?? DataStoreAgent.Instance().inviteBy;
		if (inviteBy != null) {
			Transform activeCodeBtn = transform.FindChild("Dlg/activeCodeBtn");
			activeCodeBtn.gameObject.SetActive(false);
			
			Transform inviteBtn = transform.FindChild("Dlg/inviteBtn");
			Vector3 newPos = new Vector3(0, inviteBtn.localPosition.y, inviteBtn.localPosition.z);
			inviteBtn.localPosition = newPos;
		}
    }  
	
	public void OnClose() 
	{
		_callback.Invoke();
		GameObject.Destroy(gameObject);
	}

	public void OnInviteFriends() 
	{
		string recodeText = "invite" + DataStoreAgent.Instance().inviteCode;

		// The request data is "invite" followed by the code; the callback closes the dialog
		// whatever the outcome and only then logs any error.
		FB.AppRequest(
            message: INVITE_CONTENT,
            to: null,
            filters: null,
            excludeIds: null,
            maxRecipients: 100,
            data: recodeText,
            title: INVITE_TITLE,
            callback: (IAppRequestResult result) => {
				OnClose();
				if (!String.IsNullOrEmpty(result.Error)) {
					Debug.LogError("send invitation err " + result.Error);
				}
            }
		);
	}

	public void OnInputInvititionCode() {
		_keyboard = TouchScreenKeyboard.Open( "", TouchScreenKeyboardType.NumberPad);
		StartCoroutine(GetUserInput());
	}

	private IEnumerator GetUserInput() {
        // Polls once per frame until the keyboard is either done or cancelled; a cancel ends the
        // coroutine without doing anything.
        while (!_keyboard.done && !_keyboard.wasCanceled) {
            yield return null;
        }

		if (_keyboard.wasCanceled) {
			yield break;
		}

		string value = _keyboard.text;
		Debug.Log("OnInputInvititionCode: " + value);
		if (value != null && !value.Equals(string.Empty)) {
			// Invtiation Code
			int code = 0;
			// Non-numeric input leaves code at 0, so it fails the check below; "123456" passes
			// while "12345" does not.
			int.TryParse(value, out code);
			if (code >= 100000) {
				Dictionary<string, string> _postData = new Dictionary<string, string>();
				_postData.Add("code", value);
				WebServiceClient.Instance().CheckInviteCode(_postData, delegate(bool result) {    
					Debug.Log("GetUserInput, invitedByCode: " + result);
					if (result) {
						DataStoreAgent.Instance().SetUserExtraConfString("Invited_by", value);
						// award user first time;
						DataStoreAgent.Instance().modifyUserChip(4000, true); // add 4000 chips to user
					}
				});
			} 
		}  
	}
	
	public void Show(Action callback) {
		gameObject.SetActive(true);
		_callback = callback;
	}
}
