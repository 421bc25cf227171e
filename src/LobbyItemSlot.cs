/*
 * Drives one slot-machine tile in the lobby: it shows lock state, jackpot and artwork, and turns
 * touches into launching, downloading, cancelling or deleting a game. Property setters and the
 * fetch setters only record values and raise a dirty flag, and Update redraws the lock group and
 * main sprite once per change. A short press runs OnClickIcon. That starts the game when it is
 * built in or cached; otherwise it starts a download whose progress and result callbacks move the
 * tile between download flags 2, 1 and 0. A long press opens a delete dialog, and a double click
 * cancels a pending download.
 */
using System;
using UnityEngine;
#region 大厅slot机item
public class LobbyItemSlot : LobbyItemBase
{
    /// <summary>
    /// Game bundle version used by the cache check, the download and the delete dialog, and written
    /// into each analytics message.
    /// </summary>
    public int version;

    #region 私有变量
    /// <summary>
    /// 状态: 普通 / 锁定
    /// </summary>
    LobbyItemSlotStatus _status;
    /// <summary>
    /// 标记: NEW / HOT / ...
    /// </summary>
    LobbyItemSlotFlag _flag;
    /// <summary>
    /// 更改后需要重新刷新
    /// </summary>
    bool dirty = false;
    /// <summary>
    /// item的整体背景
    /// </summary>
    UIWidget rootWidget;
    /// <summary>
    /// item的背景
    /// </summary>
    UISprite mainSprite;
    /// <summary>
    /// 最低赌注
    /// </summary>
    Transform minBetGroup;
    /// <summary>
    /// 最低赌注的label
    /// </summary>
    UILabel minBetLabel;

    /// <summary>
    /// 锁定的状态下显示
    /// </summary>
    Transform lockedGroup;
    /// <summary>
    /// 0: not down  1: in download list 2: downloading
    /// </summary>
    int _downloadFlag = 0;
    /// <summary>
    /// 解锁等级label
    /// </summary>
    UILabel unlockLevelLabel;

    /// <summary>
    /// 该slotid
    /// </summary>
    string _slotMachineId;
    /// <summary>
    /// 解锁等级
    /// </summary>
    int _unlockLevel;
    /// <summary>
    /// 该slot的最小赌注
    /// </summary>
    int _minBet;

    /// <summary>
    /// When set, Update hides the main sprite entirely.
    /// </summary>
    Texture2D panelTex;
    #endregion

    #region jackpot

    /// <summary>
    /// 当前Jackpot池值和logic传过来的bet的数量一致
    /// </summary>
    bool isEnableJackpot;
    /// <summary>
    /// 当前Jackpot池的值
    /// </summary>
    int jackpotPool;

    Transform _downloadFlagTran;
    UILabel progressLabel;
    UISprite fetchProgressSprite;
    UISprite loadingSprite;
    Transform _jackpotTran;
    UILabel _valueLabel;
    Transform _jackpot;

    #endregion
    /// <summary>
    /// 正在从场景拉取
    /// </summary>
    bool fetchingScene;
    /// <summary>
    /// 正在向服务器拉取数据
    /// </summary>
    bool fetchingData;
    /// <summary>
    /// 当前进度
    /// </summary>
    int progress = 0;

    /// <summary>
    /// OnPress records the press start here and compares the release delay with one second.
    /// </summary>
    float _startPressTime;
    float _deltaTime;
    bool _isOnPress;
    /// <summary>
    /// Set by OnDrag during a press; a release after a drag neither launches nor deletes, and
    /// clears it.
    /// </summary>
    bool isOnDrag;
    /// <summary>
    /// Resources path of the delete-confirmation prefab that DeleteSlotGame instantiates.
    /// </summary>
    string delGamePrefebPath = "Prefabs/delSlotUI";

    #region Getter/Setter
    /// <summary>
    /// Each setter here marks the tile dirty, so the next Update redraws it rather than redrawing
    /// immediately.
    /// </summary>
    public LobbyItemSlotStatus status
    {
        get { return _status; }
        set
        {
            _status = value;
            dirty = true;
        }
    }
    public LobbyItemSlotFlag Flag
    {
        get { return this._flag; }
        set
        {
            _flag = value;
            dirty = true;
        }
    }

    /// <summary>
    /// Starts locked, so nothing opens before status is set to Active; that assignment also raises
    /// dirty, so the first Update draws the lock group. Widgets are looked up relative to the
    /// parent, so the prefab must keep these child paths.
    /// </summary>
    protected override void Awake()
    {
        this.type = LobbyItemType.Slot;
        this.status = LobbyItemSlotStatus.Locked;

        rootWidget = gameObject.transform.parent.gameObject.GetComponent<UIWidget>();
        mainSprite = gameObject.GetComponent<UISprite>();

        _downloadFlagTran = transform.parent.FindChild("BGSprite/download");

        lockedGroup = transform.parent.FindChild("locked");
        unlockLevelLabel = lockedGroup.transform.FindChild("levelLabel").GetComponent<UILabel>();
        fetchProgressSprite = transform.parent.FindChild("progressWidget").GetComponent<UISprite>();
        Transform progressTran = fetchProgressSprite.transform.FindChild("progressLabel");
        // The progress label is optional; each use checks it for null.
        if (progressTran != null) progressLabel = progressTran.gameObject.GetComponent<UILabel>();

        _jackpot = transform.parent.FindChild("jackpot");
        Transform valueTran = _jackpot.FindChild("valueLabel");
        _valueLabel = valueTran.gameObject.GetComponent<UILabel>();
    }

    /// <summary>
    /// A positive pool shows the badge with thousands separators, e.g. 1234567 becomes 1,234,567;
    /// zero or negative hides it and clears the stored pool.
    /// </summary>
    public void SetJackpotPool(int value)
    {
        if (value > 0)
        {
            isEnableJackpot = true;
            jackpotPool = value;
            _valueLabel.text = value.ToString("#,##0");
            _jackpot.gameObject.SetActive(true);
        }
        else
        {
            isEnableJackpot = false;
            jackpotPool = 0;
            _jackpot.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Changes only the label for the matching slot id; the stored pool and badge visibility are
    /// untouched, so a hidden badge stays hidden.
    /// </summary>
    public void UpdateJackpotPool(string slotId, int value)
    {
        if (string.Equals(_slotMachineId, slotId))
        {
            _valueLabel.text = value.ToString("#,##0");
        }
    }

    /// <summary>
    /// The high argument is ignored; only the flag is stored.
    /// </summary>
    public void SetFlag(LobbyItemSlotFlag flag, bool high = false)
    {
        Flag = flag;
    }

    /// <summary>
    /// 0 resets to not downloaded: clears scene fetching, shows the download icon and hides the
    /// progress widget. 1 shows the widget with Waiting, 2 shows it without touching the label;
    /// other values are ignored.
    /// </summary>
    public void SetDownloadFlag(int flag)
    {
        if (flag == 0)
        {
            _downloadFlag = 0;
            SetFetchingScene(false);
            SetDownloadFlagState(true);
            fetchProgressSprite.gameObject.SetActive(false);
        }
        else if (flag == 1)
        {
            _downloadFlag = flag;
            fetchProgressSprite.gameObject.SetActive(true);
            if (progressLabel != null) progressLabel.text = "Waiting";
        }
        else if (flag == 2)
        {
            _downloadFlag = flag;
            fetchProgressSprite.gameObject.SetActive(true);
        }
    }

    public bool IsBig { get; set; }
    public string SlotMachineId
    {
        get { return _slotMachineId; }
        set
        {
            _slotMachineId = value;
            dirty = true;
        }
    }
    public int UnlockLevel
    {
        get { return _unlockLevel; }
        set
        {
            _unlockLevel = value;
            dirty = true;
        }
    }
    public int MinBet
    {
        get { return _minBet; }
        set
        {
            _minBet = value;
            dirty = true;
        }
    }
    public Texture2D PanelTex
    {
        get { return panelTex; }
        set
        {
            panelTex = value;
            dirty = true;
        }
    }
    #endregion

    #region Public Function
    public void SetFetchingScene(bool st)
    {
        this.fetchingScene = st;
        dirty = true;
    }

    public void SetFetchingData(bool st)
    {
        this.fetchingData = st;
        dirty = true;
    }

    /// <summary>
    /// 设置进度
    /// </summary>
    /// <value>The fetch scene progress.</value>
    public float fetchSceneProgress
    {
        // The fill runs opposite to progress: 0.37 stores fillAmount 0.63, progress 37 and label
        // 37%. The widget hides only when the truncated percent is exactly 100, so 0.999 stays
        // visible at 99%.
        get { return 1.0f - fetchProgressSprite.fillAmount; }
        set
        {
            fetchProgressSprite.fillAmount = 1.0f - value;
            progress = (int)(value * 100);
            if (progressLabel != null) progressLabel.text = (progress.ToString() + "%");
            if (progress == 100)
            {
                fetchProgressSprite.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region GUI Method
    void Update()
    {
        if (dirty)
        {
            // While fetching, the lock group is left as it is, but the artwork below still
            // refreshes.
            if (this.fetchingScene || this.fetchingData)
            {
            }
            else
            {
				// Coming-soon tiles never change the lock group.
				if(Flag != LobbyItemSlotFlag.ComingSoon)
				{
	                if (status == LobbyItemSlotStatus.Active)
	                {
	                    lockedGroup.gameObject.SetActive(false);
	                }
	                else if (status == LobbyItemSlotStatus.Locked)
	                {
	                    lockedGroup.gameObject.SetActive(true);
	                    unlockLevelLabel.text = Strings.getStringByInt((int)UnlockLevel);
	                }
				}
			}
            // A panel texture hides the sprite; a missing sprite name shows loading; otherwise the
            // slot's sprite becomes both the shown and the button's normal sprite.
            string mainSprName = DataStoreAgent.getMainSpriteName(_slotMachineId, false);

            if (PanelTex != null)
            {
                mainSprite.gameObject.SetActive(false);
            }
            else if (string.IsNullOrEmpty(mainSprName))
            {
                mainSprite.gameObject.SetActive(true);
                mainSprite.spriteName = "loading";
            }
            else
            {
                mainSprite.gameObject.SetActive(true);
                mainSprite.spriteName = mainSprName;
                mainSprite.GetComponent<UIButton>().normalSprite = mainSprName;
            }
            dirty = false;
        }
    }

    public void OnClickIcon()
    {
        // OnPress clears the press flag before calling here, so only a call made while still
        // pressed is dropped.
        if (_isOnPress) return;

        // Locked tiles never launch or download.
        if (status == LobbyItemSlotStatus.Locked)
        {
            return;
        }

        if (DataStoreAgent.Instance().IsBuiltinGame(SlotMachineId) ||
            DataStoreAgent.Instance().IsGameAssetBundleCached(SlotMachineId, version))
        {
            StartCoroutine(LobbySceneCtrl.Instance().TriggerGame(SlotMachineId));
        }
        else
        {
            // The flag ends at 1 when the game is already queued and at 2 otherwise. Flag 2 does
            // not rewrite the label, so a Waiting text set by the first call remains until
            // progress arrives.
            if (WebServiceClient.Instance().isDownloadingGab() != null)
            {
                SetDownloadFlag(1);
            }

            SetDownloadFlag(2);

            if (DataStoreAgent.Instance().IsInDownloadQueue(SlotMachineId))
            {
                SetDownloadFlag(1);
            }

            DownloadAssetBundle();
        }
    }

    /// <summary>
    /// Hides the download icon and marks the scene fetch first, so Update leaves the lock group
    /// alone meanwhile. Logs a downSlot analytics event, then again with err or ok.
    /// </summary>
    public void DownloadAssetBundle()
    {
        SetDownloadFlagState(false);
        SetFetchingScene(true);

        WebServiceClient.Instance().SendUserAnalysisToServer("downSlot " + SlotMachineId + " ver " + version);

        try
        {
            DataStoreAgent.Instance().FetchAndCacheRemoteAssetBundle(SlotMachineId, version,
            // 导入资源回调
            null,
            // 进度回调
            progress =>
            {
                // Callbacks arriving after leaving the Lobby scene are dropped and never touch
                // this tile.
                if (Application.loadedLevelName != "Lobby")
                {
                    return;
                }

                // A negative progress value is treated as failure and resets the tile to not
                // downloaded.
                if (progress >= 0)
                {
                    this.fetchSceneProgress = progress;
                }
                else
                {
                    SetDownloadFlag(0);
                }
            },
            succ =>
            {
                if (Application.loadedLevelName != "Lobby")
                {
                    return;
                }
                if (!succ)
                {
                    WebServiceClient.Instance().
                        SendUserAnalysisToServer("downSlot " + SlotMachineId + " ver " + version + " err");

                    SetDownloadFlag(0);
                    Debug.LogError("fetch got null bundle");
                    return;
                }

                WebServiceClient.Instance().
                    SendUserAnalysisToServer("downSlot " + SlotMachineId + " ver " + version + " ok");
                // Success only clears the fetch marker; the progress callback hides the widget
                // when it reaches 100%.
                this.SetFetchingScene(false);
            }
                );
        }
        catch (System.Exception e)
        {
            // Exceptions thrown out of the fetch call are logged as warnings, and the tile keeps
            // its fetching state.
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// Locked tiles ignore presses. On release, under one second without a drag is a click, one
    /// second or more without a drag opens the delete dialog: a 0.4 s tap launches, a 1.5 s hold
    /// asks to delete, and a drag cancels both.
    /// </summary>
    void OnPress(bool isPressing)
    {

        if (status == LobbyItemSlotStatus.Locked) return;

        if (isPressing)
        {
            _isOnPress = true;
            _startPressTime = Time.time;
        }
        else
        {
            _isOnPress = false;
            _deltaTime = Time.time - _startPressTime;
            if (_deltaTime < 1f)
            {
                if (!isOnDrag)
                {
                    OnClickIcon();
                }
                else
                {
                    isOnDrag = false;
                }
            }
            else
            {
                if (!isOnDrag)
                {
                    DeleteSlotGame(SlotMachineId, version);
                }
                isOnDrag = false;
            }
        }
    }

    /// <summary>
    /// Only horizontal movement above one unit per event during a press counts as a drag.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (_isOnPress)
        {
            if (delta.x > 1f)
            {
                isOnDrag = true;
            }
            else if (delta.x < -1f)
            {
                isOnDrag = true;
            }
        }
    }

    /// <summary>
    /// Cancels a running download first, else a queued one, resetting the tile either way; a game
    /// in neither state is left alone.
    /// </summary>
    void OnDoubleClick()
    {
        if (WebServiceClient.Instance().IsDownloadingGAB(SlotMachineId))
        {
            SetDownloadFlag(0);
            WebServiceClient.Instance().DeleteGameFromQueue(SlotMachineId);
            return;
        }
        if (DataStoreAgent.Instance().IsInDownloadQueue(SlotMachineId))
        {
            SetDownloadFlag(0);
            DataStoreAgent.Instance().DelGabDownloadCtxFromQueue(SlotMachineId);
            return;
        }
    }

    /// <summary>
    /// The analytics event is sent before the checks, so it is logged even when nothing is deleted.
    /// Built-in games and games without a cached bundle have nothing to delete.
    /// </summary>
    private void DeleteSlotGame(string slotId, int ver)
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("delSlot " + slotId + " ver " + ver);

        if (DataStoreAgent.Instance().IsBuiltinGame(slotId))
        {
            return;
        }
        if (!DataStoreAgent.Instance().IsGameAssetBundleCached(SlotMachineId, version))
        {
            return;
        }
        // The dialog is parented under the scene's UIRoot and given this tile, the level name, id
        // and version; without a UIRoot no dialog appears.
        GameObject deleteSlotGame = Resources.Load<GameObject>(delGamePrefebPath);
        UIRoot ur = UnityEngine.Object.FindObjectOfType<UIRoot>();
        if (ur == null) return;
        GameObject child = NGUITools.AddChild(ur.gameObject, deleteSlotGame);
        DeleteSlotGame DSG = child.GetComponent<DeleteSlotGame>();
        DSG.item = this;
        DSG._slotName = (DataStoreAgent.GetLevelName(slotId));
        DSG._slotId = slotId;
        DSG._ver = ver;
        child.SetActive(true);
    }

    public void SetSize(int w, int h)
    {
        rootWidget.width = w;
        rootWidget.height = h;
    }

    /// <summary>
    /// Looks up the download child under this object on each call.
    /// </summary>
    public void SetDownloadFlagState(bool stat)
    {
        transform.FindChild("download").gameObject.SetActive(stat);
    }
    #endregion
}
#endregion
