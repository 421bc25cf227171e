/*
 * Shows how many daily free-coin collections are left, read from local storage. Inst loads the
 * dialog prefab under the scene's UIRoot at triple scale and caches it. Collecting uses one count,
 * adds 2000 chips, broadcasts the cash animation and destroys the dialog half a second later.
 */
using UnityEngine;

public class DailyFreeCoinsDlg : MonoBehaviour
{
	private UILabel remainTimes;
	void Awake()
	{
		Transform tf = this.transform.FindChild ("NewUserBonusDlg/text2");
		remainTimes = tf.gameObject.GetComponent<UILabel>();
		remainTimes.text = LocalStorageHelper.GetMiscIntConf ("daily_free_coins_count").GetValueOrDefault().ToString();
	}
	
	private static DailyFreeCoinsDlg _instance;
    public static DailyFreeCoinsDlg Inst
    {
		get {
	        // A destroyed dialog compares equal to null under Unity's overloaded check, so the
	        // next access loads a new copy. The getter returns null when the scene has no UIRoot.
	        if(null == _instance)
			{
				UIRoot tf = FindObjectOfType<UIRoot>();
				if(tf != null)
				{
					GameObject gb1 = Resources.Load<GameObject>("Prefabs/dailyFreeCoinsDlg");
					GameObject errorObj = NGUITools.AddChild (tf.gameObject, gb1);
					errorObj.transform.localScale = errorObj.transform.localScale * 3;
					_instance = errorObj.GetComponent<DailyFreeCoinsDlg>();
				}	        
			}
	        
	        return _instance;
		}
    }
	
	public bool IsShowing()
	{
		// Besides answering, this schedules the dialog's destruction when no counts remain.
		if (LocalStorageHelper.GetMiscIntConf ("daily_free_coins_count").GetValueOrDefault() > 0)
			return true;
		
		Destroy(this.gameObject, 0.5f);
		return false;
	}
	
	public void Show()
	{
		if (this.gameObject.activeInHierarchy)
			return;
		
		this.gameObject.SetActive(true);
	}
	
    public void OnBtnCollect()
    {
        int times = LocalStorageHelper.GetMiscIntConf("daily_free_coins_count").GetValueOrDefault();
		// A missing count defaults to 0, so no reward is given, but the dialog still closes.
		if (times >= 1)
		{
			times -= 1;
			LocalStorageHelper.UpdateMiscIntConf ("daily_free_coins_count", times);
			DataStoreAgent.Instance().modifyUserChip(2000L, true);
			Messenger.Broadcast<long> ("PLUS_MYCASH_ANIMATION", 2000L);
		}

		Destroy(this.gameObject, 0.5f);
    }
}
