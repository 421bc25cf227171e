//------------------------------
// 包括首充代金券和折扣代金券
//------------------------------
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Holds the shop's SKU list, prompt text and promo vouchers. Every key is optional, and no missing
/// key makes the load return false.
/// </summary>
public class ShopData : IJSONObj
{
	public List<SkuItemData> skus;
	public string prompt;
	public List<PromoItemData> promoItems;

	public Dictionary<string, object> ToJSONObj()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data["skus"] = JsonHelper.ToListOfObjs(skus);
		data ["prompt"] = prompt;

		return data;
	}
	
	public bool LoadFromJSONObj(Dictionary<string, object> objDict)
	{  
		if (objDict.ContainsKey("skus")) {
			{
			List<object> skusObj = objDict["skus"] as  List<object>;
			if (skusObj != null) skus = JsonHelper.LoadFromListOfObjs<SkuItemData>(skusObj);
			}
		}

		// The values of the "promos" dictionary are promo entries; its keys are not used. Each
		// entry is parsed here rather than by PromoItemData.LoadFromJSONObj.
		if (objDict.ContainsKey ("promos")) {
			Dictionary<string, object> promosObj = objDict ["promos"] as Dictionary<string, object>;
			promoItems = new List<PromoItemData> ();
			foreach (var key in promosObj.Keys) {
				var promo = promosObj [key] as Dictionary<string, object>;
				PromoItemData tmpData = new PromoItemData ();
				// If an id, skuId or freePercent key is missing, or an addChip or lifeTimeLimit
				// value is missing, the exception is caught and logged. Only that entry is
				// skipped. A missing addChip or lifeTimeLimit throws because the cast of a null
				// long? fails.
				try{
					tmpData.id = promo ["id"] as string;
					tmpData.skuId = promo ["skuId"] as string;
					long? addChip = Utilities.parseIntFromJsonDict (promo, "addChip");
					tmpData.addChip = (int)addChip;
					long? limit = Utilities.parseIntFromJsonDict (promo, "lifeTimeLimit");
					tmpData.lifeTimeLimit = (int)limit;
					tmpData.freePercent = promo ["freePercent"] as string;
					// expireTimeS counts seconds from now on the local clock. A value of 3600
					// gives an expiry one hour after loading, and a missing value gives 0, which
					// expires at load time.
					long? expireTimeS = Utilities.parseIntFromJsonDict (promo, "expireTimeS");
					tmpData.expireTime = DateTime.Now.AddSeconds ((double)expireTimeS.GetValueOrDefault());
					promoItems.Add(tmpData);
				}
				catch(Exception e){
					Debug.LogError("parse promo failed " + e.Message);
				}
			}
		}

		if (objDict.ContainsKey ("prompt")) prompt = objDict ["prompt"] as string;

		return true;
	}

}
