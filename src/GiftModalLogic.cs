/*
 * Shows one gift offer as a modal, counts down to its end time and runs the purchase. Inst builds
 * a single instance from the "GiftModal" prefab on first use, and Show then binds the gift data
 * and close callbacks and activates it. Each frame Update refreshes the countdown, and it closes
 * or destroys the modal when the offer ends, the gift is missing or the wheel scene is loaded. Buy
 * blocks repeat taps, hands the SKU to the purchase manager and, on success, counts the purchase,
 * refreshes coins and closes. Close fires every registered callback once, clears the static
 * instance and destroys the object.
 */
using U_UnityEngine = UnityEngine;

using H_System = System;
using H_System_Reflection = System.Reflection;

using H_UnityEngine_SceneManagement_SceneManager = global::UnityEngine.SceneManagement.SceneManager;

using H_System_Collections_Generic_List_TYPE = global::System.Collections.Generic.List<global::System.Action>;

using H_System_UInt32 = global::System.UInt32;

public class GiftModalLogic : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Collects callbacks across Show calls. Close invokes each one once and then drops the list.
    /// </summary>
    H_System.Collections.Generic.List<System.Action> _onClose;
    public UnityEngine.Texture2D _gifTex;
    private static GiftModalLogic _instance;
    public static GiftModalLogic Inst()
    {
        if (null != _instance)
            return _instance;

        // Close clears the static reference, so after a close the next call builds a fresh prefab
        // copy instead of returning a destroyed one.
        UnityEngine.GameObject go = PrefebFactory.CreateInRoot("GiftModal");
        _instance = go.GetComponent<GiftModalLogic>();
        return _instance;
    }

    UIButton buyButton;
    UILabel downCountLabel;
    /// <summary>
    /// Set while a purchase is pending, so further taps on buy are ignored until the purchase
    /// callback runs.
    /// </summary>
    bool ignoreClick;

    void Awake()
    {
        downCountLabel = (transform.FindChild("dlg/downCountLabel")).GetComponent<UILabel>();
        buyButton = (transform.FindChild("dlg/buy")).GetComponent<UIButton>();
        EventDelegate.Add(buyButton.onClick, Buy);
    }

    // Use this for initialization
    void Start()
    {

    }

    GiftItemData _gid;

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the modal never stays open once the wheel scene is loaded.
        if ("WheelGame" == UnityEngine.Application.loadedLevelName)
        {
            Close();
        }


        if (null != _gid)
        {
            try
            {

                if (null != _gid.endTime && string.Empty != _gid.endTime)
                {
                    // The end time is read as local time in this exact format and converted to UTC
                    // before subtracting. A malformed string throws, and the catch below logs it
                    // every frame.
                    H_System.DateTime dt = H_System.DateTime.ParseExact(_gid.endTime, "yyyy-MM-dd HH:mm:ss", null);
                    H_System.TimeSpan ts = dt.ToUniversalTime() - H_System.DateTime.UtcNow;
                    // Once the end time has passed, the modal destroys itself.
                    if (ts.TotalHours < 0)
                    {
                        UnityEngine.Object.Destroy(gameObject);
                        return;
                    }

                    string TotalHours = "99+";

                    string H;
                    // More than 100 hours left shows the fixed text 99+:59:59. Otherwise hours are
                    // floored and zero-padded, so 2 h 5 min 7 s left gives 02:05:07.
                    if (ts.TotalHours > 100)
                        downCountLabel.text = TotalHours + ":59:59";
                    else
                    {
                        H = UnityEngine.Mathf.FloorToInt((float)ts.TotalHours).ToString("D2");
                        downCountLabel.text = H + ":" + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
                    }
                }
            }
            catch (H_System.Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
            }

        }
        else
            Close();
    }

    public void Buy()
    {
        if (null == _gid)
            return;

        if (ignoreClick)
            return;

        string analysis = "GiftBuy1 " + _gid.name + " " + _gid.sku + " " + _gid.maxBuy + " " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(analysis);

        ignoreClick = true;
        // The callback receives the credited amount. A negative amount counts as a failed
        // purchase: the button works again, but the modal stays open.
        PurchaseManager.Instance().Buy(_gid.sku, (long amount) =>
        {
            ignoreClick = false;
            string analysis2 = "GiftBuy2 " + _gid.name + " " + _gid.sku + " " + _gid.maxBuy + " " + DataStoreAgent.Instance().getUserChip() + " "  + amount;
            WebServiceClient.Instance().SendUserAnalysisToServer(analysis2);

            if (amount >= 0)
            {
                // The purchase count for each gift is stored under a key built from the gift id. A
                // missing or non-positive stored value counts as zero, so a stored 2 becomes 3.
                string key = "activity_gift_" + _gid.id;
                int boughtTimes = 0;
                H_System.Nullable<int> oi = DataStoreAgent.Instance().GetUserExtraConf(key);
                if (oi.HasValue && oi.Value > 0)
                    boughtTimes = oi.Value;
                boughtTimes++;
                DataStoreAgent.Instance().SetUserExtraConf(key, boughtTimes);

                // The lobby redraws and tweens its chip display. Other scenes report the coins to
                // the slot and broadcast the amount for the cash animation.
                if ("Lobby" == UnityEngine.Application.loadedLevelName)
                {
                    LobbySceneCtrl.Instance().UpdateLobby();
                    LobbyManager.Instance().TweenMyChip();
                }
                else
                {
                    SlotBase.Inst.SendPurchasedCoins();
                    Messenger.Broadcast<long>("PLUS_MYCASH_ANIMATION", amount);
                }

                Close();
            }
        }, _gid.bonusList);

        // These events fire as soon as buying starts, not when the purchase completes.
        DALROVANAnalyticsKitBase.Instace().LogEvent("gift_click_buy", new System.Collections.Generic.Dictionary<string, string> { { "from", "modal" } });
        DALROVANAnalyticsKitBase.Instace().LogEvent("buy_item", new System.Collections.Generic.Dictionary<string, string> { { "sku", _gid.sku }, { "from", "gift_modal" } });
    }
    public bool IsShowing()
    {
        return this.gameObject.activeInHierarchy;
    }
    /// <summary>
    /// Each call adds another close callback. The gift data is replaced only when the id differs,
    /// so a new object with the same id leaves the old data in place.
    /// </summary>
    public void Show(GiftItemData gid, System.Action onClose)
    {
        if (null == _onClose)
            _onClose = new H_System_Collections_Generic_List_TYPE();
        _onClose.Add(onClose);

        if (null == _gid || gid.id != _gid.id)
            _gid = gid;

        if ("Lobby" != UnityEngine.Application.loadedLevelName)
        {
            gameObject.transform.localScale = UnityEngine.Vector3.one * 3f;
        }

        // The countdown label is shown only when the gift has a non-empty end time.
        downCountLabel = (transform.FindChild("dlg/downCountLabel")).GetComponent<UILabel>();
        if (null != gid.endTime && string.Empty != gid.endTime)
            downCountLabel.gameObject.SetActive(true);
        else
            downCountLabel.gameObject.SetActive(false);

        UnityEngine.GameObject loadingObj = (transform.FindChild("dlg/loading")).gameObject;
        loadingObj.SetActive(false);
        gameObject.SetActive(true);
    }
    public void Close()
    {
        if (null != _gid)
        {
            string analysis = "GiftClose " + _gid.name + " " + _gid.sku + " " + _gid.maxBuy + " " + DataStoreAgent.Instance().getUserChip();
            WebServiceClient.Instance().SendUserAnalysisToServer(analysis);
        }

        if (null != _onClose)
        {
            // Callbacks run before the object is destroyed. Clearing the list keeps a repeated
            // Close from running them twice.
            foreach (System.Action f in _onClose)
                f();
            _onClose = null;
        }

        gameObject.SetActive(false);
        _instance = null;
        UnityEngine.Object.Destroy(gameObject);
    }

    public void SetBgImage(UnityEngine.Texture2D tex2d)
    {
        // use UITexture
        UITexture tex = (transform.FindChild("dlg/bgSprite")).GetComponent<UITexture>();
        // The texture is reassigned only when it changes, and _gifTex keeps the last one set.
        if (tex.mainTexture != tex2d)
        {
            tex.mainTexture = tex2d;
            _gifTex = tex2d;
        }
    }
}
