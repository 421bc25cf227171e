/*
 * Keeps the in-game VIP badge up to date and opens the detail window on click.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyInfo : MonoBehaviour
{
	[SerializeField] UISprite _vipSprite;
	private int _vipLevel;
	void Update () 
	{
		if (_vipLevel != VipLogic.Instance.VipLevel)
		{
			_vipLevel = VipLogic.Instance.VipLevel;
			// The sprite changes only when the new level is above 0; a drop to 0 leaves it as it
			// was.
			if (VipLogic.Instance.VipLevel > 0)
			{
				_vipSprite.spriteName = "l_vip";
			}
		}
	}
	
	public void MyInfoOnClick()
	{
		// A click while the window is already open does nothing.
		if (MyDetailInfoCtrl.Instance().IsShowing())
			return;
		MyDetailInfoCtrl.Instance().ShowInGame(()=>{});
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("from", "game");
		DALROVANAnalyticsKitBase.Instace().LogEvent("open_myinfo", eventParams);
	}
}
