/*
 * Shows the VIP detail dialog: a progress bar toward the next level, a sentence naming the current
 * level and the points still needed, and one column per configured level with the current one
 * highlighted. All values come from VipLogic. Show reads the config list first because the
 * progress and info steps look up the next level's threshold in it. The dialog is a lazily created
 * singleton under UIRoot that Close destroys.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class VIPDialogUI : MonoBehaviour {
	[SerializeField]
	private UILabel _vipInfoLabel;
	[SerializeField]
	private UILabel _vipProcessLabel;
	[SerializeField]
	private GameObject _vipColumnsRoot;
	[SerializeField]
	private UISlider _vipProcess;

	private List<VipLogic.VipConfigItem> _vipConfigList;

	public static VIPDialogUI _instance;
	private static GameObject _vipBoardPrefab;
	private string _strVipInfo;
	private string _strVipInfo1 = "Current Level: ";
	private string _strVipInfo2 = ", # Points to VIP ";
	private string[] _strVipLevel = {"not VIP", "VIP "};

	[SerializeField]
	private int _vipLevel;

	[SerializeField]
	private int _nextVipLevelExp;
	
	[SerializeField]
	private int _vipPoint;

	/// <summary>
	/// Returns null when the scene has no UIRoot; otherwise the prefab is loaded once and
	/// instantiated.
	/// </summary>
	public static VIPDialogUI Instance {
		get {
			if (_instance != null) {
				return _instance;
			}
			if (_vipBoardPrefab == null) {
				_vipBoardPrefab = Resources.Load<GameObject> ("Prefabs/VIPDetailInfo");
			}
			var parent = FindObjectOfType<UIRoot>();
			if (parent != null)
			{
				var newChild = NGUITools.AddChild(parent.gameObject, _vipBoardPrefab);
				newChild.name = "VIPDialogUI";
				_instance = newChild.GetComponent<VIPDialogUI>();
				if (_instance == null)
				{
					_instance = newChild.AddComponent<VIPDialogUI>();
				}
			}
			return _instance;
		}
	}

	public bool IsShowing()
	{
		return gameObject.activeSelf;
	}

	public void Show() {
		_vipConfigList = VipLogic.Instance.GetAllVipItemsList;
		SetVipProgress ();
		SetVipInfo ();
		InitVipConfig ();
	}

	private void SetVipProgress()
	{
		_vipLevel = VipLogic.Instance.VipLevel;
		_vipPoint = VipLogic.Instance.VipPoint;

		_nextVipLevelExp = GetNextLevelExp ();
		_vipProcessLabel.text = _vipPoint.ToString () + "/" + _nextVipLevelExp;
		// Cast to float so that, for example, 250 points toward 500 gives a slider value of 0.5
		// rather than integer 0.
		_vipProcess.value = (float)_vipPoint / (float)_nextVipLevelExp;

	}

	private void SetVipInfo()
	{
		_vipLevel = VipLogic.Instance.VipLevel;
		_vipPoint = VipLogic.Instance.VipPoint;
		
		_nextVipLevelExp = GetNextLevelExp ();
		
		if (_vipLevel == 0) {
			_strVipInfo = _strVipInfo1 + _strVipLevel [0] + _strVipInfo2;
		} else {
			_strVipInfo = _strVipInfo1 + _strVipLevel [1] + _vipLevel + _strVipInfo2;
		}

		int deltaExp = _nextVipLevelExp - _vipPoint;
		int nextLevel = _vipLevel + 1;

		// The "#" placeholder takes the missing points; e.g. level 0, 250 points and threshold 500
		// give "Current Level: not VIP, 250 Points to VIP 1".
		_vipInfoLabel.text = _strVipInfo.Replace("#", deltaExp.ToString ()) + nextLevel.ToString ();
	}

	/// <summary>
	/// Returns the exp of the entry after the current level's, clamped to the last entry, so at the
	/// top level its own exp is returned; an unknown level falls back to the first entry's exp.
	/// </summary>
	private int GetNextLevelExp() 
	{
		for (int i = 0; i < _vipConfigList.Count; ++i) {
			if (_vipLevel == _vipConfigList[i].level) {
				int next = System.Math.Min(i + 1, _vipConfigList.Count - 1);
				Debug.Log("GetNextLevelExp, level: " + _vipLevel + " nextLevel: " + _vipConfigList[next].level);
				return _vipConfigList[next].exp;
			}
		}
		return _vipConfigList[0].exp;
	}

	private void InitVipConfig() {
		Transform itemTrans;
		int i = 0;
		for(int j = 0;j < _vipConfigList.Count; j++)
		{
			i = _vipConfigList[j].level;
			// Columns are matched by child name, e.g. level 2 looks for "vip2"; levels without
			// such a child are skipped.
			itemTrans = _vipColumnsRoot.transform.FindChild ("vip" + i.ToString ());
			if (itemTrans != null) {
				VipItemUILogic vipItemLog = itemTrans.GetComponent<VipItemUILogic> ();
				if (vipItemLog != null) {
					vipItemLog.Show(_vipConfigList[j]);
					if (i == _vipLevel) {
						vipItemLog.SetVipBGFlag(true);
					} else {
						vipItemLog.SetVipBGFlag(false);
					}
				}
			}
		}
	}

	public void Close(){
		GameObject.Destroy (this.gameObject);
		_instance = null;
		Resources.UnloadUnusedAssets ();
	}

	public void OnVipBuy()
	{
		// The dialog closes before the shop opens, and the shop and the analytics event only fire
		// when the shop is not already showing.
		Close();
		if (!ShopCtrl.Instance().IsShowing())
		{
			ShopCtrl.Instance().Show(delegate() {}, "vipDlg");
			DALROVANAnalyticsKitBase.Instace().LogEvent("open_shop", 
			                                        new Dictionary<string, string>(){
				{"from", "vipbuy"}
			});
		}
	}

	public void OnVipMoreWebLink()
	{
		string url = URLs.getFullURL("/vip/");
		Application.OpenURL(url);
	}


}
