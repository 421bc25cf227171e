/*
 * Shows the monthly VIP welcome: the bonus earned from last month's stored token amount plus
 * today's daily free spins, or the days left until a claim when there is no bonus. The last
 * check-in date and token amount are kept in user extra config under VDD and VDK. Show closes
 * without displaying for a non-VIP, on a second visit the same day, when the stored date is in the
 * future, or on the first visit, which only starts tracking. OnClaim pays out, resets the token,
 * records the date and adds free spins.
 */
using UnityEngine;
using System;

public class VipWelcome : MonoBehaviour {
	public const string 	VIP_DATA_KEY = "VDK";
	public const string 	VIP_DATA_DATE = "VDD";
	
	public const string		DAY_LEFT = " days to claim.";
	
	private static GameObject _vipWelcomePrefab;
	public static VipWelcome _instance;

	[SerializeField]
	private UILabel _labelCoins;
	[SerializeField]
	private UILabel _labelInfoClaim;
	[SerializeField]
	private UILabel _labelFreeSpins;
	private long _BonusToken;
	private long _freeSpins;

	/// <summary>
	/// The instance is created inactive; Show activates it only when there is something to display.
	/// </summary>
	public static VipWelcome Instance {
		get {
			if (_instance != null) {
				return _instance;
			}
			if (_vipWelcomePrefab == null) {
				_vipWelcomePrefab = Resources.Load<GameObject> ("Prefabs/VIPWelcome");
			}
			var parent = FindObjectOfType<UIRoot> ();
			if (parent != null) {
				var newChild = NGUITools.AddChild (parent.gameObject, _vipWelcomePrefab);
				newChild.name = "VIPWelcome";
				_instance = newChild.GetComponent<VipWelcome> ();
				if (_instance == null) {
					_instance = newChild.AddComponent<VipWelcome> ();
				}
				newChild.SetActive(false);
			}
			return _instance;
		}
	}

	void Start () {
	}

	public bool IsShowing()
	{
		return gameObject.activeSelf;
	}

	public void Show() {
    	if (VipLogic.Instance.VipLevel <= 0) {
			Close ();
			return;
		}
		
		DateTime dtToday = DateTime.UtcNow;		
		DateTime dtLastMonth = dtToday.FirstDayOfPreviousMonth ();
		// Packs the date with the day in the low 8 bits, the month in the next 4 and the year
		// above, so shifting right by 8 leaves year << 4 | month.
		int dtNowInt = ((dtToday.Year << 12) | (dtToday.Month << 8) | dtToday.Day);
		// check-in date
		int? recordedDate = DataStoreAgent.Instance ().GetUserExtraConf (VIP_DATA_DATE);
		if (recordedDate.HasValue) {
			if (dtNowInt == recordedDate.Value) {
				Close();
				return;
			} else if (dtNowInt < recordedDate.Value) {
				DataStoreAgent.Instance ().SetUserExtraConfLong (VIP_DATA_KEY, 0);
				Close();
				return;
			}
		}  else {
			DataStoreAgent.Instance ().SetUserExtraConf (VIP_DATA_DATE, dtNowInt);
			DataStoreAgent.Instance ().SetUserExtraConfLong(VIP_DATA_KEY, 0);
			Close();
			return;
		}
		
		_BonusToken = 0;
		_freeSpins = 0;
		// calculate money
		long? recordedToken = DataStoreAgent.Instance().GetUserExtraConfLong(VIP_DATA_KEY);
		if (recordedToken.HasValue && recordedDate.HasValue) { // and then check date
			int monthDate = (dtLastMonth.Year << 4 | dtLastMonth.Month);
			// Only a check-in dated in the previous month counts; any other month, including the
			// current one, resets the token. E.g. 20000 tokens at a 5 percent monthly bonus give
			// 1000 coins.
			if ((recordedDate.Value >> 8) == monthDate) { // valid!
				if (recordedToken.Value > 0) 
					_BonusToken = (long)((double)recordedToken.Value * VipLogic.Instance.GetCurrentLevelMonthlyVipBonus() / 100);
			} else  DataStoreAgent.Instance().SetUserExtraConfLong(VIP_DATA_KEY, 0);
		}
		
		if (_BonusToken > 0) {
			_labelCoins.gameObject.SetActive (true);
			_labelCoins.text = _BonusToken.ToString ();
			_labelInfoClaim.gameObject.SetActive(false);
		} else {
			_BonusToken = 0;
			_labelCoins.gameObject.SetActive (false);
			
			DateTime dtDelta = dtToday.LastDayOfMonth().AddDays(1);
			TimeSpan tsMonth = dtDelta - dtToday;
			
			if (tsMonth.TotalDays > 0) {
				// Whole days until the day after the month's last day, rounded down, e.g. 2.6 days
				// shows "2 days to claim.".
				int days = (int)Math.Floor(tsMonth.TotalDays);
				_labelInfoClaim.text = (days.ToString() + DAY_LEFT);
			}
			
			_labelInfoClaim.gameObject.SetActive(true);
		}
		
		_freeSpins = VipLogic.Instance.GetCurrentLevelDailyFreeSpin();
		_labelFreeSpins.text = _freeSpins.ToString();
		
		gameObject.SetActive(true);
	}

	public void Close(){
		GameObject.Destroy (this.gameObject);
		_instance = null;
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// dt overrides the recorded claim date; without it, the current UTC time is used.
	/// </summary>
	public void OnClaim(DateTime? dt = null) {
		if (_BonusToken > 0) {
			DataStoreAgent.Instance().modifyUserChip(_BonusToken, true);
		}

		DateTime dtNow;
		if (dt.HasValue) {
			dtNow = dt.Value;
		} else {
			dtNow = DateTime.UtcNow;
		}
		
		DataStoreAgent.Instance().SetUserExtraConfLong(VIP_DATA_KEY, 0);
		
		int dtNowInt = ((dtNow.Year << 12) | (dtNow.Month << 8) | dtNow.Day);
		DataStoreAgent.Instance ().SetUserExtraConf (VIP_DATA_DATE, dtNowInt);
		
		// buy some freespins!
		if (_freeSpins > 0) {
			// New free spins are added to any positive saved count, e.g. 3 plus a saved 2 stores
			// 5.
			uint freecnt = (uint)_freeSpins;
			int? savedFreeCount = LocalStorageHelper.GetMiscIntConf("present_user_free_cnt");
			if (savedFreeCount.HasValue && savedFreeCount.Value > 0) {
				freecnt += (uint)savedFreeCount.Value;
			}
			LocalStorageHelper.UpdateMiscIntConf("present_user_free_cnt", (int)freecnt);
		}
		
		LobbySceneCtrl.Instance ().UpdateLobby ();
		LobbyManager.Instance().TweenMyChip ();
		Close ();
	}
}
