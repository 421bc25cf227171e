/*
 * Singleton promo purchase dialog, built from the "PromoModal" prefab on the first Instance call.
 * SetData stores the promo and loads its background. Update then shows a countdown to the promo's
 * expiry each frame and destroys the dialog once it has passed. Buy logs analytics, blocks repeat
 * clicks and passes the SKU to PurchaseManager; a result of zero or more clears the promo data,
 * refreshes coins in the lobby or slot scene, and closes. Close runs every queued onClose callback
 * once, clears the singleton and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PromoModalLogic : MonoBehaviour {
	/// <summary>
	/// Set to null in Close, so the next Instance call builds a new dialog from the prefab.
	/// </summary>
	private static PromoModalLogic _ins;

	private UIButton buyButton;
	private UILabel downCountLabel;

	private PromoItemData data;
	/// <summary>
	/// True while a purchase request is pending; it blocks repeat Buy calls until the purchase
	/// callback runs.
	/// </summary>
	private bool ignoreClick;
	/// <summary>
	/// Callbacks from every Show call pile up here until Close runs them.
	/// </summary>
	private List<Action> _onClose;

	public static PromoModalLogic Instance() {
		if (null != _ins)
			return _ins;
		
		GameObject obj = PrefebFactory.CreateInRoot("PromoModal");
		_ins = obj.GetComponent<PromoModalLogic>();
		
		return _ins;
	}
	
	void Awake() {
		buyButton = transform.FindChild("dlg/buy").GetComponent<UIButton>();
		downCountLabel = transform.FindChild("dlg/downCountLabel").GetComponent<UILabel>();
		
		EventDelegate.Add(buyButton.onClick,new EventDelegate.Callback(Buy));
	}
	
	// Update is called once per frame
	void Update () {
		if (data != null) {
			try {
				// Both sides are in UTC, so the time left does not depend on the local time zone.
				TimeSpan leftTime = data.expireTime.ToUniversalTime() - System.DateTime.UtcNow;
			
				if (leftTime.TotalHours < 0) {
					//time is up. close
					Destroy(gameObject);
					return;
				} 
			
				if (leftTime.TotalHours <= 100) {
					// FloorToInt of TotalHours folds days into hours. For example, 27h 5m 9s left
					// shows "27:05:09".
					string hour = Mathf.FloorToInt((float)leftTime.TotalHours).ToString("D2");
				
					downCountLabel.text = hour + ":" + leftTime.Minutes.ToString("D2") + ":" + leftTime.Seconds.ToString("D2");
				}
				else {
					// Any time over 100 hours shows this fixed text instead of the real count.
					downCountLabel.text = "99+:59:59";
				}
			}
			catch (Exception e) {
				Debug.LogError(e.Message);
			}
		}
	}
	
	public void Buy() {
		if (data == null) return;
		if (ignoreClick) return;
		string buyLogStr = string.Format("PromoModalBuy1 {0} {1}", data.skuId, DataStoreAgent.Instance().getUserChip());
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);
		ignoreClick = true;
		PurchaseManager.Instance().Buy(data.skuId, (long amount) => {
			// Reset for every result. A negative amount leaves the dialog open and clickable
			// again.
			ignoreClick = false;
			string buyLogStr2 =
				string.Format("PromoModalBuy2 {0} {1}{2}", data.skuId, DataStoreAgent.Instance().getUserChip(), amount);
			WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr2);
			if (amount >= 0) {
				DataStoreAgent.Instance().ClearPromoData();

				// The scene name decides whether lobby or slot coin displays get refreshed.
				if ("Lobby" == Application.loadedLevelName){
					LobbySceneCtrl.Instance().UpdateLobby();
					LobbyManager.Instance().TweenMyChip();
				}else{
					SlotBase.Inst.SendPurchasedCoins();
					Messenger.Broadcast<long>("PLUS_MYCASH_ANIMATION", amount);
				}                
				Close();
			}	
		}, null);
		// These events fire right after the request is made, before the purchase result is known.
		DALROVANAnalyticsKitBase.Instace().LogEvent("promo_click_buy", new Dictionary<string, string>() { { "from", "modal" } });
		DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", new Dictionary<string, string>() { { "sku", data.skuId }, { "from", "promo_modal" } });
	}

	public bool IsShowing()
	{
		return  gameObject.activeSelf;
	}
	
	public void Show(Action onClose) {

		WebServiceClient.Instance().SendUserAnalysisToServer ("popPromo");
		if (null == _onClose) 
			_onClose = new List<Action> ();
		_onClose.Add (onClose);

		// Outside the Lobby scene the dialog is scaled to 3x.
		if ("Lobby" != Application.loadedLevelName)
			transform.localScale = Vector3.one * 3.0f;
		
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Reads data.skuId, so SetData must have been called before Close.
	/// </summary>
	public void Close() {
		string buyLogStr =
			string.Format("PromoModalClose {0} {1}", data.skuId, DataStoreAgent.Instance().getUserChip());
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);

		if (null != _onClose) {
			foreach (Action f in _onClose)
				f ();
			_onClose = null;
		}
		gameObject.SetActive(false);
		_ins = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Maps a promo id to a resource path. For example, "2002" gives "Lobby/huodong/Promotion1"; an
	/// unknown id logs a warning and returns just the folder.
	/// </summary>
	public static string getTexPath(string promoId) {
		string res = "Lobby/huodong/";
		if ("2001" == promoId)
			res += "Promotion";
		else if ("2002" == promoId)
			res += "Promotion1";
		else if ("2003" == promoId)
			res += "Promotion2";
		else
			Debug.LogWarning("not pic for " + promoId);
		return res;
	}

	public void SetData(PromoItemData d) {
		data = d;
		
		UI2DSprite bgSprite = transform.FindChild("dlg/bgSprite").GetComponent<UI2DSprite>();
		// Loads the "_d" variant, for example "Lobby/huodong/Promotion_d" for id "2001".
		bgSprite.sprite2D = Resources.Load<Sprite>(getTexPath(d.id) + "_d");
	}
}
