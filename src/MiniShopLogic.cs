/*
 * Drives a one-item purchase popup that a static singleton creates on demand. SetData asks
 * PurchaseManager for priced shop data and fills the labels. Buy hands the chosen sku to
 * PurchaseManager.Buy and, on success, grants a VIP bonus, records totals and VIP points, then
 * closes. More closes this popup and opens the full shop. Show queues close callbacks, and Close
 * runs them once before it destroys the object and clears the singleton, so the next Instance call
 * builds a fresh popup.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

using DALROVAN.Data;

public class MiniShopLogic : MonoBehaviour {

	const int RETRY_CNT = 3;

	/// <summary>
	/// Close clears this, so Instance creates the prefab again after each close.
	/// </summary>
	static MiniShopLogic _ins;

	SkuItemData data;

	UIButton buyButton;
	UIButton moreButton;
	UILabel priceLabel;
	UILabel coinsLabel;
	UILabel moreBtnLabel;
	UISprite loadingSprite;

	Dictionary<string, string> dict = new Dictionary<string, string>();

	bool isGetFreeCoins  = false;
	UIPanel panel;

	/// <summary>
	/// Set while a purchase is pending. Only More reads it, so the More button does nothing until
	/// the purchase callback returns.
	/// </summary>
	bool ignoreClick = false;

	List<Action> _onClose;

	int fetchShopRetry;

	public static MiniShopLogic Instance() {

		if (null != _ins)
			return _ins;

		GameObject dlg = PrefebFactory.CreateInRoot("minishop");
		_ins = dlg.GetComponent<MiniShopLogic>();

		return _ins;
	}

	void Awake() {
		panel = this.transform.FindChild("dlg").GetComponent<UIPanel>();
		buyButton = this.transform.FindChild("dlg/mini_jinbi").GetComponent<UIButton>();
		moreButton = this.transform.FindChild("dlg/more_coins").GetComponent<UIButton>();
		priceLabel = buyButton.transform.FindChild("money").GetComponent<UILabel>();
		coinsLabel = buyButton.transform.FindChild("coins").GetComponent<UILabel>();
		loadingSprite = this.transform.FindChild("dlg/loadingSprite").GetComponent<UISprite>();
		moreBtnLabel = moreButton.transform.FindChild("txt").GetComponent<UILabel>();

		EventDelegate.Add (buyButton.onClick, Buy);
		EventDelegate.Add (moreButton.onClick, More);
	}

	void Start(){
		if (LocalStorageHelper.GetMiscIntConf("invite_times_in_minishop").GetValueOrDefault() != 0 && VipLogic.Instance.VipPoint < 50) {
			moreBtnLabel.text = "Get Free Coins";
			isGetFreeCoins = true;
			LocalStorageHelper.UpdateMiscIntConf("invite_times_in_minishop", 0);
		}
	}

	/// <summary>
	/// Looks up the sku in PurchaseManager's cached shop data and returns 0 when the id is not
	/// found.
	/// </summary>
	long GetSkuBaseChip(string skuId) {
		long? ret = null;
		var hotShop = PurchaseManager.Instance().getShopData();
			foreach(var sku in hotShop.skus){
			Debug.Log("hot sku "+sku.id + " vs "+skuId);
			if(sku.id != skuId)
				continue;
			ret = sku.baseChip;
			break;
		}
		return ret.GetValueOrDefault();
	}

	/// <summary>
	/// Credits the extra chips of the current VIP multiplier and returns that bonus. A multiplier
	/// of 1.5 on a base of 1000 gives (long)(0.5*1000) = 500; fractions are truncated.
	/// </summary>
	long AddVipAdditionalChip(long baseChip)
	{
		float multiple = VipLogic.Instance.GetCurrentLevelMul() - 1f;
		long bonus = (long)(multiple * baseChip);

		DataStoreAgent.Instance().modifyUserChip(bonus, true);
		return bonus;
	}

	public void Buy(){
		if(data == null) return;
		var coin = DataStoreAgent.Instance().getUserChip();

		var logstr = "buyMiniShop sku: " + data.id + " " + data.cost + " "+coin;
		WebServiceClient.Instance().SendUserAnalysisToServer(logstr);

		// The same dictionary is reused, and the callback overwrites its coin entry to report the
		// balance after the purchase.
		dict["coin"] = coin.ToString();
		dict["exp"] = DataManager.Instance.GetUserExp().ToString();
		Umeng.Analytics.Event("miniShopBuy1", dict);

		ignoreClick = true;
		// PurchaseManager passes -1 as amount on failure, and then only the logging and analytics
		// below run.
		PurchaseManager.Instance().Buy(data.id, (amount)=>{
			ignoreClick = false;
			var logstr2 = "buyMiniShopOK sku: " + data.id + " "+amount;
			WebServiceClient.Instance().SendUserAnalysisToServer(logstr2);

			coin += amount;
			dict["coin"] = coin.ToString();
			Umeng.Analytics.Event("miniShopBuyOK", dict);

			if(amount >= 0){
				Umeng.GA.Pay((double)data.cost, Umeng.GA.PaySource.AppStore, (double)amount);
				var baseChip = GetSkuBaseChip(data.id);
				long bonusAmount = AddVipAdditionalChip(baseChip);
				bonusAmount += baseChip;

				// VDK accumulates base plus VIP bonus across purchases: stored 200, base 1000 and
				// bonus 500 give 1700.
				var remain = DataStoreAgent.Instance().GetUserExtraConfLong("VDK");
				if(remain != null)
					bonusAmount += remain.Value;
				DataStoreAgent.Instance().SetUserExtraConfLong("VDK", bonusAmount);
				// vip upgrade
				int vipPts = data.point + VipLogic.Instance.VipPoint;
				VipLogic.Instance.VipPoint = vipPts;
				WebServiceClient.Instance().UploadUserVipPts(vipPts, (isSucess)=>{});
				// The slot notification and coin animation run only outside the Lobby scene.
				if(Application.loadedLevelName != "Lobby"){
					SlotBase.Inst.SendPurchasedCoins();
					Messenger.Broadcast<long>("PLUS_MYCASH_ANIMATION", amount);
				}else{
					Debug.LogError("should not happen!");
				}
				this.Close();
			}
		});

		var logData = new Dictionary<string, string>();
		logData.Add("sku", data.id);
		logData.Add("from", "mini_shop");
		DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", logData);
	}

	public void More(){
		if(ignoreClick) return;

		// When Start switched the label to "Get Free Coins", the first press only leaves that mode
		// and the popup stays open.
		if(isGetFreeCoins == true){
			isGetFreeCoins = false;
			return;
		}

		var logstr2 = "clkMiniShopMore "+ DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(logstr2);

		// The popup closes first, then the full shop opens at triple scale unless it is already
		// showing.
		this.Close();
		if(ShopCtrl.Instance().IsShowing())
			return;
		ShopCtrl.Instance().Show(()=>{}, "miniShop");
		ShopCtrl.Instance().transform.localScale = Vector3.one * 3.0f;

		var logData = new Dictionary<string, string>();
		logData.Add("from", "mini_shop");
		DALROVANAnalyticsKitBase.Instace().LogEvent("open_shop", logData);
	}

	public bool IsShowing() {
		return this.gameObject.activeSelf;
	}

	/// <summary>
	/// Each call appends a callback, and Close runs all of them and drops the list. Outside the
	/// Lobby the popup is scaled to 3.2, and TweenScale.to gets the same value so the tween ends at
	/// the scale the popup starts with.
	/// </summary>
	public void Show(Action onClose) {
		if(null == _onClose) _onClose = new List<Action>();
		_onClose.Add(onClose);

		var logstr = "MiniShopShow";
		WebServiceClient.Instance().SendUserAnalysisToServer(logstr);
		Vector3 toScale = Vector3.one;
		if("Lobby" != Application.loadedLevelName)
			toScale = Vector3.one * 3.2f;
		GetComponent<TweenScale>().to = toScale;
		this.gameObject.transform.localScale = toScale;
		this.gameObject.SetActive (true);
		panel.gameObject.SetActive(true);
	}

	public void Close(){
		var logstr = "MiniShopClose "+ DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(logstr);

		if(_onClose != null){
			foreach(var act in _onClose)
				act();
			_onClose = null;
		}
		// Stops PurchaseManager's shop-data polling that SetData may have started.
		PurchaseManager.Instance().CancelGetShopData();
		this.gameObject.SetActive (false);
		_ins = null;
		Destroy(this.gameObject);
	}


	public void SetButtonsStatus(bool st){
		buyButton.gameObject.SetActive(st);
		moreButton.gameObject.SetActive(st);
	}
	public void SetLoadingStatus(bool st){
		loadingSprite.gameObject.SetActive(st);
	}
	/// <summary>
	/// idx selects a sku from the priced shop list, and an index past the end logs and closes the
	/// popup. The price label shows cost as currency, so 0.99 becomes "$0.99". When cost is not
	/// positive it falls back to the store price string.
	/// </summary>
	public void SetData(int idx){
		PurchaseManager.Instance().GetShopDataWithPrice(
			delegate(ShopData res){
				if(idx >= res.skus.Count){
					Debug.LogError("no idx sku "+idx);
					this.Close();
					return;
				}
				
				data = res.skus[idx];
			
				SetLoadingStatus(false);
				SetButtonsStatus(true);
				
				if(data.cost > 0){
					this.priceLabel.text = data.cost.ToString("$#,##0.#0");
				}else{
					this.priceLabel.text = data.price;
				}
				this.coinsLabel.text = Strings.getStringByInt(data.baseChip)+" COINS + "+Strings.getStringByInt(data.addChip)+" COINS";
			});
	}

}
