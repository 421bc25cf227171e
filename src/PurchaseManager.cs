/*
 * Singleton that caches shop data and runs in-app purchases. GetShopDataWithPrice serves the cache
 * while it is fresh; otherwise it starts one fetch chain and polls every frame until fetch stores
 * priced data or CancelGetShopData stops it. fetch retries the server request, then asks IAP for
 * store prices and caches the result with a timestamp. Buy allows one purchase at a time: it shows
 * a pending dialog, checks the IAP pay data and logs it for verification. It then credits chips
 * from an encoded bonus list or from the sku amount, reporting -1 on failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

using DALROVAN.Data;

public class PurchaseManager : MonoBehaviour
{
	static PurchaseManager ins_;

	/// <summary>
	/// Cached shop data counts as missing after this many seconds of Time.time.
	/// </summary>
	private const float shopDataLifetimeS = 1200;

	public CurrencyInfo UserCurrency {get; private set;}

	public static PurchaseManager Instance(){
		if(null != ins_)
			return ins_;
		ins_ = (PurchaseManager)GameSingleton.GetInstance("PurchaseManager");
		return ins_;
	}

	int pollFBPayResultRetry;
	/// <summary>
	/// Succeeds only when the JSON holds a currency object with both user_currency and
	/// usd_exchange_inverse; otherwise info stays null.
	/// </summary>
	static bool parseCurrencyInfoFromJson(string json, out CurrencyInfo info){
		info = null;
		if(null == json)
			return false;
		var dict = Json.Deserialize(json) as Dictionary<string, object>;
		if(null == dict) 
			return false;

		if(! dict.ContainsKey("currency") || null == dict["currency"])
			return false;
		var sub = dict["currency"] as Dictionary<string, object>;
		if(!sub.ContainsKey("user_currency") || null == sub["user_currency"])
			return false;
		if(!sub.ContainsKey("usd_exchange_inverse") || null == sub["usd_exchange_inverse"])
			return false;

		info = new CurrencyInfo();
		info.name = sub["user_currency"] as string;
		info.usd_rate = Utilities.parseFloatFromJsonDict(sub, "usd_exchange_inverse");
		return true;
	}

	/// <summary>
	/// A payload that is not an object, or one missing either key, throws inside the try and
	/// returns false.
	/// </summary>
	public static bool parsePayData(string payData, out string purchase, out string sig){
		purchase = null;
		sig = null;
		try{
			var dict = Json.Deserialize(payData) as Dictionary<string, object>;
			sig = dict["signature"] as string;
			purchase = dict["purchase"] as string;
		}catch(Exception){
			Debug.LogWarning("parse payData err "+payData);
			return false;
		}
		return true;
	}

	const int POLL_FB_PAY_RESULT_RETRY_MAX = 1;
	const float POLL_FB_PAY_RESULT_INTERVAL = 3f;
	/// <summary>
	/// A nonzero status retries after 3 seconds while the counter is below
	/// POLL_FB_PAY_RESULT_RETRY_MAX. With a max of 1, there is one retry before the callback gets
	/// false.
	/// </summary>
	void pollFBPayResult(long payId,  Action<bool> callback){
		WebServiceClient.Instance().ClaimFBPayStatus(DataStoreAgent.Instance().Uid, DataStoreAgent.Instance().Skey, payId, 
		delegate(int result)
		 {
			if(0 != result){
				if(pollFBPayResultRetry ++ < POLL_FB_PAY_RESULT_RETRY_MAX)
					StartCoroutine(Utilities.DelayAction(POLL_FB_PAY_RESULT_INTERVAL, 
						delegate{pollFBPayResult(payId, callback);}));
				else
					callback(false);
			}else{
				callback(true);
			}
		});
	}

	/// <summary>
	/// Returns 0 when the cache is missing or expired or the sku is absent.
	/// </summary>
	public float GetSkuPrice(string skuId){
		float price = 0;

		var hotShop = getShopData();
		if(hotShop == null || hotShop.skus == null)
			return 0;

		foreach(var sku in hotShop.skus){
			if(sku.id != skuId)
				continue;
			price = sku.cost;
			break;
		}

		return price;
	}

	/// <summary>
	/// Returns base chips plus add-on chips, with a live promo for the same sku replacing the
	/// add-on: base 1000, add 200 and promo add 500 give 1500. Returns null when the cache is stale
	/// or the sku is unknown.
	/// </summary>
	public long? GetSkuAmount(string skuId){
		long? baseChip = null;
		long? addChip = null;
		var shop = getShopData();
		if(shop == null || shop.skus == null)
			return null;
		foreach(var sku in shop.skus){
			if(sku.id != skuId)
				continue;
			baseChip = sku.baseChip;
			addChip = sku.addChip;
			break;
		}

		if(!baseChip.HasValue)
			return null;

		var promo = DataStoreAgent.Instance().GetPromoData();
		if(promo != null && promo.skuId== skuId){
			var lifeTime = promo.expireTime.ToUniversalTime() - DateTime.UtcNow;
			if(lifeTime.TotalSeconds > 0){
				addChip = promo.addChip;
			}
		}

		return baseChip.Value + addChip.GetValueOrDefault();
	}

	/// <summary>
	/// Clears the in-progress flag, shows the failure dialog unless it is already up, and reports
	/// -1.
	/// </summary>
	void procEndBuyFailed(Action<long> cb){
		buyOngoing = false;
		if(!PurchaseFailedLogic.Instance().IsShowing())
			PurchaseFailedLogic.Instance().Show(()=>{});
		cb(-1);
	}

	const int RETRY_CNT = 3;
	bool buyOngoing = false;
	public void Buy(string skuId, Action<long> onFinish, List<long> bonusList=null){
		// A second call during a purchase fails at once without reaching IAP.
		if(buyOngoing){
			var logstr = "PurchaseManager::Buy buyOngoing, ret -1";
			WebServiceClient.Instance().SendUserAnalysisToServer(logstr);
			Debug.LogError("purchase buyOngoing, ret -1");
			onFinish(-1);
			return;
		}
		buyOngoing = true;
		PurchasePendingLogic.Instance().Show(() => {});
		PurchasePendingLogic.Instance().SetChecking(true);

		IAP.getInstance().pay(skuId, 
			delegate(string payData) {
				// The flag is cleared before validation, so every outcome lets the next purchase
				// start.
				buyOngoing = false;
				PurchasePendingLogic.Instance().Close();

				if(string.IsNullOrEmpty(payData)){
					Debug.LogError("got null or empty paydata");		
					procEndBuyFailed(onFinish);
				}else{
					string signature = null;
					string purchaseData = null;
					// Parsing only validates the payload; the raw payData is what gets logged for
					// verification.
					if(!parsePayData(payData, out purchaseData, out signature)){
						procEndBuyFailed(onFinish);
						return;
					}

					LocalStorageHelper.appendLog("verify", payData);
					DataStoreAgent.Instance().TryFlushLocalVerifyLogToServer();
					OnFinishPay(skuId, bonusList, onFinish);
				}
			}
			);
	}

	void OnFinishPay(string skuId, List<long> bonusList, Action<long> onFinish){
		// Each bonus keeps a type in its low two bits and a value above them. 400 is type 0 worth
		// 100 coins, and 4001 is type 1 worth 1000 free units; other types are ignored. Free units
		// are added to any positive stored present_user_free_cnt. onFinish receives the coin total
		// even when it is 0.
		if(bonusList != null){
			long coins = 0;
			uint free = 0;
			foreach(var bonus in bonusList){
				var type_ = (int)(bonus & 3);
				if(type_ == 0){
					coins += bonus >> 2;
				}else if(type_ == 1){
					free += (uint)(bonus >> 2);
				}
			}
			if(free > 0){
				var presentFree = LocalStorageHelper.GetMiscIntConf("present_user_free_cnt");
				if(presentFree != null && presentFree.Value > 0){
					free += (uint)presentFree.Value;
				}
				LocalStorageHelper.UpdateMiscIntConf("present_user_free_cnt", (int)free);
			}
			if(coins > 0)
				DataStoreAgent.Instance().modifyUserChip(coins, true);
			else
				Debug.LogError("bonusList : no amount for sku " + skuId);
			onFinish(coins);
		}else{
			var amount = GetSkuAmount(skuId);
			if(!amount.HasValue){
				Debug.LogError("no amount for sku "+skuId);
				onFinish(-1);
			}else{
				DataStoreAgent.Instance().modifyUserChip(amount.Value, true);
				onFinish(amount.Value);
			}
		}
	}

	ShopData _shopData;
	float shopDataFetchTime;
	public ShopData getShopData(){
		if(_shopData == null)
			return null;
		// Data fetched at Time.time 100 reads as null after 1300.
		if(shopDataFetchTime + PurchaseManager.shopDataLifetimeS < Time.time)
			return null;
		return _shopData;
	}

	bool getShopDataCancelled = false;
	/// <summary>
	/// Checks once per frame and ends quietly when cancelled.
	/// </summary>
	System.Collections.IEnumerator pollResult(Action<ShopData> onFinish){
		ShopData res = getShopData();
		while(res == null){
			if(getShopDataCancelled)
				break;
			yield return null;
			res = getShopData();
		}

		if(res != null){
			onFinish(res);
		}else if (getShopDataCancelled){

		}else{
			Debug.LogError("poll shop err SHOULD NOT HAPPEN");
		}
	}

	public void CancelGetShopData(){
		getShopDataCancelled = true;
	}

	/// <summary>
	/// Resets cancellation so a new request works after Close cancelled an earlier one. A fresh
	/// cache is delivered after 0.2 seconds, with its promo items copied to DataStoreAgent.
	/// Otherwise fetch starts only if no chain is running, and a poll waits for the result.
	/// </summary>
	public void GetShopDataWithPrice(Action<ShopData> onFinish){
		getShopDataCancelled = false;
		var data = getShopData();
		if(data != null){
			StartCoroutine(Utilities.DelayAction(0.2f,//wait another period to prevent race issue
					delegate {
						DataStoreAgent.Instance().promoItems = data.promoItems;
						onFinish(data);
					}
				));
		}else{
			if(!fetchingShopData){
				fetchingShopData = true;
				fetchShopRetry = 0;
				fetch();
			}
			StartCoroutine(pollResult(onFinish));
		}
	}

	/// <summary>
	/// Copies each sku's store price from the IAP reply, which is keyed by sku id. The first sku
	/// without a price logs and stops the loop, leaving later skus unpriced. An unparseable reply
	/// leaves every price untouched.
	/// </summary>
	void processIapRes(string iapRes, ShopData shop){
		Dictionary<string, object> dict = null;
		try {
			dict = Json.Deserialize(iapRes) as Dictionary<string, object>;
			if(null == dict){
				Debug.LogError("parse iapRes failed "+iapRes);
				return;
			}
		}catch(Exception){
			Debug.LogError("parse iapRes failed "+iapRes);
			return;
		}

		foreach(var sku in shop.skus){
			//locate iap info
			bool found = false;
			foreach(var kv in dict){
				if(kv.Key != sku.id)
					continue;
				var info = kv.Value as Dictionary<string, object>;
				if(null == info || !info.ContainsKey("price") || null == info["price"]){
					continue;
				}
				sku.price = info["price"] as string;
				found = true;
				break;
			}

			if(!found){
				Debug.LogError("no price for " +sku.id);
				return;
			}
		}
	}

	void fetch(){
		// The counter is checked before it is incremented. With RETRY_CNT 3, attempts run at
		// counts 0 to 3 and the fifth call stops.
		if( fetchShopRetry ++ > RETRY_CNT){
			Debug.LogError("fetch shop max retry exceed "+fetchShopRetry);
			return;
		}

		WebServiceClient.Instance().FetchShop(
		(ShopData res)=>
		{
			if(null == res){
				Debug.LogError("fetch shop data error: "+fetchShopRetry);
				// A failed fetch retries after 0.5 seconds unless cancelled. Cancellation clears
				// the fetching flag so a later request can start a new chain.
				if(!getShopDataCancelled)
					StartCoroutine(Utilities.DelayAction(0.5f, 
						()=>{ 
							fetch();}
						));
				else{
					fetchingShopData = false;
				}
			}else{
				//获取iap contents
				List<string> idList = new List<string>();
				foreach(var sku in res.skus){
					idList.Add(sku.id);
				}
				var metadata_reqMap = new Dictionary<string, object>();
				metadata_reqMap.Add("items", idList);
				// Requests store metadata as {"items":[ids]}. The shop data is cached even when
				// the IAP reply is null, just without prices.
				IAP.getInstance().getItemList(Json.Serialize(metadata_reqMap), 
					(iapListRes)=>{ 
						if(null != iapListRes){
							processIapRes(iapListRes, res);
						}

						_shopData = res;
						shopDataFetchTime = Time.time;
						fetchingShopData = false;
					}
					);					
			}
		});
	}
	int fetchShopRetry = 0;
	/// <summary>
	/// Keeps GetShopDataWithPrice from starting overlapping fetch chains.
	/// </summary>
	bool fetchingShopData = false;
}
