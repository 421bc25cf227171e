/*
 * Fills one VIP level column's labels from a config item and toggles its highlight background.
 */
using UnityEngine;

public class VipItemUILogic : MonoBehaviour {
	[SerializeField]
	private UILabel _mulLabel;
	[SerializeField]
	private UILabel _dfsLabel;
	[SerializeField]
	private UILabel _fcblabel;
	[SerializeField]
	private UILabel _evprLabel;
	[SerializeField]
	private UILabel _expLabel;
	[SerializeField]
	private GameObject _vipBGFlag;

	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// Multiplier and collect bonus get an "x" prefix, the monthly bonus a "%" suffix, and exp
	/// "pts.", e.g. 500 becomes "500pts.".
	/// </summary>
	public void Show(VipLogic.VipConfigItem item) {
		_mulLabel.text = ("x" + item.mul.ToString ());
		_dfsLabel.text = item.dfs.ToString ();
		_fcblabel.text = "x" + item.fcb.ToString ();
		_evprLabel.text = item.evpr.ToString () + "%";
		_expLabel.text = item.exp.ToString () + "pts.";
	}

	public void SetVipBGFlag(bool isVisible)
	{
		_vipBGFlag.SetActive (isVisible);
	}
}
