/*
 * Handles the two buttons of the rate dialog. Rating opens the store page and clears the stored
 * "rate_times" count, while closing lowers that count by one. Both buttons report analytics and
 * hide the dialog, destroying it a second later.
 */
using UnityEngine;

public class RateDlg : MonoBehaviour
{
	public void OnRate()
	{
        WebServiceClient.Instance().SendUserAnalysisToServer("clkRate");
        DALROVANAnalyticsKitBase.Instace().BeginLogEvent("rateDlgPopup_onRate");
        Application.OpenURL("market://details?id=com.dalrovan.pandora"); 

        LocalStorageHelper.UpdateMiscIntConf("rate_times", 0);

        gameObject.SetActive(false);
        GameObject.Destroy(gameObject, 1.0f);
	}
	
	public void OnClose()
	{
		WebServiceClient.Instance().SendUserAnalysisToServer("clkRateClose");
		DALROVANAnalyticsKitBase.Instace().BeginLogEvent("rateDlgPopup_onClose");

        UpdateRateTime();

        gameObject.SetActive(false);
        GameObject.Destroy(gameObject, 1.0f);
	}

    void UpdateRateTime()
    {
        // Nothing is written when no count is stored. A stored 3 becomes 2, and a stored 0 becomes
        // -1.
        int? time_left = LocalStorageHelper.GetMiscIntConf("rate_times");
        if (time_left != null) 
        {
            time_left = time_left - 1;
            LocalStorageHelper.UpdateMiscIntConf("rate_times", (int)time_left);
        }    
    }
}
