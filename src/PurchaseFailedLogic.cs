/*
 * Singleton purchase-failure dialog, built from the "Failure" prefab on the first Instance call.
 * Show sets the dialog's scale tween target, activates it and queues the onClose callback. Close
 * logs the failure with scene name and chip count to the server and to Umeng, runs all queued
 * callbacks once, clears the singleton and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PurchaseFailedLogic : MonoBehaviour {
	private static PurchaseFailedLogic _ins;
	
	private List<Action> _onClose;
	
	public static PurchaseFailedLogic Instance() {
		if (null != _ins)
			return _ins;
		
		GameObject obj = PrefebFactory.CreateInRoot("Failure");
		_ins = obj.GetComponent<PurchaseFailedLogic>();
		
		return _ins;
	}

	public bool IsShowing()
	{
		return  gameObject.activeSelf;
	}
	
	public void Show(Action onClose) {
		Vector3 finalTargetScale = Vector3.one;
		if ("Lobby" != Application.loadedLevelName)
			finalTargetScale = Vector3.one * 3.0f;
		
		// Sets the tween target before activation so the pop-in ends at 1x in the lobby and 3x
		// elsewhere.
		transform.FindChild("Dlg").GetComponent<TweenScale>().to = finalTargetScale;
		gameObject.SetActive(true);
		if (null == _onClose) 
			_onClose = new List<Action> ();
		_onClose.Add (onClose);
	}
	
	public void Close() {
		string buyLogStr = string.Format("buyFail {0} {1}", Application.loadedLevelName, DataStoreAgent.Instance().getUserChip());
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);

		Dictionary<string, string> eventData = new Dictionary<string,string>();
		eventData["scene"] = Application.loadedLevelName;
		eventData["coin"] = DataStoreAgent.Instance().getUserChip().ToString();
		Umeng.Analytics.Event("purchaseFail", eventData);
			
		// The list is set to null after running, so no callback runs twice.
		if (null != _onClose) {
			foreach (Action f in _onClose)
				f ();
			_onClose = null;
		}
		gameObject.SetActive(false);
		_ins = null;
		Destroy(gameObject);
	} 
	
}
