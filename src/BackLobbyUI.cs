using UnityEngine;
using Umeng;

public class BackLobbyUI : MonoBehaviour {

	public void Yes()
	{
		Umeng.Analytics.Event("BackLobbyYes");

		WebServiceClient.Instance().SendUserAnalysisToServer("clkBtnExitYes");
		
		if(SlotBase.Inst != null)
		{
			SlotBase.Inst.DoGoHome();
		}

	}
	public void No()
	{
		Umeng.Analytics.Event("BackLobbyNo");
		WebServiceClient.Instance().SendUserAnalysisToServer("clkBtnExitNO");
		Destroy(this.gameObject);
	}
}
