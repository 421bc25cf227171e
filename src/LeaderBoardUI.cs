/*
 * Drives a ten-row leaderboard panel with four tabs: VIP points, coins, last week's coins and
 * today's wins. A tab click clears the rows, highlights the tab, then renders from a locally
 * cached JSON string. When nothing is cached, it renders from a web request whose reply is cached
 * and drawn only if the panel still exists and the same tab is still selected. Today's wins are
 * parsed into an in-memory list instead of the file cache. Each render path ends in
 * PlayAnimEffect, which hides the loading indicator and pops the rows in one after another.
 */
using UnityEngine;
using System.Collections.Generic;
using DALROVAN.Protocol.connect;
using System;
using MiniJSON;

public class LeaderBoardUI : MonoBehaviour
{
    /// <summary>
    /// The per-row arrays are indexed by rank minus one and are read at indexes 0 to RANK_COUNT-1,
    /// so each needs at least ten entries.
    /// </summary>
    [SerializeField]
    UILabel[] _vipPointsLabel;
    [SerializeField]
    UILabel[] _userNamesLabel;
    [SerializeField]
    UILabel[] _coinsLabel;
    [SerializeField]
    UILabel[] _rewardLabels;
    /// <summary>
    /// Tab highlight sprites. Each sprite's parent object is the clickable tab, and OnClickTabBtn
    /// matches indexes 0 to 3 to VIP, coins, last week and today.
    /// </summary>
    [SerializeField]
    UISprite[] _tabBtn;
    [SerializeField]
    UILabel _myRank;
	[SerializeField]
	UILabel _myCoinLabel;
    [SerializeField]
    UILabel _myVipPointLabel;
    [SerializeField]
    UILabel _myName;
    [SerializeField]
    UILabel _myRewardLabel;
    /// <summary>
    /// Column header that switches between "VIP Points" and "Coins".
    /// </summary>
    [SerializeField]
    UILabel _Coins_Points;
    /// <summary>
    /// Loading indicator, shown while a tab's data is pending and hidden by PlayAnimEffect.
    /// </summary>
    [SerializeField]
    GameObject _loadingGO;
    [SerializeField]
    GameObject _itemsRootGO;
    [SerializeField]
    UITexture[] _userPics;
    [SerializeField]
    UITexture _myPics;
	/// <summary>
	/// Currently selected tab; late web replies compare against it so that results for a tab the
	/// user has left are dropped.
	/// </summary>
	LeaderBoardStatus tabStatus;
	/// <summary>
	/// Player's chip count, read once in Show and shown in the own-row of the coins tabs.
	/// </summary>
	private long _myCash; 
    public Texture2D _defaultPic;

    private Dispatcher _dispatcher;
    private int myRanking = 2;
    const int RANK_COUNT = 10;
    /// <summary>
    /// Start scale for the row pop-in: zero width and height, with z kept at 1.
    /// </summary>
    private Vector3 _scaleTo = new Vector3(0f,0f,1f);
    /// <summary>
    /// Reward per rank at index rank minus one, ten entries to match RANK_COUNT; for example, rank
    /// 3 on the last-week tab shows 300000.
    /// </summary>
    private int[] _weeklyRewards = new int[]{500000,400000,300000,200000,150000,100000,100000,100000,100000,100000};
    private int[] _dailyRewards = new int[]{50000,40000,30000,20000,20000,20000,10000,10000,10000,10000};
    /// <summary>
    /// Scale tweens for rows 4 to 10, filled by Init.
    /// </summary>
    private List<TweenScale> _boardItemScaleList = new List<TweenScale>();
	/// <summary>
	/// Today's-wins rows, filled once by ParseData and reused on later visits to that tab while
	/// this instance lives.
	/// </summary>
	private List<DailyWinItem> _dailyWinItems = new List<DailyWinItem>();
    /// <summary>
    /// Lazy singleton: the first access instantiates the "boardUI" prefab under the root and takes
    /// its component. Close sets it back to null, so the next access builds a new panel.
    /// </summary>
    public static LeaderBoardUI Inst
    {
        get{
            if (null == _instance){
                GameObject go = PrefebFactory.CreateInRoot("boardUI");
                _instance = go.GetComponent<LeaderBoardUI>();
            }
            return _instance;
        }
    }
    void Start()
    {
        _dispatcher = Dispatcher.main;
    }
    /// <summary>
    /// Assigns each tab's click handler to the parent of its sprite, replacing any earlier handler.
    /// It also collects the TweenScale of the children named "4" to "10" and skips names that are
    /// not found. Rows 1 to 3 are never collected, so PlayAnimEffect does not animate them.
    /// </summary>
    void Init()
    {
        for (int i = 0; i < _tabBtn.Length; i++)
        {
            UIEventListener.Get(_tabBtn[i].transform.parent.gameObject).onClick = OnClickTabBtn;
        }
        Transform tran = null;
        TweenScale ts;
        for (int i = 4; i <= RANK_COUNT; i++)
        {
            tran = _itemsRootGO.transform.FindChild(""+i);
            if(tran != null){
                ts = tran.gameObject.GetComponent<TweenScale>();
                _boardItemScaleList.Add(ts);
            }
        }
    }
    #region pick up into
    const string VIP_POINTS = "VIP Points";
    /// <summary>
    /// Renders the VIP tab from a JSON object whose "items" list holds fbName, vipPoints, shortId
    /// and picID per entry, in rank order. Rows past the end of the list show "none". Coin and
    /// reward labels are hidden because this tab has neither.
    /// </summary>
    private void SetVipPointsRank(string jsonData)
    {
        _Coins_Points.text = VIP_POINTS;
        string shortID = null;
        Dictionary<string,object> outArray = Json.Deserialize(jsonData) as Dictionary<string,object>;
        string datas = outArray["items"].ToString();
           
        List<object> dataList = outArray["items"] as List<object>;
        for (int k = 0; k < RANK_COUNT; k++)
        {
            if(k < dataList.Count){
                Dictionary<string,object> item = dataList[k] as Dictionary<string,object>;
                _userNamesLabel[k].text = item["fbName"].ToString();
                int vipPoints = int.Parse(item["vipPoints"].ToString());
                _vipPointsLabel[k].text = vipPoints.ToString("#,##0");
                _vipPointsLabel[k].gameObject.SetActive(true);

                shortID = item["shortId"].ToString();
                // The player's own row is recognized by shortId, and its position becomes the rank
                // in the own-row; if the player is absent, the rank label is left unchanged.
                if(string.Equals(shortID, DataStoreAgent.Instance().shortID))
                {
                    myRanking = k+1;
                    _myRank.text = myRanking.ToString();
                }
                int picId = int.Parse(item["picID"].ToString());
                Transform imgSp = _userPics[k].transform;
                UITexture img = imgSp.gameObject.GetComponent<UITexture>();
                // Avatars are built-in textures loaded from Resources: "Lobby/PersonInfo/" plus
                // the prefix and the picture number; a path with no asset leaves the texture null.
                string picUrl = "Lobby/PersonInfo/"+StoreKeys.prefixBuiltInPic+picId;
                img.mainTexture = Resources.Load(picUrl) as Texture2D;
            }else{
                _userNamesLabel[k].text = NONE;
                _vipPointsLabel[k].text = NONE;
            }
			_coinsLabel[k].gameObject.SetActive(false);
			_rewardLabels[k].gameObject.SetActive(false);
        }
        // The own-row shows the live VIP point total rather than a value from the ranking data.
        _myVipPointLabel.text = VipLogic.Instance.VipPoint.ToString();
        _myVipPointLabel.gameObject.SetActive(true);
		_myCoinLabel.gameObject.SetActive (false);
		_myRewardLabel.gameObject.SetActive(false);
        PlayAnimEffect();
    }

    const string COINS = "Coins";
    const string NONE = "none";
    const string NONE2 = "-";
    /// <summary>
    /// Renders a coins tab (monthly or last week) from the same "items" shape, but with a chips
    /// value parsed as long. On the last-week tab only, the player's own reward is looked up by
    /// rank; rank 1 gives 500000. SetUsersReward then fills the per-row rewards.
    /// </summary>
    private void SetItemsCoin(string jsonData)
    {
        string shortID = null;
        Dictionary<string,object> outArray = Json.Deserialize(jsonData) as Dictionary<string,object>;
        string datas = outArray["items"].ToString();
           
        List<object> dataList = outArray["items"] as List<object>;
        for (int k = 0; k < RANK_COUNT; k++)
        {
            if(k < dataList.Count){
                Dictionary<string,object> item = dataList[k] as Dictionary<string,object>;
                _userNamesLabel[k].text = item["fbName"].ToString();
                long chips = long.Parse(item["chips"].ToString());
                _coinsLabel[k].text = chips.ToString("#,##0");
                _coinsLabel[k].gameObject.SetActive(true);

                shortID = item["shortId"].ToString();
                if(string.Equals(shortID, DataStoreAgent.Instance().shortID))
                {
                    myRanking = k+1;
                    _myRank.text = myRanking.ToString();
                    if(tabStatus == LeaderBoardStatus.LastWeek)
                    {
                        _myRewardLabel.text = _weeklyRewards[myRanking-1].ToString();
                        _myRewardLabel.gameObject.SetActive(true);
                    }
                }
                int picId = int.Parse(item["picID"].ToString());
                Transform imgSp = _userPics[k].transform;
                UITexture img = imgSp.gameObject.GetComponent<UITexture>();
                string picUrl = "Lobby/PersonInfo/"+StoreKeys.prefixBuiltInPic+picId;
                img.mainTexture = Resources.Load(picUrl) as Texture2D;
            }else{
                _userNamesLabel[k].text = NONE;
                _coinsLabel[k].text = NONE;
            }
            _vipPointsLabel[k].gameObject.SetActive(false);
        }
        // The own-row shows the chip count cached in Show, not a value from the ranking.
        _myCoinLabel.text = _myCash.ToString("#,##0");
        _myCoinLabel.gameObject.SetActive(true);
        _myVipPointLabel.gameObject.SetActive(false);
        SetUsersReward();
        PlayAnimEffect();
    }
    /// <summary>
    /// Fills each row's reward label from the table for the current tab: weekly for last week,
    /// daily for today, hidden for VIP and coins. Label k shows the reward for rank k+1.
    /// </summary>
    private void SetUsersReward()
    {
        for (int k = 0; k < _rewardLabels.Length; k++)
        {
			if (tabStatus == LeaderBoardStatus.LastWeek) 
			{
				_rewardLabels [k].text = _weeklyRewards[k].ToString();
				_rewardLabels [k].gameObject.SetActive (true);
			} 
            else if(tabStatus == LeaderBoardStatus.TODAY)
            {
                _rewardLabels[k].text = _dailyRewards[k].ToString();
                _rewardLabels[k].gameObject.SetActive(true);
            }
			else 
			{
				_rewardLabels [k].gameObject.SetActive (false);
			}
        }
    }
    #endregion
    /// <summary>
    /// Hides the loading indicator and shrinks each collected row to _scaleTo. Each row's scale
    /// tween starts after 0.05 s times its index, so with seven rows the last one starts at 0.3 s.
    /// The loop-local item gives each delayed action its own row.
    /// </summary>
    private void PlayAnimEffect()
    {
        _loadingGO.SetActive(false);
        for (int i = 0; i < _boardItemScaleList.Count; i++)
        {
            var item = _boardItemScaleList[i];
            item.transform.localScale = _scaleTo;
            item.gameObject.SetActive(true);
            Action action = null;
            action = delegate() {
                item.enabled = true;
                item.PlayForward();
            };
            StartCoroutine(Utilities.DelayAction(0.05f*i, action));
        }
    }

    /// <summary>
    /// Identifies the tab by comparing the clicked object to each sprite's parent. An object
    /// matching none of them only clears the rows and leaves the loading indicator on.
    /// </summary>
    public void OnClickTabBtn(GameObject go)
    {
        _loadingGO.SetActive(true);
        ClearRankInfo();
        if(go == _tabBtn[0].transform.parent.gameObject)
        {
			// Setting tabStatus before any request lets the callback's check discard replies that
			// arrive after the user has switched tabs.
			tabStatus = LeaderBoardStatus.VIP;
			TabStatusSwitch ();
            string vipPionsJson = LocalStorageHelper.GetConf("VIP_POINTS_RANK");
            // A cached reply under this key is rendered directly; the request is made only when
            // GetConf returns null.
            if (vipPionsJson != null)
            {
                SetVipPointsRank(vipPionsJson);
            }
            else
            {
                string path = URLs.getFullURL("/api/vipPointsRank?clientVer=");
                WebServiceClient.Instance().GetRankDataByUrl("0", path, (bool isSucess, string result) =>
                {
                    if (isSucess && !string.IsNullOrEmpty(result))
                    {
                        LocalStorageHelper.UpdateConfToFile("VIP_POINTS_RANK", result);
                        // The reply is cached before the checks, so it is kept even if the panel
                        // was destroyed meanwhile; this == null uses Unity's destroyed-object
                        // comparison.
                        if (this == null || tabStatus != LeaderBoardStatus.VIP) return;
                        SetVipPointsRank(result);
                    }
                });
            }
        }
        else if(go == _tabBtn[1].transform.parent.gameObject)
        {
			tabStatus = LeaderBoardStatus.COINS;
			TabStatusSwitch();
            _Coins_Points.text = COINS;
            string monthRankJson = LocalStorageHelper.GetConf("MONTHLY_RANK");
            if (monthRankJson != null)
            {
                SetItemsCoin(monthRankJson);
            }
            else
            {
                string path = URLs.getFullURL("/api/monthlyRank?clientVer=");
                WebServiceClient.Instance().GetRankDataByUrl("0", path, (bool isSucess, string result) =>
                {
                    if (isSucess && !string.IsNullOrEmpty(result))
                    {
                        LocalStorageHelper.UpdateConfToFile("MONTHLY_RANK", result);
                        if (this == null || tabStatus != LeaderBoardStatus.COINS) return;
                        SetItemsCoin(result);
                    }
                });
            }
        }
        else if(go == _tabBtn[2].transform.parent.gameObject)
        {
            //上周富豪榜
            tabStatus = LeaderBoardStatus.LastWeek;
            TabStatusSwitch();
            _Coins_Points.text = COINS;
            string weekRankJson = LocalStorageHelper.GetConf("WEEKLY_RANK");
            if (weekRankJson != null)
            {
                SetItemsCoin(weekRankJson);
            }else{
                string path = URLs.getFullURL("/api/weeklyRank?clientVer=");
                WebServiceClient.Instance().GetRankDataByUrl("0", path, (bool isSucess, string result) => {
                    if(isSucess && !string.IsNullOrEmpty(result))
                    {
                        LocalStorageHelper.UpdateConfToFile("WEEKLY_RANK", result);
                        if (this == null || tabStatus != LeaderBoardStatus.LastWeek) return;
                        SetItemsCoin(result);
                    }
                });
            }
        }
        else if(go == _tabBtn[3].transform.parent.gameObject)
        {
            //今日富豪榜
            tabStatus = LeaderBoardStatus.TODAY;
            TabStatusSwitch();
            _Coins_Points.text = COINS;
            // Today's list is fetched only while the in-memory list is empty. It is never written
            // to the file cache, so it lasts only as long as this panel instance.
            if(_dailyWinItems.Count == 0)
            {
                string path = URLs.getFullURL ("/api/dailyWinRank?clientVer=");
                WebServiceClient.Instance ().GetRankDataByUrl ("0", path, (bool isSucess, string result) => 
                {
                    if(isSucess && !string.IsNullOrEmpty(result))
                    {
                        // Parsing happens before the liveness check, so the list is filled even if
                        // the user has moved to another tab. A later visit then renders it without
                        // a request.
                        ParseData(result);
                        if (this == null || tabStatus != LeaderBoardStatus.TODAY) return;
                        SetDailyWin();
                    }
                });
            }else{
                SetDailyWin();
            }
        }
    }

	/// <summary>
	/// Expects a top-level JSON array of objects with userId, dailyWins, nickname and picID, and
	/// appends one DailyWinItem per element in order.
	/// </summary>
	private void ParseData(string jsonData)
	{
		List<object> outArray = Json.Deserialize(jsonData) as List<object>;
		for (int i = 0; i < outArray.Count; i++) 
		{
			DailyWinItem item = new DailyWinItem();
			Dictionary<string,object> info = outArray[i] as Dictionary<string,object>;
			item.userId = info["userId"].ToString();
			item.dailyWins = int.Parse(info["dailyWins"].ToString());
			item.nickname = info["nickname"].ToString();
            item.picID = int.Parse(info["picID"].ToString());
			_dailyWinItems.Add(item);
		}
	}

	/// <summary>
	/// Renders today's wins from _dailyWinItems and matches the player by Uid instead of shortId.
	/// myRanking starts at 0, so when the player is not in the top ten, the own-row falls back to
	/// the stored DAILY_WIN value, or 0 if none is stored.
	/// </summary>
	private void SetDailyWin()
	{
        int myCoins = 0;
        myRanking = 0;
		for(int i = 0; i < RANK_COUNT; i++)
        {
         	if(i < _dailyWinItems.Count){
                _userNamesLabel[i].text = _dailyWinItems[i].nickname;
                int chips = _dailyWinItems[i].dailyWins;
                _coinsLabel[i].text = chips.ToString("#,##0");
                _vipPointsLabel[i].gameObject.SetActive(false);
                _coinsLabel[i].gameObject.SetActive(true);
                _rewardLabels[i].gameObject.SetActive(false);
                if(string.Equals(_dailyWinItems[i].userId, DataStoreAgent.Instance().Uid))
                {
                    myRanking = i+1;
                    myCoins = _dailyWinItems[i].dailyWins;
                    _myRank.text = myRanking.ToString();
                    // Reward for the player's rank; rank 2 gives 40000.
                    _myRewardLabel.text = _dailyRewards[myRanking-1].ToString();
                    _myRewardLabel.gameObject.SetActive(true);
                }
                int picId = _dailyWinItems[i].picID;
                Transform imgSp = _userPics[i].transform;
                UITexture img = imgSp.gameObject.GetComponent<UITexture>();
                string picUrl = "Lobby/PersonInfo/"+StoreKeys.prefixBuiltInPic+picId;
                img.mainTexture = Resources.Load(picUrl) as Texture2D;
            }else{
                _userNamesLabel[i].text = NONE;
                _coinsLabel[i].text = NONE;
            }
		}

        if(myRanking == 0)
        {
            myCoins = LocalStorageHelper.GetMiscIntConf("DAILY_WIN").GetValueOrDefault();
        }
        _myCoinLabel.text = myCoins.ToString("#,##0");
        _myVipPointLabel.gameObject.SetActive(false);
        _myCoinLabel.gameObject.SetActive(true);
        SetUsersReward();
        PlayAnimEffect(); 
	}

    /// <summary>
    /// Resets every row to an empty name, hidden values and the default picture, and resets the
    /// own-row to blank values and rank "-". A tab that loads slowly therefore shows no stale rows.
    /// </summary>
    private void ClearRankInfo()
    {
        for (int k = 0; k < RANK_COUNT; k++)
        {
            _userNamesLabel[k].text = string.Empty;
            _vipPointsLabel[k].gameObject.SetActive(false);
            _coinsLabel[k].gameObject.SetActive(false);
            _rewardLabels[k].gameObject.SetActive(false);

            Transform imgSp = _userPics[k].transform;
            UITexture img = imgSp.gameObject.GetComponent<UITexture>();
            img.mainTexture = _defaultPic;
        }
        _myVipPointLabel.gameObject.SetActive(false);
        _myCoinLabel.text = string.Empty;
        _myRewardLabel.text = string.Empty;
        _myRank.text = NONE2;
    }
    #region basic function
    /// <summary>
    /// Opens the panel on the VIP tab. It shows the loading indicator, reads the player's chips,
    /// name and picture, and runs Init to wire the tabs and collect row tweens. It then renders VIP
    /// data from the cache or the web.
    /// </summary>
    public void Show()
    {
        _loadingGO.SetActive(true);
        _myCash = DataStoreAgent.Instance().getUserChip();
		tabStatus = LeaderBoardStatus.VIP;
        Init();
        DataStoreAgent.Instance().UpdateUserPic(_myPics, DataStoreAgent.Instance().userPicID);
        _myName.text = DataStoreAgent.Instance().name;

        string vipPionsJson = LocalStorageHelper.GetConf("VIP_POINTS_RANK");
        if (vipPionsJson != null)
        {
            SetVipPointsRank(vipPionsJson);
        }
        else
        {
            string path = URLs.getFullURL("/api/vipPointsRank?clientVer=");
            WebServiceClient.Instance().GetRankDataByUrl("0", path, (bool isSucess, string result) =>
            {
                if (isSucess && !string.IsNullOrEmpty(result))
                {
                    LocalStorageHelper.UpdateConfToFile("VIP_POINTS_RANK", result);
                    if (this == null || tabStatus != LeaderBoardStatus.VIP) return;
                    SetVipPointsRank(result);
                }
            });
        }
        
        if (vipPionsJson != null)
        {
            PlayAnimEffect();
        }
    }
	/// <summary>
	/// Shows and enables only the tab sprite whose index equals tabStatus as an integer. The
	/// highlight therefore matches the clicked tab only while the _tabBtn order follows the
	/// LeaderBoardStatus values.
	/// </summary>
	private void TabStatusSwitch()
	{
		for(int i = 0;i < _tabBtn.Length; i++)
		{
			if(i == (int)tabStatus)
			{
				_tabBtn[i].enabled = true;
				_tabBtn[i].gameObject.SetActive(true);
			}
			else
			{
				_tabBtn[i].enabled = false;
				_tabBtn[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Puts the player's head texture on the "userPic" child of tran; when no head texture is
	/// available, the existing texture stays.
	/// </summary>
	private void SetUserFBPicture(Transform tran)
	{
		Texture2D image = DataStoreAgent.Instance ().getMyHead ();
		if (image != null)
		{
			UITexture usetTexture =  tran.FindChild ("userPic").gameObject.GetComponent<UITexture>();
			usetTexture.mainTexture = image;
		}
		
	}
    
    /// <summary>
    /// Clears the singleton at once so that Inst builds a fresh panel, while the object itself is
    /// destroyed 0.4 s later.
    /// </summary>
    public void Close()
    {
        LeaderBoardUI._instance = null;
        Destroy(gameObject, 0.4f);
    }
    static LeaderBoardUI _instance;
    #endregion
}
