/*
 * Lobby tile for a purchasable promotion. SetData stores the promo item, its expiry and its
 * texture. Update redraws a countdown to the expiry every frame. A click buys the item's SKU, and
 * a non-negative result clears promo data and refreshes the lobby. The status and EndTime setters
 * raise a dirty flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LobbyItemPromo : LobbyItemBase
{
    private UILabel 	downCountLabel; 
    private UITexture 	bgTex;
	private UIButtonScale buttonScale;
	private PayoutCoinsControllerLobby payout;
	private bool dirty=false;
	LobbyItemPromoStatus _status;
	public LobbyItemPromoStatus status 
	{
		get{return _status;}
		set{
			_status=value;
			dirty=true;
		}
	}
	protected override void Awake ()
	{
		type = LobbyItemType.Promo;
		status = LobbyItemPromoStatus.DownCount;	
		downCountLabel = transform.FindChild("downCountLabel").GetComponent<UILabel>();
		bgTex = GetComponent<UITexture>();
	}
	
	System.DateTime _endTime;
	public System.DateTime EndTime 
	{
		get{return _endTime;}
		set{
			_endTime = value;
			dirty = true;
		}
	}

    
	void Update () 
	{
        try
        {
            // ToUniversalTime treats an Unspecified DateTime as local time before the subtraction.
            System.TimeSpan dt = EndTime.ToUniversalTime() - System.DateTime.UtcNow;
            // Once the promo has expired, the label keeps its last text.
            if (dt.TotalHours < 0) return;
            // TotalHours folds days into hours, so 1 day 2 h 5 min 7 s shows "26:05:07". Anything
            // over 100 hours shows the fixed capped text.
            if (dt.TotalHours > 100)
            {
                downCountLabel.text = "99+:59:59";
            }
            else
            {
                String hour = Mathf.FloorToInt((float)dt.TotalHours).ToString("D2");
                downCountLabel.text = hour + ":" + dt.Minutes.ToString("D2") + ":" + dt.Seconds.ToString("D2");
            }
        } catch(Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
	
	bool ignoreClick = false;
    private void OnClick()
    {
        // Blocks repeat taps until the purchase callback runs. The callback clears the block for
        // any amount, including a negative one.
        if (ignoreClick) return;
        ignoreClick = true;
        PurchaseManager.Instance().Buy(data.skuId, (amount) => {
            ignoreClick = false;
            if(amount >= 0)
            {
                DataStoreAgent.Instance().ClearPromoData();
                LobbySceneCtrl.Instance().UpdateLobby();
            }
        }, null);
        // Both events are logged for each accepted click, before the purchase result is known.
        DALROVANAnalyticsKitBase.Instace().LogEvent("promo_click_buy", new Dictionary<string, string>() { { "from", "lobby_item" } });
        DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", new Dictionary<string, string>() { { "sku", data.skuId }, { "from", "promo_item" }});
    }
	
    private PromoItemData data;
    /// <summary>
    /// Must run before any click, since OnClick reads data.skuId. The tile texture is the promo's
    /// path with "_x" appended.
    /// </summary>
    public void SetData(PromoItemData d)
    {
        data = d;
		EndTime = d.expireTime;
        UITexture tex = GetComponent<UITexture>();
        tex.mainTexture = (Texture)Resources.Load<Texture2D>(PromoModalLogic.getTexPath(d.id) + "_x");
    }
}
