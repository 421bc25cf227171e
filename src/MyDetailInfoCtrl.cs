/*
 * Shows the local user's profile window with stats, chips, level, VIP badge, free spin limits, id,
 * name and picture. Awake binds the labels by their paths in the prefab and reads four counters
 * from DataStoreAgent. Start then fills the labels from DataStoreAgent, LocalStorageHelper,
 * VipLogic and DataManager. A static instance is created from the "MyDetailInfo" prefab on demand;
 * Show and ShowInGame collect close callbacks, and Close runs them before destroying the window
 * and dropping the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using DALROVAN.Data;
using UnityEngine.UI;

public class MyDetailInfoCtrl : MonoBehaviour 
{
	private DetailInfo _detail = new DetailInfo();

	private UILabel _idLabel;
	private UILabel _nameLabel;
	private UILabel _numberOfJackpotLabel;
	private UILabel _numberOfMegawinLabel;
	private UILabel _biggestWinLabel;
	private UILabel _totalWinOfThisWeekLabel;
	
	private UILabel _levelLabel;
	private UILabel _tokenLabel;
	private UITexture _iconUiTexture;
	private UISprite _vipSprite;

	private string _strFreeText = "* Daily limit of free spins usage: {0} ({1} for VIP)";
	private UILabel _freeCountInfolabel;
	private UILabel _freeCountLabel;

	void Awake()
	{
		// These paths must match the prefab's hierarchy; if a child is missing, FindChild returns
		// null and the GetComponent call throws.
		_iconUiTexture = transform.FindChild("dlg/MyInfo").GetComponent<UITexture>();
		_nameLabel = transform.FindChild("dlg/MyInfo/MyNameLabel").GetComponent<UILabel>();

		_numberOfJackpotLabel = transform.FindChild("dlg/biaodan/txt1/txt").GetComponent<UILabel>();
		_numberOfMegawinLabel = transform.FindChild("dlg/biaodan/txt2/txt").GetComponent<UILabel>();
		_biggestWinLabel = transform.FindChild("dlg/biaodan/txt3/txt").GetComponent<UILabel>();
		_totalWinOfThisWeekLabel = transform.FindChild("dlg/biaodan/txt4/txt").GetComponent<UILabel>();
		_tokenLabel = transform.FindChild("dlg/MyInfo/CoinImage/MyCashLabel").GetComponent<UILabel>();
		_levelLabel = transform.FindChild("dlg/MyInfo/Lv/MyCashLabel").GetComponent<UILabel>();
		_idLabel = transform.FindChild("dlg/ID").GetComponent<UILabel>();
		_freeCountInfolabel = transform.FindChild("dlg/biaodan/freetips").GetComponent<UILabel>();
		
		_freeCountLabel = transform.FindChild("dlg/biaodan/txt5/freeCountlabel").GetComponent<UILabel>();
		_vipSprite = transform.FindChild("dlg/MyInfo/vip").GetComponent<UISprite>();
		_detail._numberOfJackpot = getExtraData("numberOfJackpot");
		_detail._numberOfMegawin = getExtraData("numberOfMegawin");
		_detail._biggestWin = getExtraData("numberOfBiggestWin");
		_detail._totalWinOfThisWeek = getExtraData("numberOfTotalwinOfThisWeek");
	}

	int getExtraData(string key)
	{
		// A missing setting yields 0, so a counter with no stored value shows as 0.
		int? keydata = DataStoreAgent.Instance().GetUserExtraConf(key);
		if (keydata != null)
			return (int) keydata;
		else
			return 0;
	}
	
	void Start () 
	{
		// "#,##0" adds group separators and shows 0 for zero; for example, 1234567 becomes
		// 1,234,567 in a culture that groups with commas.
		_numberOfJackpotLabel.text = _detail._numberOfJackpot.ToString("#,##0");
		_numberOfMegawinLabel.text = _detail._numberOfMegawin.ToString("#,##0");
		_biggestWinLabel.text = _detail._biggestWin.ToString("#,##0");;
		_totalWinOfThisWeekLabel.text = _detail._totalWinOfThisWeek.ToString("#,##0");
		
		_tokenLabel.text = DataStoreAgent.Instance().getUserChip().ToString("#,##0");

		int? freecount = LocalStorageHelper.GetMiscIntConf("present_user_free_cnt");
		_freeCountLabel.text = freecount.GetValueOrDefault().ToString();

		if (VipLogic.Instance.VipLevel > 0)
		{
			_vipSprite.gameObject.SetActive(true);
			// The name is built from the level, so level 3 gives vip3a; at level 0 the sprite's
			// active state stays as it is in the prefab.
			_vipSprite.spriteName = "vip" + VipLogic.Instance.VipLevel.ToString() + "a";
		}else
		{
			_vipSprite.spriteName = "vip0a";
		}
		
		StringBuilder sb = new StringBuilder();
		LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
		// Without lobby config, the free spin tip keeps the prefab's text.
		if (lobbyData != null && lobbyData.lobbyGameConf!= null)
		{

			sb.AppendFormat(_strFreeText, lobbyData.lobbyGameConf.freeSpins,lobbyData.lobbyGameConf.vipFreeSpins);
			_freeCountInfolabel.text = sb.ToString();
		}
		long exp = DALROVAN.Data.DataManager.Instance.GetUserExp();
		var levelList = DALROVAN.Data.DataManager.Instance.GetLevelData(exp);
		long level = 1;
		// The first entry of the level data is shown; with no data the level defaults to 1.
		if (levelList != null && levelList.Count > 0)
			level = levelList[0];
		_levelLabel.text = level.ToString("#,##0");
		
		_idLabel.text = "ID : " + DataStoreAgent.Instance().GetLocalUserData().shortId;
		
		_nameLabel.text = DataStoreAgent.Instance().name;
		DataStoreAgent.Instance().UpdateUserPic(_iconUiTexture, DataStoreAgent.Instance().userPicID);
	}
	
	//---------------------------------------------------------------
	static MyDetailInfoCtrl _instance;
	
	private List<System.Action> _onClose;
	/// <summary>
	/// Lets callers check for an open window without Instance() creating one.
	/// </summary>
	public static bool hasInstance()
	{
		return null != _instance;
	}
	
	public static MyDetailInfoCtrl Instance() 
	{
		if(null == _instance)
		{
			var go = PrefebFactory.CreateInRoot("MyDetailInfo");
			_instance = go.GetComponent<MyDetailInfoCtrl>();
		}
		return _instance;
	}
	public void ShowInGame(System.Action onClose = null)
	{
		gameObject.SetActive(true);
		// In game the window is scaled three times larger than in Show.
		gameObject.transform.localScale = Vector3.one*3;
		if(null == _onClose)
		{
			_onClose = new List<System.Action>();
		}
		// Each call adds its callback, including null, so repeated shows queue several callbacks
		// that all run on Close.
		_onClose.Add(onClose);
	}
	public bool IsShowing() {return gameObject.activeSelf;}
	
	public void Show(System.Action onClose)
	{
		gameObject.SetActive(true);
		if(null == _onClose)
		{
			_onClose = new List<System.Action>();
		}
		_onClose.Add(onClose);
	}
	
	public void Close()
	{
		if(null != _onClose)
		{
			// Callbacks run in the order they were added, nulls are skipped, and all of this
			// happens before the window is hidden.
			foreach(var onClose in _onClose)
			{
				if(null != onClose)
				{
					onClose();
				}
			}
			_onClose = null;
		}

		gameObject.SetActive(false);
		// The instance is dropped before Destroy, so the next Instance() builds a new window even
		// within the same frame.
		_instance = null;
		Destroy (gameObject);
	}
}
