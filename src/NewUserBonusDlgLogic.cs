/*
 * Controls the new-user bonus dialog. `Awake` caches the child buttons and labels under
 * NewUserBonusDlg, and `Start` fills the labels from local storage and the lobby configuration.
 * `Yes` reports an analytics event, triggers the bonus through the lobby controller and hides the
 * dialog. `No` reports a different event, clears the new_user_free_cnt inter-scene value and hides
 * the dialog.
 */
using UnityEngine;

public class NewUserBonusDlgLogic : MonoBehaviour {	
	UIButton yesButton;
	UIButton noButton;
	UILabel newuserCoinLebal;
	UILabel freeSpinLabel;
	UILabel collectCoinlabel;
	string strFreeSpin1 = "coins & ";
	string strFreeSpin2 = " free spins!";
	string strCollectCoinTime1 = "Collect Free Coin Bonus every ";
	string strCollectCoinTime2 = " minutes!";
	
	void Awake()
	{
		yesButton = transform.FindChild("NewUserBonusDlg/yes").GetComponent<UIButton>();
		noButton = transform.FindChild("NewUserBonusDlg/no").GetComponent<UIButton>();
		newuserCoinLebal = transform.FindChild("NewUserBonusDlg/money").GetComponent<UILabel>();
		freeSpinLabel = transform.FindChild("NewUserBonusDlg/text2").GetComponent<UILabel>();
		collectCoinlabel = transform.FindChild("NewUserBonusDlg/Collect").GetComponent<UILabel>();
	}
	void Start ()
	{
		var lobbyData = DataStoreAgent.Instance().GetLobbyData();
		// A missing new_user_coins entry shows "0"; the "#,##0" format adds thousands separators,
		// so 25000 shows as "25,000".
		newuserCoinLebal.text = LocalStorageHelper.GetMiscIntConf("new_user_coins").GetValueOrDefault().ToString("#,##0");
		// With newUserFreeSpin 10, this reads "coins & 10 free spins!", following the coin amount
		// shown in the money label.
		freeSpinLabel.text = strFreeSpin1 + lobbyData.lobbyGameConf.newUserFreeSpin + strFreeSpin2;
		// With intervalMin 15, this reads "Collect Free Coin Bonus every 15 minutes!".
		collectCoinlabel.text = strCollectCoinTime1 + lobbyData.freeChipsConf.intervalMin + strCollectCoinTime2;
	}
	
	void Update()
	{
	}
	
	public void Yes()
	{
		WebServiceClient.Instance().SendUserAnalysisToServer("clkNewUser_s3");
		LobbySceneCtrl.Instance().TriggerNewUserBonus();
		SetStatus(false);
	}
	
	public void No()
	{
		WebServiceClient.Instance().SendUserAnalysisToServer("clkNewUser_No");
		DataStoreAgent.Instance().ClearInterSceneParamInt("new_user_free_cnt");
		SetStatus(false);
	}

	/// <summary>
	/// Hiding deactivates the whole dialog object, and `GetStatus` reports the same `activeSelf`
	/// flag.
	/// </summary>
	public void SetStatus(bool st)
	{
		gameObject.SetActive(st);
	}
	
	public bool GetStatus()
	{
		return gameObject.activeSelf;
	}
}
