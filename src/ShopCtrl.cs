/*
 * Singleton shop dialog, built from the "ShopPrefab" prefab on the first Instance call. Awake
 * caches six item slots. Start scales the dialog to the screen aspect and asks PurchaseManager for
 * priced shop data; the callback only stores the data and sets a dirty flag. The next Update fills
 * the slots, revealing each one after a growing delay. Close runs the queued callbacks, cancels
 * the data request, destroys the dialog and asks the data store to show a promo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopCtrl : MonoBehaviour {
	/// <summary>
	/// Aspects below this shrink the dialog. For example, 1.5 / 1.778 gives a scale of about 0.84;
	/// wider screens are capped at 1.
	/// </summary>
	const float acceptableUIAspectMin = 1.778f;
	/// <summary>
	/// Must match the children "dlg/shopItem0" to "dlg/shopItem5" found in Awake.
	/// </summary>
	const int ITEM_CNT = 6;
	const int RETRY_CNT = 3;
	private static ShopCtrl _ins;
	
	private Transform freebgTran;
	private Transform vipbgTran;
	private UILabel upperPrompt;
	private UISprite loadingSprite;
	private ShopData shopData;
	private ShopItemLogic[] items;
	private bool dirty;
	private List<Action> _onClose;
	public float showAnimInterval;
	
	/// <summary>
	/// Lets callers check for an open shop without Instance creating one.
	/// </summary>
	public static bool hasInstance()
	{
		return null != _ins;
	}
	
	public static ShopCtrl Instance() {
		if (null != _ins)
			return _ins;
		
		GameObject obj = PrefebFactory.CreateInRoot("ShopPrefab");
		_ins = obj.GetComponent<ShopCtrl>();

		return _ins;
	}
	
	void Awake() {
		freebgTran = transform.FindChild("dlg/freebg");
		vipbgTran = transform.FindChild("dlg/vipbg");
		loadingSprite = transform.FindChild("dlg/loadingSprite").GetComponent<UISprite>();
		upperPrompt = transform.FindChild("dlg/upperPrompt").GetComponent<UILabel>();
		items = new ShopItemLogic[ITEM_CNT];
		for (int i = 0; i < ITEM_CNT; i++) {
			items[i] = transform.FindChild("dlg/shopItem" + i).GetComponent<ShopItemLogic>();
		}
	}
	
	void Start() {
		float a = HUD.getActiveUIAspect();
		float scale = a / acceptableUIAspectMin;
		if (scale > 1.0f)
			scale = 1.0f;
		transform.localScale = Vector3.one * scale;
		
		// In scenes other than Lobby and WheelGame, the 3x factor is combined with the aspect
		// scale.
		if ("Lobby" != Application.loadedLevelName && "WheelGame" != Application.loadedLevelName)
			transform.localScale = Vector3.one * 3.0f * scale;
		
		// The callback only stores the result; Update builds the view on the next frame.
		PurchaseManager.Instance().GetShopDataWithPrice((ShopData res) => {
			shopData = res;
			dirty = true;
		});
	}
	
	void Update() {
		if (shopData != null && dirty) {
			populateItemsView();
			upperPrompt.text = shopData.prompt;
			dirty = false;
		}
	}
	
	/// <summary>
	/// Only the loading sprite follows st; both backgrounds are always turned on.
	/// </summary>
	void setLoadingActive(bool st) {
		loadingSprite.gameObject.SetActive(st);
		freebgTran.gameObject.SetActive(true);
		vipbgTran.gameObject.SetActive(true);
	}

	public void SetBuyButtonsStatus(bool st) {
		foreach (ShopItemLogic item in items) {
			item.SetButtonStatus(st);
		}
	}
	
	void delayShowHelper(ShopItemLogic item, float delay) {
		StartCoroutine(Utilities.DelayAction(delay, () => {
			item.gameObject.SetActive(true);
		}));
	}
	
	/// <summary>
	/// With 4 SKUs, slots 0 to 3 get data and appear at 0, 1, 2 and 3 times showAnimInterval, and
	/// slots 4 and 5 are hidden.
	/// </summary>
	void populateItemsView() {
		if (shopData == null || shopData.skus == null) return;
		
		setLoadingActive(false);
		for (int i = 0; i < ITEM_CNT; i++) {
			GameObject item = items[i].gameObject;
			if (i < shopData.skus.Count) {
				ShopItemLogic logic = items[i];
				logic.SetData(shopData.skus[i]);
				// Slots become active only after SetData, so each ShopItemLogic.Start already has
				// its SKU.
				delayShowHelper(logic, showAnimInterval * i);
			} else {
				item.SetActive(false);
			}
		}
	}
	
	public bool IsShowing()
	{
		return  gameObject.activeSelf;
	}
	
	public void Show(Action onClose, string from) {
		//record for daily money flow.
		string logStr = string.Format("ShopShow from {0} coin {1}", from, DataStoreAgent.Instance().getUserChip());
		WebServiceClient.Instance().SendUserAnalysisToServer(logStr);
		gameObject.SetActive(true);
		if (null == _onClose)
			_onClose = new List<Action> ();
		_onClose.Add (onClose);
	}
	
	public void Close() {
		//record for daily money flow.
		string logStr = "ShopClose coin " + DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(logStr);
		if (null != _onClose) {
			foreach (Action f in _onClose)
				f ();
			_onClose = null;
		}
		// Stops the price request started in Start, since this object is about to be destroyed.
		PurchaseManager.Instance().CancelGetShopData();
		gameObject.SetActive(false);
		_ins = null;
		Destroy(gameObject);
		// Runs after the shop is destroyed, with "close_shop" as the reason.
		DataStoreAgent.Instance().ShowPromo("close_shop");
	}
}
