/*
 * Drives one shop slot. SetData stores a SKU and marks the slot dirty; the next Update draws its
 * chips (base, and total with the VIP multiplier), price and badge. Clicking buy disables every
 * shop button and sends the SKU to PurchaseManager. On success it grants VIP bonus chips, adds to
 * the running total stored under "VDK" and to the VIP points, uploads the points, then animates
 * the coin gain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Values compared against skuItemData.status in Update to pick the slot background and badge.
/// </summary>
public class ShopItemStatus {
	public const int NORMAL = 0;
	public const int HOT = 1;
	public const int BEST_CHOICE = 2;
};

public class ShopItemLogic : MonoBehaviour
{
	private bool dirty;
	private SkuItemData skuItemData;
	private UILabel baseChipLabel;
	 
	private UILabel allChipLabel;
	private UILabel percentLabel;
	private UILabel priceLabel;
	private UILabel mulLabel;
	private UILabel vipExpLabel;
	private UIButton buyButton;
	private UISprite bgSprite;
	private UISprite biaoQianSprite;
	/// <summary>
	/// VIP multiplier read in Start; Update uses it for the total-chips label.
	/// </summary>
	private float coinMul;

	private static Action<bool> qc;
	void Awake() {
		bgSprite = GetComponent<UISprite>();
		biaoQianSprite = transform.FindChild("biaoqian").GetComponent<UISprite>();
		baseChipLabel = transform.FindChild("qian").GetComponent<UILabel>();
		allChipLabel = transform.FindChild("qian2").GetComponent<UILabel>();
		percentLabel = transform.FindChild("baifenbi/baifenbi").GetComponent<UILabel>();
		mulLabel = transform.FindChild("vip/baifenbi").GetComponent<UILabel>();
		vipExpLabel = transform.FindChild("vip/pts").GetComponent<UILabel>();
		buyButton = transform.FindChild("anniu").GetComponent<UIButton>();
		EventDelegate.Add(buyButton.onClick,new EventDelegate.Callback(buy));
		priceLabel = buyButton.transform.FindChild("anniuLabel").GetComponent<UILabel>();
	}
	
	void Start() {
		coinMul = VipLogic.Instance.GetCurrentLevelMul();
		mulLabel.text = "x" + coinMul.ToString();
		// skuItemData must be set here; ShopCtrl calls SetData before activating the slot.
		vipExpLabel.text = skuItemData.point.ToString() + "pts";
	}

	/// <summary>
	/// Finds the SKU by id in PurchaseManager's shop data; returns 0 if nothing matches.
	/// </summary>
	long GetSkuBaseChip(string skuId) {
		foreach (SkuItemData s in PurchaseManager.Instance().getShopData().skus) {
			if (s.id == skuId)
				return s.baseChip;
		}
		return 0;
	}

	/// <summary>
	/// With a multiplier of 1.5 and a base of 10000, the extra 5000 is added to the user's chips;
	/// the cast truncates fractions.
	/// </summary>
	long AddVipAdditionalChip(long baseChip) {
		float mul = VipLogic.Instance.GetCurrentLevelMul() - 1.0f;
		long addon = (long)(mul * baseChip);
		DataStoreAgent.Instance().modifyUserChip(addon, true);
		return addon;
	}
	
	public void buy() {
		Umeng.Analytics.Event("shopBuyClick");
		Umeng.Analytics.EventBegin("shopbuy_begin");
		string buyLogStr = "ShopItemBuy1 " + skuItemData.id + " " + DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);
		Debug.Log ("buy! " + skuItemData.id + " price:" + skuItemData.price);
		// All slot buttons stay disabled until the purchase callback runs.
		ShopCtrl.Instance().SetBuyButtonsStatus(false);
		PurchaseManager.Instance().Buy(skuItemData.id, (long amount) => {
			Umeng.Analytics.EventEnd("shopbuy_begin");
			string buyLogStr2 = "ShopItemBuy2 " + skuItemData.id + " " + DataStoreAgent.Instance().getUserChip() + " " + amount;
			WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr2);
			// Unity's null check is true for a destroyed object, so buttons are re-enabled only
			// while this slot still exists.
			if (this != null)
				ShopCtrl.Instance().SetBuyButtonsStatus(true);
			if (amount >= 0) {
				// Captured before AddVipAdditionalChip changes the balance, so the fly animation
				// starts from the old value.
				long originChip = DataStoreAgent.Instance().getUserChip();
				Umeng.Analytics.Event("shopBuyOK");
				Umeng.GA.Pay(skuItemData.cost, Umeng.GA.PaySource.AppStore, amount);

				long baseChip = GetSkuBaseChip(skuItemData.id);
				long vipAdded = AddVipAdditionalChip(baseChip);

				// The stored total grows by base plus VIP extra. For example, a base of 10000, an
				// extra of 5000 and a stored 20000 give 35000.
				vipAdded += baseChip;
				
				long? storedVipExtraChip = DataStoreAgent.Instance().GetUserExtraConfLong("VDK");
				if (storedVipExtraChip != null) 
					vipAdded += storedVipExtraChip.Value;
				DataStoreAgent.Instance().SetUserExtraConfLong("VDK", vipAdded);

				// Points build up locally first, and the new total is then uploaded; the upload
				// result is ignored.
				int toAdd = skuItemData.point + VipLogic.Instance.VipPoint;
				VipLogic.Instance.VipPoint = toAdd;
				WebServiceClient.Instance().UploadUserVipPts(toAdd, (bool isSucess) => {});
				
				if ("Lobby" == Application.loadedLevelName) {
					UILabel mycash = LobbyManager.Instance().GetMyCashLabel();
					// If the slot is gone, the chips fly from the cash label to itself.
					LobbyManager.Instance().FlyChipsTo((int)originChip, this != null ? allChipLabel.transform : mycash.transform, mycash.transform, mycash);
				} else {
					SlotBase.Inst.SendPurchasedCoins();
					Messenger.Broadcast<long>("PLUS_MYCASH_ANIMATION", amount);
				}
			}	
		}, null);
		DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", new Dictionary<string, string>() { { "sku", skuItemData.id }, { "from", "shop" } });
	}

	public void SetButtonStatus(bool st) {
		buyButton.isEnabled = st;
	}
	
	/// <summary>
	/// Walks data.price and uses the first USD entry that has an amount, converted with the user's
	/// usd_rate. For example, 4.99 at a rate of 7 shows "name 34.93". Returns false when no entry
	/// qualifies.
	/// </summary>
	bool processFBPrice(string json) {
		if (json == null) return false;
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
		if (dict == null) return false;
		if (!dict.ContainsKey("data") || dict["data"] == null) return false;
		Dictionary<string, object> data = dict["data"] as Dictionary<string, object>;
		if (!data.ContainsKey("price") || data["price"] == null) return false;
		List<object> list = data["price"] as List<object>;
		if (list == null) return false;
		foreach (object o in list) {
			Dictionary<string, object> price = o as Dictionary<string, object>;
			if (price == null) continue;
			if (!price.ContainsKey("amount") || price["amount"] == null) continue;
			if (!price.ContainsKey("currency") || price["currency"] == null) continue;
			string currency = price["currency"] as string;
			CurrencyInfo info = PurchaseManager.Instance().UserCurrency;
			// Entries in any other currency are skipped.
			if (currency != "USD") continue;
			float? amount = Utilities.parseFloatFromJsonDict(price, "amount");
			if (amount == null) continue;
			double converted = info.usd_rate.Value * amount.Value;
			priceLabel.text = info.name + " " + converted.ToString("F2");
			return true;
		}
		return false;
	}
	 
	void Update() {
		// Redraws once per SetData; the flag is cleared at the end.
		if (dirty) {  
			baseChipLabel.text = Strings.getStringByInt(skuItemData.baseChip);
			// Total is base times the multiplier plus addChip. For example, 10000 * 1.5 + 2000
			// shows "17,000".
			allChipLabel.text = ((skuItemData.baseChip * coinMul) + skuItemData.addChip).ToString("#,##0");
			percentLabel.text = skuItemData.freePercent;
			// Resets to the normal look first, so a reused slot drops the badge of its previous
			// SKU.
			bgSprite.spriteName = "shangpingbg1";
			biaoQianSprite.gameObject.SetActive(false);
			if (skuItemData.status == ShopItemStatus.HOT) {
				bgSprite.spriteName = "shangpingbg2";
				biaoQianSprite.spriteName = "tejia1";
				biaoQianSprite.gameObject.SetActive(true);
			}
			else if (skuItemData.status == ShopItemStatus.BEST_CHOICE) {
				bgSprite.spriteName = "shangpingbg3";
				biaoQianSprite.spriteName = "tejia2";
				biaoQianSprite.gameObject.SetActive(true);
			}

			// A positive cost is formatted as dollars, for example 1234.5 gives "$1,234.50";
			// otherwise the raw price string is shown.
			if (skuItemData.cost > 0.0f) 
				priceLabel.text = skuItemData.cost.ToString("$#,##0.#0");
			else priceLabel.text = skuItemData.price;

			dirty = false;
		}
	}
	 
	public void SetData(SkuItemData d) {
		skuItemData = d;
		dirty = true;
	}
}
