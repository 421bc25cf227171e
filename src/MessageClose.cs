/*
 * Forwards a click on this object to close the shared message box.
 */
using UnityEngine;

public class MessageClose : MonoBehaviour {
	void OnClick()
	{
        Debug.Log("Message close onclick");
		MessageCtrl.Instance.Close ();
	}
}
