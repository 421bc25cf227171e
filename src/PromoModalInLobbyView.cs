/*
 * Shows one promo panel at a time from a fixed array of panel objects, with a dot sprite at the
 * same index marking the visible one. Start loads the promo list from the data store and turns on
 * panel 0. The first Update gives promo entry 0 to that panel's item component. UpdatePromoMove
 * and PromoLogic step the shared index with wraparound, and PromoShowItem swaps the active panel
 * and the dot sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromoModalInLobbyView : MonoBehaviour {


	/// <summary>
	/// Filled in Start; only entry 0 is handed to a panel, in Update.
	/// </summary>
	private List<PromoItemData> promoItems;

	public GameObject [] _promoItems;
	public GameObject _welcomeIcon;
	public GameObject _lastPromoGO;
	public UISprite[ ] _pointTex;
	private UISprite _lastPoint;
	
	
	/// <summary>
	/// Index into both _promoItems and _pointTex, so _pointTex needs at least as many entries as
	/// _promoItems.
	/// </summary>
	private int _lastGOIndex;
	private string pointNormal = "normal";
	private string pointPressed = "pressed";

	private int intervalSecond = 10;
	private float _lastTime;
	
	private bool isSetPromoData;

	// Use this for initialization
	void Start () {
		promoItems = DataStoreAgent.Instance().GetPromoItemsData(); 
		_lastPromoGO = _promoItems[0];
		_lastPromoGO.SetActive(true);

	}

	// Update is called once per frame
	void Update () {
		

		// Runs on the first frame only; the flag stops later frames from resetting the panel's
		// data.
		if (!isSetPromoData) {
			PromoModalInLobbyItem itemO = _promoItems [0].GetComponent<PromoModalInLobbyItem>();
			itemO.SetData (promoItems [0]);
			itemO.viewInst = this;
			isSetPromoData = true;
		}
	}



	void PromoLogic () {

		// Advances with wraparound; with 3 panels the index goes 0, 1, 2, 0.
		if (_lastGOIndex >=  (_promoItems.Length-1)) {
			_lastGOIndex = 0;
		
		}else{
			_lastGOIndex ++;
		}
	
		PromoShowItem ();
	}


	

	void PromoShowItem () {
	
		GameObject lastItem = _promoItems[_lastGOIndex];
		UISprite lastPointTmp = _pointTex[_lastGOIndex];
		lastPointTmp.spriteName = pointPressed;
		// _lastPoint is null on the first call, so there is no previous dot to reset.
		if (_lastPoint != null)
			_lastPoint.spriteName = pointNormal;

		// _lastPromoGO starts as panel 0 from Start, so Start must run before the first switch.
		_lastPromoGO .SetActive (false);
		lastItem.SetActive (true);
		_lastPromoGO = lastItem;

		_lastPoint = lastPointTmp;
	}

	public void UpdatePromoMove (bool isLeft) {
		int tmpIndex = 0;

		// Left moves forward. With 3 panels at index 0, a right move gives -1, which wraps to 2.
		if (isLeft) {
			tmpIndex = 1; 
		}else{
			tmpIndex = -1;
		}

			
		_lastGOIndex += tmpIndex;
		if (_lastGOIndex < 0) {
			_lastGOIndex = _promoItems.Length-1;

		}else if (_lastGOIndex >(_promoItems.Length-1)) {
			_lastGOIndex = 0;
		}
		PromoShowItem ();

	}




}
