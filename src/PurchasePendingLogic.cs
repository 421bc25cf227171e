/*
 * Singleton dialog for a pending payment, built from the "PurchasePending" prefab on the first
 * Instance call. Show and Close follow the same queue-callbacks, run-once-then-destroy pattern as
 * the other purchase dialogs. SetChecking switches the dialog between a "checking" state, which
 * hides the yes button, and a "waiting for verification" state, which shows it. Each switch is
 * reported to the server together with the user's chip count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchasePendingLogic : MonoBehaviour {
	private static PurchasePendingLogic _ins;
	
	private List<System.Action> _onClose;
	private UILabel text;
	private UIButton yes;
	private GameObject dlg;
	
	public static PurchasePendingLogic Instance() {
		if (null != _ins)
			return _ins;
		
		GameObject obj = PrefebFactory.CreateInRoot("PurchasePending");
		_ins = obj.GetComponent<PurchasePendingLogic>();
		
		return _ins;
	}
	
	public bool IsShowing()
	{
		return  gameObject.activeSelf;
	}
	
	public void Show(System.Action onClose) {
		Vector3 finalTargetScale = Vector3.one;
		if ("Lobby" != Application.loadedLevelName)
			finalTargetScale = Vector3.one * 3.0f;
		
		// Sets the tween target before activation so the pop-in ends at 1x in the lobby and 3x
		// elsewhere.
		transform.FindChild("Dlg").GetComponent<TweenScale>().to = finalTargetScale;
		gameObject.SetActive(true);
		if (null == _onClose)
			_onClose = new List<System.Action> ();
		_onClose.Add (onClose);
	}
	
	public void Close() {
		string buyLogStr = "buyPendingClose " + DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);
		
		// Each queued callback runs once, and the list is then dropped.
		if (null != _onClose) {
			foreach (System.Action f in _onClose)
				f ();
			_onClose = null;
		}
		gameObject.SetActive(false);
		_ins = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Caches the child objects that SetChecking writes to, so SetChecking relies on Awake having
	/// run first.
	/// </summary>
	void Awake() {
		dlg = transform.FindChild("Dlg").gameObject;
		yes = dlg.transform.FindChild("yes").GetComponent<UIButton>();
		text = dlg.transform.FindChild("text").GetComponent<UILabel>();
	}

	public void SetChecking(bool st) {
		// True hides the yes button, so the dialog cannot be dismissed while checking; false shows
		// it again.
		if (st) {
			// The chip count is appended straight after the text, with no separator.
			string buyLogStr = "buyPendingClose Checking payment status" + DataStoreAgent.Instance().getUserChip();
			WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);
			text.text = "Checking payment status...";
			yes.gameObject.SetActive(false);
		} else {
			text.text = "Your order will be fulfilled when the payment is verified.";
			string buyLogStr = "buyPendingClose SetChecking False" + DataStoreAgent.Instance().getUserChip();
			WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);
			yes.gameObject.SetActive(true);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
