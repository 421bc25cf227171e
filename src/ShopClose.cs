/*
 * Button handler that logs the user's chip count to the server, then closes the shop singleton.
 */
using UnityEngine;

public class ShopClose : MonoBehaviour {
	public void Close() {
		Debug.Log ("shop close onclick");
		string buyLogStr = "ShopClose " + DataStoreAgent.Instance().getUserChip();
		WebServiceClient.Instance().SendUserAnalysisToServer(buyLogStr);

		ShopCtrl.Instance().Close();
	}
}
