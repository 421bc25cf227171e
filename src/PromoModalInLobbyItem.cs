/*
 * Shows a countdown for a promo sku and buys it on click. Update refreshes the label from
 * data.expireTime each frame and sets expireTime once the deadline passes. OnClick buys only while
 * the promo is live, and a successful purchase also marks it expired and refreshes the lobby.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PromoModalInLobbyItem : MonoBehaviour {
	public PromoModalInLobbyView viewInst;

	UILabel downCountLabel;

	PromoItemData data;
	bool expireTime;

	void Awake(){
		downCountLabel = this.transform.FindChild("downCountLabel").GetComponent<UILabel>();
	}

	bool ignoreClick = false;

	bool isTouch = false;
	bool isRight = false;
	bool isLeft = false;
	bool isOnDrag = false;
	// Update is called once per frame
	void Update () {
		if(!this.gameObject.activeSelf)
			return;

		if(data != null) {
			try
			{
				// Remaining time in UTC. A negative value leaves the label unchanged and blocks
				// buying.
				var lifeTime = data.expireTime.ToUniversalTime() - DateTime.UtcNow;
				if(lifeTime.TotalHours < 0){
					expireTime = true;
					return;
				}else
				{
					expireTime = false;
					// More than 100 hours shows a fixed cap. Otherwise the label shows whole
					// hours, so 5h 3m 7s renders as "05:03:07".
					if(lifeTime.TotalHours > 100)
					{
						downCountLabel.text = "99+:59:59";
					}
					else
					{
						string nums = Mathf.FloorToInt((float)lifeTime.TotalHours).ToString("D2");
						downCountLabel.text = nums +":" + lifeTime.Minutes.ToString("D2") + ":" + lifeTime.Seconds.ToString("D2");
					}
				}
			}catch(Exception e){
				Debug.LogError(e.Message);
			}
		}
	}

	public void Buy(){
		if(data == null) return;
		if(ignoreClick) return;

		var logstr = "PromoModalBuy1 " + data.skuId + " "+ DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(logstr);

		// Blocks repeat purchases until PurchaseManager's callback runs; an amount of -1 there
		// means failure.
		ignoreClick = true;
		PurchaseManager.Instance().Buy(data.skuId, (amount)=>{
			ignoreClick = false;
			var logstr2 = "PromoModalBuy2 " + data.skuId + " "+ DataStoreAgent.Instance().getUserChip() + amount;
			WebServiceClient.Instance().SendUserAnalysisToServer(logstr2);

			if(amount >= 0){
				expireTime = true;
				LobbySceneCtrl.Instance().UpdateLobby();
				LobbyManager.Instance().TweenMyChip();
			}
		});

		var logData = new Dictionary<string, string>();
		logData.Add("sku", data.skuId);
		logData.Add("from", "promo_modal");
		DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", logData);
	}

	public void SetData(PromoItemData d){
		data = d;
	}

	void OnDrag(Vector2 delta){
	}

	void OnPress(bool pressed){
		isTouch = pressed;
	}

	void OnClick(){

		// A click that ends a drag is ignored once.
		if(isOnDrag){
			isOnDrag = false;
		}else{
			if (!expireTime)
			{
				Buy();
			}
		}
	}

}
