/*
 * Keeps achievement definitions and the player's per-achievement progress, and turns game events
 * into tier unlocks. Init loads definitions from the local "ach" config. InitUserAchieves loads
 * server status, and SyncLocalAch then overlays any batch that was never confirmed. Events
 * broadcast on the two Messenger keys update the progress value of each achievement whose cid
 * matches. UpdateAchStar raises the tier and shows a popup when a threshold is passed. A repeating
 * timer gathers the changed records, saves them under "achlist" and uploads them; a failed upload
 * flags them again for the next round. The first Instance access registers the listeners, starts
 * that timer and checks the server for a newer definition file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameAchievement : MonoBehaviour {
	public const string ACH_FILE_NAME = "ach";
	public const string ACH_KEY_CALL_BACK = "ach_callback";
	public const string ACH_KEY_CALL_BACK_WITH_SLOT = "ach_callback_with_slot";
	/// <summary>
	/// Condition type ids; each is compared with a definition's cid after parsing it as an int.
	/// </summary>
	public const int InviteFriends = 0;
	public const int LoginDays = 1;
	public const int PlayerLevel = 2;
	public const int PlayerCoin = 3;
	public const int PlayerWins = 4;

	public const int PlayerSpins = 5;
	public const int Player5Kind = 6;
	public const int PlayerBigWins = 7;
	public const int PlayerMegaWins = 8;
	public const int PlayerJackpots = 9;
	public const int SlotWinLineNum = 10;
	public const int FruitFiestaWheel = 11;
	public const int LuckyVegasDond = 12;
	public const int PirateMermaid = 13;
	public const int CandyMagicMinigame = 14;
	public const int Clasic7Wheel = 15;
	public const int ForestTreasure = 16;
	public const int GreekMythsAphrodite = 17;
	public const int FruitFiestaGift = 18;
	public const int LuckyVegasLighten = 19;
	public const int PirateTreasure = 20;
	public const int VipLevelAchType = 21;
	public const int CollectCoins = 22;
	public const int ContinueSpinWin = 23;
	private Vector3 _scaleInGame = new Vector3(3f,3f,1f);
	/// <summary>
	/// Period in seconds of the repeating upload scheduled in AddMessageListener.
	/// </summary>
	private int _syncAchInterval = 50;//单位秒

	#region save local
	private string version = "0";
	public class AchivementItem
	{
		public string slotID;
		public string name;
		public string desc;
		public string cond_id;
		public string conds;
		public string coins;
		public string free;
		
	}
	
	public class AchieveStatusItem
	{
		/// <summary>
		/// Status 0 means a tier has been reached but its reward has not been claimed; the row
		/// logic writes 1 after a claim.
		/// </summary>
		public const int STATUS_TAP_TO_COMPLETE = 0;
		public int achieveID;
		public int status;
		/// <summary>
		/// Number of tiers reached, from 0 up to the number of entries in conds.
		/// </summary>
		public int star;
		public long numer;
		/// <summary>
		/// Marks a record that still has to be uploaded by the periodic sync.
		/// </summary>
		public bool isChanged;
	}

	private static GameAchievement _instance;
	private bool isEnterTypehandler = false;
	private bool isAddListener = false;
	private int _lastSyncItemCount = 0;
	private float _lastSyncTime = 0.0f;
	List<Dictionary<string, int>> _itemSyncList = new List<Dictionary<string, int>>();
	
	private string jsonData = null;
	private Dictionary<string, object> jsonObj = null;
	private Dictionary<string, object> subAchJsonData = null;
	private Dictionary<string, object> achItemJson = null;
	private string _syncAchList;//中间变量,用于计算当前需要同步的数据量大小
	//store all the achievement item data
	private Dictionary<int,AchivementItem> _allAchItems = null;
	//store user achievement items
	private Dictionary<int,AchieveStatusItem> _userAchieveList = null;

	public Dictionary<int,AchivementItem> AllAchItems{
		get { return _allAchItems; }
	}

	public Dictionary<int,AchieveStatusItem> UserAchieveList{
		get { return _userAchieveList; }
	}

	#endregion

	/// <summary>
	/// 需求更改,指定callback时,需要确定slotid,表示此次callback只对此游戏有效
	/// </summary>
	public void AddMessageListener()
	{
		
		// Existing entries are removed first so repeated registration does not leave two handlers
		// on the same key.
		if(Messenger.eventTable.ContainsKey(ACH_KEY_CALL_BACK))
			Messenger.eventTable.Remove(ACH_KEY_CALL_BACK);
		if(Messenger.eventTable.ContainsKey(ACH_KEY_CALL_BACK_WITH_SLOT))
			Messenger.eventTable.Remove(ACH_KEY_CALL_BACK_WITH_SLOT);
		
		Messenger.AddListener<int,long>(ACH_KEY_CALL_BACK,OnAchieveItemTtriger);
		Messenger.AddListener<int,int,string>(ACH_KEY_CALL_BACK_WITH_SLOT,OnAchieveItemTtrigerWithSlot);

		// The first upload runs 10 seconds after registration and then every _syncAchInterval
		// seconds.
		InvokeRepeating("SyncAchStatusItemList",10.0f,_syncAchInterval);
	}

	private void OnDestroy()
	{
		CancelInvoke();
	}

	/// <summary>
	/// 需求更改,指定callback时,需要确定slotid,表示此次callback只对此游戏有效
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="lineNum">Line number.</param>
	/// <param name="slotid">Slotid.</param>
	private void OnAchieveItemTtrigerWithSlot(int type, int lineNum, string slotid)
	{
		AchivementItem achItem = null;
		AchieveStatusItem achStItem = null;
		
		bool isExist = false;
		Dictionary<string,int> achmentItem = new Dictionary<string, int>();
		//localstore achive item
		if(_userAchieveList != null)
		{
			foreach(int key in _userAchieveList.Keys)
			{
				// Matches on both the condition type and the slot id, so events from one game
				// leave achievements of other games untouched.
				if(_allAchItems.TryGetValue(key,out achItem) && int.Parse(achItem.cond_id) == type && string.Equals(achItem.slotID,slotid))
				{//get ach item by key 
					achStItem = _userAchieveList[key];
					// A record with three stars is left alone, and a value equal to the stored one
					// changes nothing. Any other value replaces the stored progress instead of
					// adding to it.
					if(achStItem.star == 3)
						isExist = true;
					else if(achStItem.numer == lineNum){
						isExist = true;
					}else{
						achStItem.numer = lineNum;
						achStItem.isChanged = true;
						UpdateAchStar(achItem,achStItem);
						isExist = true;
					}
				}
			}
		}

		// Only runs when no status record matched. A new record at star 0 is created for every
		// matching definition, and UpdateAchStar may unlock tiers at once.
		if(!isExist) //从未解锁或没有达成一级成就
		{
			foreach(int key in _allAchItems.Keys)
			{
				if(_allAchItems.TryGetValue(key,out achItem) && int.Parse(achItem.cond_id) == type && string.Equals(achItem.slotID,slotid))
				{//get ach item by key 						
					achStItem = new AchieveStatusItem();
					achStItem.achieveID = key;
					achStItem.status = 0;
					achStItem.star = 0;
					achStItem.numer = lineNum;
					achStItem.isChanged = true;
					// When the user list was never initialised, the new record is evaluated but
					// not kept.
					if(_userAchieveList != null && !_userAchieveList.ContainsKey(key))
						_userAchieveList.Add(key,achStItem);//保存到本地文档中，以批量上传到服务端
					UpdateAchStar(achItem,achStItem);
				}
			}
		}
	}

	/// <summary>
	/// 成就条件触发回调,不区分游戏
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="value">Value.</param>
	private void OnAchieveItemTtriger(int type, long value)
	{
		if(_allAchItems.Count <= 0)
			return;
		// Flag that makes a nested call return at once while a call is still running.
		if(isEnterTypehandler)//避免相同的方法被同时调用
			return;
		isEnterTypehandler = true;
		AchivementItem achItem = null;
		AchieveStatusItem achStItem = null;
		
		bool isExist = false;
		Dictionary<string,int> achmentItem = new Dictionary<string, int>();
		//localstore achive item
		if(_userAchieveList != null)
		{
			foreach(int key in _userAchieveList.Keys)
			{
				if(_allAchItems.TryGetValue(key,out achItem) && int.Parse(achItem.cond_id) == type)
				{//get ach item by key 
					achStItem = _userAchieveList[key];
					if(achStItem.star == 3)
						isExist = true;
					else {
						// Counter types add the reported amount: stored 40 plus value 15 gives 55.
						if(IsAdditionalType(type))//'join slot game'多个条件中的一个‘,显示为累加
							achStItem.numer += value;
						else{//连赢中的独立条件，
							// Absolute types ignore a repeated value. ContinueSpinWin keeps only a
							// larger streak, so stored 7 with value 5 is skipped; other absolute
							// types take the new value as given.
							if(achStItem.numer == value){
								isExist = true;
								continue;
							}else{//连赢成就取最大值
								if(type == ContinueSpinWin){//连赢成就取最大值
									if(value > achStItem.numer)
										achStItem.numer = value;
									else{
										isExist = true;
										continue;
									}
								}else
									achStItem.numer = value;
							}
						}
						achStItem.isChanged = true;
						// Only records whose progress actually changed are flagged for upload and
						// checked for a new tier.
						UpdateAchStar(achItem,achStItem);
						isExist = true;
					}
					
				}
			}
		}
		
		if(!isExist)//成就的所有等级都没有达成时
		{
			foreach(int key in _allAchItems.Keys)
			{
				if(_allAchItems.TryGetValue(key,out achItem) && int.Parse(achItem.cond_id) == type)
				{//get ach item by key
					achStItem = new AchieveStatusItem();
					achStItem.achieveID = key;
					achStItem.status = 0;
					achStItem.star = 0;
					achStItem.numer = value;
					achStItem.isChanged = true;
					if(_userAchieveList != null && !_userAchieveList.ContainsKey(key))
						_userAchieveList.Add(key,achStItem);//保存到本地文档中，以批量上传到服务端
					UpdateAchStar(achItem,achStItem);
				}
			}
		}
		
		isEnterTypehandler = false;
	}

	/// <summary>
	/// 达成成就进行一次上报服务端的.当成就等级升级时,才需要执行此方法
	/// </summary>
	/// <param name="achieveID">Achieve I.</param>
	/// <param name="status">Status.</param>
	/// <param name="star">Star.</param>
	/// <param name="value">Value.</param>
	public void updateAchieveItemStatus(int achieveID, int status, int star, int value)
	{
		Dictionary<string,int> _updateditem = new Dictionary<string, int>();
		_updateditem.Add("achid",achieveID);
		_updateditem.Add("status",status);
		_updateditem.Add("star",star);
		_updateditem.Add("value",value);
		// Sends a one-element JSON array, the same shape as the batch sync, so the failure path in
		// UploadAchievement can parse it and flag the item again.
		Instance.UploadAchievement("[" + MiniJSON.Json.Serialize(_updateditem) + "]");
	}

	/// <summary>
	/// 统计用户达成了几个所有的1级.用以大厅显示用户成就信息,大厅调用使用
	/// (未达成,但是成就已经进行到1级的，算进去)
	/// </summary>
	/// <returns>The player ach star count (lobby).</returns>
	public int GetPlayerAchStarCount()
	{
		AchieveStatusItem ach = null;
		int count = 0;
		if(_userAchieveList != null)
		{
			foreach(int key in _userAchieveList.Keys)
			{
				ach = _userAchieveList[key];
				// Counts achievements that have reached a tier but not yet had it claimed.
				if(ach.status == 0 && ach.star > 0)
					count++;
			}
		}
		return count;
	}

	public int GetPlayerAchCompleteStarCount()
	{
		if(_userAchieveList == null)
			return 0;

		AchieveStatusItem ach = null;
		int num = 0;
		foreach(int key in _userAchieveList.Keys)
		{
			ach = _userAchieveList[key];
			// Adds up the stars of every status record, whether claimed or not.
			num += ach.star;
		}

		return num;
	}

	/// <summary>
	/// 成就总数统计.大厅显示使用
	/// </summary>

	public int GetAllAchStarCount()
	{
		// Assumes three tiers for every definition: 20 definitions give 60.
		return _allAchItems.Count*3;
	}

	/// <summary>
	/// 判断进度是否已达成次成就当前级的条件，如果达成，把成就设为解锁(value没有更新)
	/// </summary>
	/// <param name="achItem">Ach item.</param>
	/// <param name="achStatItem">Ach stat item.</param>
	private void UpdateAchStar(AchivementItem achItem,AchieveStatusItem achStatItem)
	{
		string[] conds = achItem.conds.Split(new char[]{','});

		try{
			// Scans tiers from the highest down to the current star count and stops at the first
			// threshold met. With conds "10,50,100", star 0 and numer 60, tier 3 fails, tier 2
			// passes, and the star jumps straight to 2. Once the star count equals the number of
			// tiers the loop does not run.
			for(int i  = conds.Length - 1; i >= achStatItem.star; i--)
			{
				if(achStatItem.numer >= int.Parse(conds[i]))
				{
					if(achStatItem.star != i + 1)
					{
						// Setting status back to 0 makes the newly reached tier claimable in the
						// achievement row.
						achStatItem.status = 0;
						achStatItem.star = i + 1;
						AchieveNotifyPlayer(achItem,achStatItem); //解锁后进行提示
					}
					break;
				}
			}
		}catch(UnityException e)
		{
			Debug.Log(e.Message);
		}
	}

	#region BTN CROSS

	/// <summary>
	/// Ach the notify player.
	/// </summary>
	/// <param name="achItem">Ach item.</param>
	/// <param name="achStatItem">Ach stat item.</param>
	public void AchieveNotifyPlayer(AchivementItem achItem, AchieveStatusItem achStatItem)
	{
		
		// The popup prefab is loaded once and kept in a static field shared by every later popup.
		if(null == _achNotifyPrefeb)
		{
			_achNotifyPrefeb = Resources.Load<GameObject>("Prefabs/AchieveNotifyPanel");
		}

		UIRoot _root = GameObject.FindObjectOfType<UIRoot>();
		if(_root != null)
		{
			Transform panel;
			// The popup parent differs between the lobby scene and game scenes. When there is no
			// UIRoot or no such panel, no popup is shown, but the new star is still kept.
			if("Lobby" == Application.loadedLevelName)
				panel = _root.transform.Find("xiaui/MyInfo");
			else
				panel = _root.transform.Find("mainCamera/Bottom/MyInfo");
			if(panel == null)
				return;
			GameObject go = NGUITools.AddChild(panel.gameObject,_achNotifyPrefeb);
			AchieveNotify _anScript = go.GetComponentInChildren<AchieveNotify>();
			if(null != _anScript)
			{
				_anScript._achItem = achItem;
				_anScript._achStatItem = achStatItem;
				_anScript.Show();
			}
			
			// The popup destroys itself after 7 seconds.
			Destroy(go,7f);//7秒钟后没有user主动打开，则自动销毁
		}
	}
	
	private static GameObject _achNotifyPrefeb = null;

	#endregion


	/// <summary>
	/// 是否是多条件成就类型
	/// </summary>
	/// <returns><c>true</c>, if additional type was ised, <c>false</c> otherwise.</returns>
	private bool IsAdditionalType(int type)
	{
		// True for counter conditions whose events carry amounts to add. False for conditions
		// whose events carry the current absolute value; unknown type ids are also treated this
		// way.
		switch(type)
		{
		case InviteFriends:
		case PlayerSpins:
		case Player5Kind:
		case PlayerBigWins:
		case PlayerMegaWins:
		case PlayerJackpots:
		case FruitFiestaWheel:
		case LuckyVegasDond:
		case PirateMermaid:
		case CandyMagicMinigame:
		case Clasic7Wheel:
		case ForestTreasure:
		case GreekMythsAphrodite:
		case FruitFiestaGift:
		case LuckyVegasLighten:
		case PirateTreasure:
		case CollectCoins:
			return true;
		case LoginDays:
		case PlayerLevel:
		case PlayerCoin:
		case PlayerWins:
		case SlotWinLineNum:
		case ContinueSpinWin:
		case VipLevelAchType:
			return false;
		default:
			break;
		}

		return false;
	}

	#region condition events handler

	private void ConditionHandler(int type, long value)
	{
	}

	#endregion

	#region achievement method

	/// <summary>
	/// init achievements from local file.
	/// </summary>
	/// <returns>void</returns>
	public void Init()
	{//初始化本地成就文档配置.游戏启时，和需要更新数据时进行操作
		// The dictionary is cleared before loading, so a missing file leaves it empty and the
		// version unchanged.
		if(_allAchItems == null)
			_allAchItems = new Dictionary<int, AchivementItem>();
		_allAchItems.Clear();
		try{
			jsonData = LocalStorageHelper.GetConf(ACH_FILE_NAME);
			if(jsonData == null)
				return;
			jsonObj = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;  //得到Json的字符串部分
			foreach(KeyValuePair<string, object> item in jsonObj)
			{//对得到的对象进行遍历
				
				// The top-level "ver" key holds the version sent to the server in
				// UpdateAchievement. Every other key is a group whose entries are keyed by the
				// numeric achievement id.
				if(item.Key ==  "ver")
				{
					version = jsonObj["ver"].ToString();
				}else{//循环得到的内部键值。(具体看键值：游戏名称，游戏值等等)
					subAchJsonData = jsonObj[item.Key] as Dictionary<string, object>;
					
					foreach(KeyValuePair<string,object> achItr in subAchJsonData)
					{
						achItemJson = subAchJsonData[achItr.Key] as Dictionary<string, object>;
						AchivementItem achItem = new AchivementItem();
						
						achItem.slotID = achItemJson["slot"].ToString();
						achItem.name = achItemJson["name"].ToString();
						achItem.desc = achItemJson["desc"].ToString();
						achItem.cond_id = achItemJson["cid"].ToString();
						achItem.conds = achItemJson["conds"].ToString();
						achItem.coins = achItemJson["coin"].ToString();
						achItem.free = achItemJson["free"].ToString();
						
						// A duplicate id throws here. The catch below then stops loading, and only
						// the entries read before it stay in the dictionary.
						_allAchItems.Add(int.Parse(achItr.Key),achItem);
						
					}
					
					
				}
			}
		}catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}
	
	/// <summary>
	/// 设置成就状态(初始化用户成就时)
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="status">Status.0:unlock,1:lock,state 2:overflow 溢出状态 3:用户成就完全解锁</param>
	/// <param name="stars">Stars.</param>
	private void SetAchievement(int index, int status, int stars)
	{
		AchieveStatusItem itemStatus = new AchieveStatusItem();
	}


	/// <summary>
	/// init user achievements from server data.
	/// </summary>
	/// <returns>void</returns>
	public void InitUserAchieves(List<object> jsonObj)//游戏启动时，通过webServiceClient传回的用户成就状态进行初始化
	{
		if(_userAchieveList == null)
			_userAchieveList = new Dictionary<int,AchieveStatusItem>();
		_userAchieveList.Clear();
		for(int i = 0; i < jsonObj.Count; i++)
		{
			Dictionary<string,object> achItem = jsonObj[i] as Dictionary<string, object>;
			AchieveStatusItem itemStatus = new AchieveStatusItem();
			itemStatus.achieveID = int.Parse(achItem["achid"].ToString());
			itemStatus.status = int.Parse(achItem["status"].ToString());
			itemStatus.star = int.Parse(achItem["star"].ToString());
			itemStatus.numer = int.Parse(achItem["value"].ToString());
			
			// If the server sends the same id twice, the first record is kept.
			if(!_userAchieveList.ContainsKey(itemStatus.achieveID))
				_userAchieveList.Add(itemStatus.achieveID,itemStatus);
		}
		//同步本地数据
		SyncLocalAch();
	}

	/// <summary>
	/// 同步本地用户成就状态(用于初始化用户时的成就状态，或网络失败临时保存的数据的同步)
	/// </summary>
	private void SyncLocalAch()
	{
		string achLocal = LocalStorageHelper.GetMiscStringConf("achlist");
		// Only runs when an earlier batch was saved but never confirmed. Each saved entry
		// overwrites the server's values for that id, or is added if missing, and is flagged to be
		// sent again.
		if(achLocal != null && !string.Equals(achLocal,string.Empty))
		{//同步上次没有同步成功的achlist
			List<object> tmpList =  MiniJSON.Json.Deserialize(achLocal) as List<object>;
			Dictionary<string,object> achItem = null;
			AchieveStatusItem itemStatus = null;
			int itemId = 0;
			for(int i = 0; i < tmpList.Count; i++)
			{
				achItem = tmpList[i] as Dictionary<string, object>;
				itemId = int.Parse(achItem["achid"].ToString());
				if(!_userAchieveList.TryGetValue(itemId,out itemStatus))
				{
					itemStatus = new AchieveStatusItem();
					itemStatus.achieveID = itemId;
					_userAchieveList.Add(itemId,itemStatus);
				}
				itemStatus.star = int.Parse(achItem["star"].ToString());
				itemStatus.status = int.Parse(achItem["status"].ToString());
				itemStatus.numer = int.Parse(achItem["value"].ToString());
				itemStatus.isChanged = true;
			}
		}
	}

	/// <summary>
	/// Syncs the local user ach.
	/// </summary>
	private void SyncAchStatusItemList()
	{
		// The flag is cleared as each record is copied into the batch, so a record changed later
		// is caught by the next run.
		_itemSyncList.Clear();

		if(_userAchieveList != null)
		{
			foreach(AchieveStatusItem itemStatus in _userAchieveList.Values)
			{
				if(itemStatus.isChanged)
				{
					Dictionary<string,int> _updateditem = new Dictionary<string, int>();
					_updateditem.Add("achid",itemStatus.achieveID);
					_updateditem.Add("status",itemStatus.status);
					_updateditem.Add("star",itemStatus.star);
					// Progress is stored as long but sent truncated to int.
					_updateditem.Add("value",(int)itemStatus.numer);
					itemStatus.isChanged = false;
					_itemSyncList.Add(_updateditem);
				}
			}
		}

		if(_itemSyncList.Count > 0)
		{
			_syncAchList = MiniJSON.Json.Serialize(_itemSyncList);
			// The batch is saved before uploading, so an upload that never completes can be
			// restored by SyncLocalAch on the next start.
			LocalStorageHelper.UpdateMiscStringConf("achlist",_syncAchList);
			UploadAchievement(_syncAchList);
		}

	}

	/// <summary>
	/// Syncs the error.
	/// </summary>
	private void SyncError()
	{
		Dictionary<string,int> _updateditem = null;
		AchieveStatusItem itemStatus = null;
		// Flags again every record of the last batch that still exists in the user list.
		for(int i = 0; i < _itemSyncList.Count; i++)
		{
			_updateditem = _itemSyncList[i];
			if(_userAchieveList.TryGetValue(_updateditem["achid"],out itemStatus))
				itemStatus.isChanged = true;
		}
	}
	
	/// <summary>
	/// Sends the network achievement.用于网络的同步
	/// </summary>
	/// <param name="jsonData">Data.用户成就信息</param>
	public void UploadAchievement(string jsonData)
	{
		Dictionary<string,string> para = new Dictionary<string, string>();
		para.Add("newAchieve",jsonData);
		
		WebServiceClient.Instance().UploadUserAchievement(para,(bool isSucess)=>{
			if(isSucess)
			{
				// A confirmed upload clears the saved batch.
				LocalStorageHelper.UpdateMiscStringConf("achlist",string.Empty);
			}else
				{
					// On failure the sent JSON is parsed back, and each listed record is flagged
					// so the next periodic sync resends it.
					List<object> failedList = MiniJSON.Json.Deserialize(jsonData) as List<object>;
					AchieveStatusItem itemStatus = null;
					if(failedList != null && _userAchieveList != null)
					{
						foreach(object obj in failedList)
						{
							Dictionary<string,object> failedItem = obj as Dictionary<string,object>;
							if(failedItem != null && _userAchieveList.TryGetValue(int.Parse(failedItem["achid"].ToString()),out itemStatus))
								itemStatus.isChanged = true;
						}
					}
				}
		});
	}
	
	/// <summary>
	/// Updates the achievement.
	/// </summary>

	public void UpdateAchievement()
	{
		//本地成就配置文件读取
		Init();
		// Init has already run with the current file, so the version sent is the one stored
		// locally. The callback runs later; a reply whose data is not "{}" replaces the file and
		// reloads the definitions.
		WebServiceClient.Instance().UpdateAchieve(version, (bool isSucess,string result)=>{
			if(isSucess)
			{
				
				Dictionary<string ,object> _tempach = MiniJSON.Json.Deserialize( result ) as Dictionary<string, object>;
				string achData = MiniJSON.Json.Serialize(_tempach["data"]);
				if(!string.Equals(achData,"{}"))
				{
					LocalStorageHelper.UpdateConfToFile(ACH_FILE_NAME,achData);
					Init();
				}
				
			}
		});
	}
	#endregion

	#region Common 
	public static GameAchievement Instance
	{
		get
		{
			if(null == _instance)
			{
				// The first access creates the component, registers the event listeners and starts
				// the definition update. Later accesses return the cached instance.
				_instance = (GameAchievement)GameSingleton.GetInstance("GameAchievement");
				_instance.AddMessageListener();
				_instance.UpdateAchievement();//每次启动游戏都要检查成就文件是否更新
			}
			
			return _instance;
		}
	}
	
	#endregion
}
