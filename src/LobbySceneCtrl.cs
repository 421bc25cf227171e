/*
 * Runs the lobby scene: it builds the scrolling grid of game tiles from the server's lobby data,
 * reacts to input each frame, and opens the lobby's dialogs and panels. Awake must run first,
 * because it loads the tile prefab table and caches the loading-bar widgets that later steps use.
 * Start then calls UpdateLobby, which edits the item list, lays out a two-row grid in
 * ProcessLobbyDatas and creates one prefab per item. Each slot tile is then set to locked or
 * active and gets its download and data fetches. The two IJSONObj classes at the end turn
 * configuration objects into JSON dictionaries and read them back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LobbySceneCtrl : MonoBehaviour
{
    /// <summary>
    /// Game id polled by CheckGameDataAndLoadForS1 before its level is loaded.
    /// </summary>
    public const string FruiteFiestaId = "s1";
    /// <summary>
    /// itemx is the X step between grid columns in ProcessLobbyDatas, and itemy_half is the Y of
    /// the top row; the bottom row uses -110.
    /// </summary>
    const int itemx = 238, itemy_half = 110, itemy = 220; //horizontal distance
    /// <summary>
    /// Set in Awake, so Instance() returns null until this component has awoken; a later instance
    /// replaces it.
    /// </summary>
    private static LobbySceneCtrl _ins = null;
    /// <summary>
    /// X of the first grid column. Start rescales it by aspect ratio: at 4:3 it becomes
    /// (1.333/1.775)*(-270), which truncates to -202; at 16:9 it stays about -270.
    /// </summary>
    int _startX = -290;
    [SerializeField]
    GameObject _numberRoot;
    [SerializeField]
    GameObject _collectGo;
    [SerializeField]
    GameObject _tournamentUIGO;
    [SerializeField]
    GameObject _touramentGO;
    [SerializeField]
    GameObject _btnJackpot;
    [SerializeField]
    GameObject _backToLobby;

    [SerializeField]
    GameObject _broadcastRoot;

    [SerializeField]
    GameObject _effectCamera;

    [SerializeField]
    UILabel _achStarCountLabel;

    public TweenPosition _tourPosTween = null;

    int _currentCircle = 0;
    /// <summary>
    /// Prefabs keyed by LobbyItemData.type. UpdateLobby indexes this table with each remaining
    /// item's type, so every type left in the list needs an entry here.
    /// </summary>
    private Dictionary<int, GameObject> lobbyItemPrefabs = null;
    /// <summary>
    /// One offset per entry of the lobby item list, at the same index, rebuilt by
    /// ProcessLobbyDatas.
    /// </summary>
    private List<Vector3> itemOffsets = null;

    /// <summary>
    /// Slot logic by gameId. An entry is added only when the id is absent, so a later UpdateLobby
    /// keeps the first component registered for an id.
    /// </summary>
    Dictionary<string, LobbyItemSlot> _lobbySlotItems = new Dictionary<string, LobbyItemSlot>();

    private List<GiftItemData> _listGiftItems;

    public UIScrollView menuView = null;
    public int menuGroupMargin = 0;
    public Vector3 menuGroupOffset = new Vector3(0f, 0f, 0f);
    private Transform lobbyBG = null;
    public ExitLobbyDlgLogic exitDlg = null;
    public NewUserBonusDlgLogic newUserBonusDlg = null;
    public Vector3 menuViewStartPos;
    public Transform CoinImage = null;
    public Transform _CoinStarPos = null;
    public GameObject snowEffObj = null;
    public Vector3 snowForceOrg = new Vector3(0f, -1f, 0f);

    public UITexture myHead = null;
    public UILabel promptLabel = null;
    public EventDelegate lobbyLoadDone = null;

    float GIFT_INTERVAL = 100f;

    public static LobbySceneCtrl Instance()
    {
        return _ins;
    }

    public LobbyData lobbyData { get; private set; }

    void OnLobbyBGClick(GameObject go)
    {
        Instance().SetMenuViewActive(true);
    }

    /// <summary>
    /// Loads the prefab table and caches the loading bar's sprite and label, which TriggerGame
    /// reads. It needs _loadingGO to have a "progres" child holding a "label" child.
    /// </summary>
    void Awake()
    {
        _ins = this;
        Messenger.AddListener("GAME_MSG_ON_RATE_DLG_POPUP", OnRateDlgPopup);
        Messenger.AddListener("UpdateAchStarCount", UpdateAchStarCount);
        lobbyItemPrefabs = new Dictionary<int, GameObject>();
        string folder = "Lobby/Prefabs/";
        lobbyItemPrefabs[3] = Resources.Load<GameObject>(folder + "newLobbyItemSlot");
        lobbyItemPrefabs[0] = Resources.Load<GameObject>(folder + "LobbyItemComingSoon");
        lobbyItemPrefabs[4] = Resources.Load<GameObject>(folder + "LobbyItemPromo");
        lobbyItemPrefabs[5] = Resources.Load<GameObject>(folder + "newLastSlot");
        itemOffsets = new List<Vector3>();

        WebServiceClient.Instance().SendUserAnalysisToServer("entLobby");
        DALROVANAnalyticsKitBase.Instace().LogEvent("enter_lobby");

        // With promptDuration still 0, Update starts fading the prompt at once, and it is fully
        // hidden after promptFadeDuration (1 s).
        promptSetTime = Time.time;
        DataStoreAgent.Instance().UpdateUserPic(myHead, DataStoreAgent.Instance().userPicID);

        Transform progress = _loadingGO.transform.FindChild("progres");
        _uiSprite = progress.gameObject.GetComponent<UI2DSprite>();
        Transform label = progress.FindChild("label");
        _uiLabel = label.gameObject.GetComponent<UILabel>();
	}

    /// <summary>
    /// Shows the text at full alpha and restarts the timer. Update keeps it opaque for `duration`
    /// seconds and then fades it linearly over promptFadeDuration; with the default 6 s, alpha is
    /// 0.5 at 6.5 s and 0 from 7 s.
    /// </summary>
    public void SetPromptLabel(string content, float duration = 6.0F)
    {
        promptLabel.text = content;
        promptLabel.alpha = 1f;
        promptSetTime = Time.time;
        promptDuration = duration;
    }

    float promptFadeDuration = 1f;

    /// <summary>
    /// Each frame: Escape toggles the exit dialog, strong tilt steers the snow, the prompt fades,
    /// and the achievement badge refreshes.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (exitDlg.GetStatus() == true)
                exitDlg.SetStatus(false);
            else
                exitDlg.SetStatus(true);
        }
        // Only tilt beyond 0.5 changes the force, and the last value stays while the device is
        // level again. With acceleration.x of 0.8 the force becomes (1.6, -1, 0) for the default
        // origin.
        if (Mathf.Abs(Input.acceleration.x) > 0.5)
        {
            snowEffObj.GetComponent<ParticleAnimator>().force = new Vector3(
                snowForceOrg.x + Input.acceleration.x * 2, snowForceOrg.y, snowForceOrg.z);
        }
        //handle prompt label
        if (Time.time > promptSetTime + promptDuration + promptFadeDuration)
            promptLabel.alpha = 0f;
        else if (Time.time > promptSetTime + promptDuration)
        {
            // Fraction of the fade elapsed; 0.25 s into a 1 s fade gives alpha 0.75.
            var ratio = (Time.time - (promptSetTime + promptDuration)) / promptFadeDuration;
            promptLabel.alpha = 1f - ratio;
        }

        UpdateAchStarCount();
	}

    /// <summary>
    /// Handles the rate broadcast. If the achievement UI is showing, it only sets isRatePopup, so a
    /// later RateDialogPopup can raise it again. Otherwise it reuses the dialog object or creates
    /// it once under the UIRoot.
    /// </summary>
    void OnRateDlgPopup()
    {
        if (GameAchievementUI._instance != null && GameAchievementUI.Instance.IsShowing())
        {
            StoreKeys.isRatePopup = true;
            return;
        }
        
        if (_rateDlgGO != null)
            _rateDlgGO.SetActive(true);
        else
        {
            if (_uiRootGO == null)
                _uiRootGO = FindObjectOfType<UIRoot>().gameObject;

            GameObject modal = Resources.Load<GameObject>("Prefabs/5xing");
            _rateDlgGO = GameObject.Instantiate(modal) as GameObject;
            _rateDlgGO.transform.parent = _uiRootGO.transform;
            _rateDlgGO.name = "RATE";
            // Reparenting through transform.parent keeps world scale, so local scale is reset to 1
            // to fit the UI root.
            _rateDlgGO.transform.localScale = new Vector3(1, 1, 1);
            _rateDlgGO.SetActive(true);
        }
    }

    /// <summary>
    /// Only acts when isRatePopup is set. A missing "rate_times" value is stored as 3, the dialog
    /// is broadcast only while the count is above 0, and the flag is cleared either way; the count
    /// is not decremented here.
    /// </summary>
    void RateDialogPopup()
    {
        DALROVANAnalyticsKitBase.Instace().BeginLogEvent("rateDlgPopup");
        if (StoreKeys.isRatePopup)
        {
            int? rateTimes = LocalStorageHelper.GetMiscIntConf("rate_times");
            if (!rateTimes.HasValue)
            {
                LocalStorageHelper.UpdateMiscIntConf("rate_times", 3);
                rateTimes = 3;
            }

            if (rateTimes.GetValueOrDefault() > 0)
                Messenger.Broadcast("GAME_MSG_ON_RATE_DLG_POPUP");
            StoreKeys.isRatePopup = false;
        }
    }

    GameObject _rateDlgGO = null;
    GameObject _uiRootGO = null;

    float promptSetTime = 0.0F;

    float promptDuration = 0f;

    public GameObject _loadingGO = null;

    UI2DSprite _uiSprite = null;
    UILabel _uiLabel = null;

    void Start()
    {
        // Ratio of the current aspect to 1.775 (about 16:9), applied to the start X moved 20 units
        // right.
        _startX = (int)((float)Screen.width / (float)Screen.height / 1.775f * (_startX + 20f));
        // fetchPopAd calls back at once with true, so this callback runs synchronously inside
        // Start, before UpdateLobby builds the tiles.
        prepare(() =>
        {
            // Users with free spins left get the profile prompt (only when no name is set) and the
            // new-user bonus dialog. None of the other popups are shown to them.
            if (DataStoreAgent.Instance().GetInterSceneParamInt("new_user_free_cnt") > 0)
            {
                if (!StoreKeys.isNotShowProfileUI && string.IsNullOrEmpty(DataStoreAgent.Instance().name))
                {
                    StoreKeys.isNotShowProfileUI = true;
                    SetUserProfileUI.Inst.Show();
                }
                newUserBonusDlg.SetStatus(true);
            }
            else
            {
                if (StoreKeys.isRatePopup)
                    StartCoroutine(Utilities.DelayAction(3f, () => RateDialogPopup()));

                if (StoreKeys.isNotShowPromo) return; //避免重复弹出提示

                StoreKeys.isNotShowPromo = true;
                if (!StoreKeys.isVipPrivPopup)
                {
                    StoreKeys.isVipPrivPopup = true;
                    PopupVipPrivDlg();
                }

                //activity gift
                LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
                // Shows the novice gift only when the store reports one; BringGiftModal skips it
                // if a gift modal is already open.
                GiftItemData noviceGiftMaybeAvailable = DataStoreAgent.Instance().GetNoviceGiftDataIfAvailable();
                if (noviceGiftMaybeAvailable != null)
                    BringGiftModal(noviceGiftMaybeAvailable);
            }
        });

		UpdateLobby();
        UpdateAchStarCount();
    }

    void PopupVipPrivDlg()
    {
        StartCoroutine(Utilities.DelayAction(0.8f,()=> VipWelcome.Instance.Show()));
    }

    void fetchPopAd(Action<bool> callback)
    {
        callback(true);
    }

    void prepare(Action callback)
    {
        fetchPopAd((bool succ) => callback());
    }

    public void UpdateMyHead()
    {
        DataStoreAgent.Instance().UpdateUserPic(myHead, DataStoreAgent.Instance().userPicID);
    }

    /// <summary>
    /// Fetches the gift image first and shows the modal only if the image arrived and the scene is
    /// still "Lobby", since the user may have left during the download. A failed fetch is reported
    /// and nothing is shown.
    /// </summary>
    void BringGiftModal(GiftItemData gid)
    {
        if (GiftModalLogic.Inst().IsShowing())
            return;

        DataStoreAgent.Instance().FetchPictureWithCache(gid.image, (Texture2D tex) =>
        {
            if (tex == null)
            {
                WebServiceClient.Instance().SendUserAnalysisToServer("downGiftPicErr");
                Debug.LogError("fetch bg pic err");
                return;
            }

            if (Application.loadedLevelName == "Lobby")
            {
                WebServiceClient.Instance().SendUserAnalysisToServer("popGift");
                //gift bg
                GiftModalLogic.Inst().SetBgImage(tex);
                GiftModalLogic.Inst().Show(gid, () => { });
            }
        });
    }

    /// <summary>
    /// The tile keeps its default panel on a failed fetch; only a non-null texture replaces it.
    /// </summary>
    void ProcessLobbyItemSlotPanel(LobbyItemSlot item, string panelURL)
    {
        DataStoreAgent.Instance().FetchPictureWithCache(panelURL, (Texture2D tex) =>
        {
            if (null == tex)
                Debug.LogError("fetch pic at " + panelURL + " failed!");
            else
                item.PanelTex = tex;
        });
    }

    /// <summary>
    /// Chooses the tile's download state in priority order: built-in or already cached games need
    /// nothing. A game another caller is downloading joins that download, and a queued game shows
    /// the wait flag. Any other game gets its download flag, so a download can be started from the
    /// tile.
    /// </summary>
    public void ProcessLobbyItemSlotSceneVersion(LobbyItemSlot item, string gameId, int sceneVer, string downloadURL)
    {
        //if it's built-in game, just return
        if (DataStoreAgent.Instance().IsBuiltinGame(gameId))
            return;

        //if the asset bundle has been downloaded and cached, don't fetch any more
        if (DataStoreAgent.Instance().IsGameAssetBundleCached(gameId, sceneVer))
            return;

        //if the game asset bundle has been downloading by others, go to downloading state directly
        if (WebServiceClient.Instance().IsDownloadingGAB(gameId))
        {
            item.SetDownloadFlag((int)LobbyItemSlotDownloadFlag.Downloading);
            item.DownloadAssetBundle();
            return;
        }

        //if the download queue already contain this game, go to waiting state
        if (DataStoreAgent.Instance().IsInDownloadQueue(gameId))
        {
            item.SetDownloadFlag((int)LobbyItemSlotDownloadFlag.Wait);
            return;
        }

        item.SetDownloadFlagState(true);
    }

    /// <summary>
    /// Marks the tile as fetching until the game data for this version is cached. A null result is
    /// only logged, so the tile keeps showing the fetching state.
    /// </summary>
    void ProcessLobbyItemSlotDataVersion(LobbyItemSlot item, string gameId, int dataVer)
    {
        if (DataStoreAgent.Instance().IsGameDataCached(gameId, dataVer))
            return;

        item.SetFetchingData(true);
        DataStoreAgent.Instance().FetchAndCacheRemoteGameData(gameId, dataVer, (data) =>
        {
            if (data == null)
                Debug.LogError("fetch got null game data");
            else
                item.SetFetchingData(false);
        });
    }

    /// <summary>
    /// Waits for end of frame so that the menu's start position and a zero clip offset are set
    /// after the frame's other updates, including those after the ResetPosition call in
    /// UpdateLobby.
    /// </summary>
    IEnumerator ResetMenuGroupsPosition()
    {
        yield return new WaitForEndOfFrame();
        menuView.transform.localPosition = menuViewStartPos;
        menuView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
    }

    /// <summary>
    /// Rebuilds the tile grid. The steps run in this order: old tiles are destroyed, except the
    /// "tourament" child, and the list is edited (social and collect items out, promo in).
    /// ProcessLobbyDatas then pads the list and fills itemOffsets before the loop indexes
    /// itemOffsets[j], and the gift list is refreshed last.
    /// </summary>
    public void UpdateLobby()
    {
        // Destroy is deferred to the end of the frame, so removing children while enumerating the
        // transform is allowed.
        foreach (Transform child in menuView.transform)
        {
            if (child.name == "tourament")
                continue;
            Destroy(child.gameObject);
        }

        LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
		this.lobbyData = lobbyData;

		// The helpers below edit this list in place, so the loop sees the filtered, promo-prefixed
		// and padded list.
		List<LobbyItemData> itemsData = lobbyData.items;
        ArrangeSocialItem(itemsData);
        ArrangeCollectItem(itemsData);
        ProcessPromoItem(itemsData);
        
        long exp_value = DALROVAN.Data.DataManager.Instance.GetUserExp();
        List<long> _ = DALROVAN.Data.DataManager.Instance.GetLevelData(exp_value);
        long myLevel = 100L;
        // The first entry of the level data is taken as the level; if there is none, level 100 is
        // assumed, which leaves every slot with unlockLevel up to 100 unlocked.
        if (_ != null && _.Count > 0) myLevel = _[0];
        
        Umeng.GA.SetUserLevel((int)myLevel);
        Umeng.GA.StartLevel(myLevel.ToString());
        
        ProcessLobbyDatas(lobbyData);
        // Stagger for data fetches: the tile at index j starts fetching after j*0.8 s, so index 3
        // waits 2.4 s.
        float wait = 0.8f;

        // All tiles go under one container widget; the int.MaxValue depth draws it above its
        // siblings.
        UIWidget view = NGUITools.AddWidget<UIWidget>(menuView.gameObject, int.MaxValue);
        view.transform.localPosition = new Vector3(0f, 0f, 0f);
        for (int j = 0; j < itemsData.Count; ++j)
        {
            LobbyItemData lid = itemsData[j];
            GameObject go = null;
            go = NGUITools.AddChild(view.gameObject, lobbyItemPrefabs[lid.type]);
            go.name = lid.gameId;
            go.transform.localPosition = menuGroupOffset + itemOffsets[j];

            if (lid.type == 3)
            {
                // size packs width in the low 16 bits and height in the high 16 bits. The default
                // 0x00010002 means 2 wide and 1 high, and only widths above 2 count as big tiles.
                int xcount = lid.size & 0xFFFF;
                int ycount = lid.size >> 0x10;

                LobbyItemSlot logic = go.transform.FindChild("BGSprite").GetComponent<LobbyItemSlot>();
                logic.version = lid.sceneVersion;
                logic.UnlockLevel = lid.unlockLevel;
                logic.MinBet = lid.minBet;
                logic.SlotMachineId = lid.gameId;
                logic.IsBig = (xcount > 2 ? true : false);
                logic.SetFlag((LobbyItemSlotFlag)lid.flag, logic.IsBig);
                logic.SetJackpotPool(lid.jackpotPool);

                if (!_lobbySlotItems.ContainsKey(lid.gameId))
                    _lobbySlotItems.Add(lid.gameId, logic);
                // Slots with flag 5 skip the lock check, the download setup and the data fetch.
                if (lid.flag == 5)
                {
                }
                else
                {
                    // A slot is locked when it needs a higher level than the player has; only
                    // active slots fetch scene, data and panel resources.
                    if (lid.unlockLevel > myLevel)
                        logic.status = LobbyItemSlotStatus.Locked;
                    else
                    {
                        logic.status = LobbyItemSlotStatus.Active;
                        ProcessLobbyItemSlotSceneVersion(logic, lid.gameId, lid.sceneVersion, lid.downloadURL);
                        // lid and logic are declared inside the loop, so each delayed call keeps
                        // its own item; j*wait is evaluated now.
                        StartCoroutine(Utilities.DelayAction(j * wait, () => ProcessLobbyItemSlotDataVersion(logic, lid.gameId, lid.dataVersion)));
                        if (!string.IsNullOrEmpty(lid.panelURL))
                            ProcessLobbyItemSlotPanel(logic, lid.panelURL);
                    }
                }
            }
            else if (lid.type == 2)
            {
                LobbyItemCollect logic = go.GetComponent<LobbyItemCollect>();
                logic.Reload();
            }
            else if (lid.type == 4)
                go.GetComponent<LobbyItemPromo>().SetData(DataStoreAgent.Instance().GetPromoData());
        }

        menuView.ResetPosition();
        StartCoroutine(ResetMenuGroupsPosition());

        if (DataStoreAgent.Instance().GetLobbyData().giftsConf != null)
        {
            // Inserting each entry at index 0 stores the gifts in reverse configuration order.
            _listGiftItems = new List<GiftItemData>();
            
            foreach (GiftItemData _t in DataStoreAgent.Instance().GetLobbyData().giftsConf.items)
                _listGiftItems.Insert(0, _t);
        }
    }

    /// <summary>
    /// Shows the badge with the count when the player has achievement stars, and hides the badge's
    /// parent otherwise. Update calls it every frame and the "UpdateAchStarCount" message calls it
    /// too.
    /// </summary>
    void UpdateAchStarCount()
    {
        int achStarCount = GameAchievement.Instance.GetPlayerAchStarCount();
        if (achStarCount > 0)
        {
            _achStarCountLabel.transform.parent.gameObject.SetActive(true);
            _achStarCountLabel.gameObject.SetActive(true);
            _achStarCountLabel.text = achStarCount.ToString();
        }
        else
            _achStarCountLabel.transform.parent.gameObject.SetActive(false);
    }

    public void HandleBuyClick()
    {
        // The click is reported before the IsShowing check, so it is counted even when the shop is
        // already open.
        WebServiceClient.Instance().SendUserAnalysisToServer("clkShopInLobby coin " + LobbyManager.Instance()._myCashLabel.text);
        if (ShopCtrl.Instance().IsShowing())
            return;

        ShopCtrl.Instance().Show(() =>
            {
            }, "Lobby");
        
        DALROVANAnalyticsKitBase.Instace ().LogEvent ("open_shop", new Dictionary<string, string>() {{"from", "lobby"}});
    }

    private void PopAndZoomLastedGame(List<LobbyItemData> itemsData)
    {
        LobbyItemData itemLast = null;
        if (itemLast != null)
        {
            itemLast.size = 0x00010004;
            itemLast.position = 0x00010000;
            if (itemLast.flag == 3)
            {
                itemLast.flag = 4;
            }
            itemsData.Insert(0, itemLast);
        }
    }

    /// <summary>
    /// Removes only the first type-1 item; any later ones stay in the list.
    /// </summary>
    private void ArrangeSocialItem(List<LobbyItemData> itemsData)
    {
        LobbyItemData item = null;
        for (int i = 0; i < itemsData.Count; ++i)
        {
            if (itemsData[i].type == 1)
            {
                item = itemsData[i];
                itemsData.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Removes the first type-2 item from the grid list, because the collect item is shown by the
    /// separate _collectGo widget, which is reloaded here.
    /// </summary>
    private void ArrangeCollectItem(List<LobbyItemData> itemsData)
    {
        LobbyItemData item = null;
        for (int i = 0; i < itemsData.Count; ++i)
        {
            if (itemsData[i].type == 2)
            {
                item = itemsData[i];
                itemsData.RemoveAt(i);
                break;
            }
        }
        LobbyItemCollect itemCollect = _collectGo.GetComponent<LobbyItemCollect>();
        itemCollect.Reload();
    }

    /// <summary>
    /// Puts a synthetic promo tile (type 4) at the front unless there is no promo or its expiry,
    /// converted to UTC, has passed.
    /// </summary>
    private void ProcessPromoItem(List<LobbyItemData> itemsData)
    {
        PromoItemData promo = DataStoreAgent.Instance().GetPromoData();
        if (promo == null || promo.expireTime.ToUniversalTime() < DateTime.UtcNow)
            return;
        LobbyItemData item = new LobbyItemData();
        item.type = 4;
        item.gameId = promo.id;
        itemsData.Insert(0, item);
    }

    private void CombineNewGames2LobbyItemDatas(List<LobbyItemData> itemsData)
    {
    }

    int i;
    int value = 0;
    LobbyItemSlot slotItem;
    string _key;

    /// <summary>
    /// Lays items out in columns of two rows: position 0 is the top row (y 110) and 1 the bottom (y
    /// -110). Two normal items fill a column, while a wide item (width above 2) moves on one column
    /// without changing the row. The list is padded with type-0 items: 4 items gain 2, which fill a
    /// new column, and 3 items gain 1, which fills the bottom of column 1. Afterwards itemOffsets
    /// and the list have the same count.
    /// </summary>
    void ProcessLobbyDatas(LobbyData lobbyData)
    {
        List<LobbyItemData> itemsData = lobbyData.items;
        int position = 0, x = 0;
        itemOffsets.Clear();
        int __targetY = 0;
        int additionalElement = 0;
        if ((itemsData.Count) % 2 == 0)
            additionalElement = 2;
        else
            additionalElement = 1;
        // The loop bound is fixed before padding; each added item raises itemsData.Count, so i
        // reaches the padded entries.
        int _sizeForLoop = itemsData.Count + additionalElement;
        for (int i = 0; i < _sizeForLoop; ++i)
        {
            LobbyItemData lid = null;
            if (i >= itemsData.Count)
            {
                if (i > itemsData.Count && position == 0)
                    return;
                lid = new LobbyItemData();
                lid.type = 0;
                itemsData.Add(lid);
            }
            else
                lid = itemsData[i];

            // Items without a size get the default 2 by 1.
            if (lid.size == 0)
                lid.size = 0x00010002;

            if (position == 0)
                __targetY = itemy_half;
            else
                __targetY = -110;

            // Offset for the current slot, for example column 2 with start X -270 gives x = -270 +
            // 2*238 = 206.
            itemOffsets.Add(new Vector3(_startX + x * itemx, __targetY, 0));

            int xcount = lid.size & 0xFFFF;
            int ycount = lid.size >> 0x10;

            if (xcount > 2)
                x = x + 1;//wide
            else
            {
                position = position + 1;
                if (position == 2)
                    x = x + 1;
                position = position % 2;
            }
            // Packs the column in the high 16 bits and the row in the low bits. It is written
            // after advancing, so it holds the slot the next item will take.
            lid.position = (x << 0x10) | position;
        }
    }

    /// <summary>
    /// Switches to the tournament view: shows its UI, fades the menu out and the tournament list
    /// in, and hides the lobby widgets except the back button. BackFromToutnament undoes these
    /// steps.
    /// </summary>
    public void ToutnamentOnClick()
    {
        _tournamentUIGO.SetActive(true);
        TournamentUI.Inst.Show();
        menuView.gameObject.GetComponent<TweenAlpha>().PlayReverse();
        TournamentUI.Inst._scrollViewRoot.gameObject.GetComponent<TweenAlpha>().PlayForward();
        _effectCamera.SetActive(false);
        _touramentGO.SetActive(false);
        _btnJackpot.SetActive(false);
        _broadcastRoot.SetActive(false);
        _backToLobby.SetActive(true);
    }

    /// <summary>
    /// Waits 0.4 s before restoring the lobby widgets and fading the menu back in. It also
    /// reactivates menuView, in case it was turned off.
    /// </summary>
    public void BackFromToutnament()
    {

        StartCoroutine(Utilities.DelayAction(0.4f, () =>
        {
            _tournamentUIGO.SetActive(false);
            _backToLobby.SetActive(false);
            _touramentGO.SetActive(true);
            menuView.gameObject.SetActive(true);
            menuView.gameObject.GetComponent<TweenAlpha>().PlayForward();
            _btnJackpot.SetActive(true);
            _broadcastRoot.SetActive(true);
            _effectCamera.SetActive(true);
        }));
    }


    public void AchieveOnClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkAch");
        GameAchievementUI.Instance.Show();
        DALROVANAnalyticsKitBase.Instace().LogEvent("open_achieve", new Dictionary<string, string>() {{"from", "lobby"}});
    }

	public void VIPOnClick()
	{
        WebServiceClient.Instance().SendUserAnalysisToServer("clkVip");
        VIPDialogUI.Instance.Show();

        DALROVANAnalyticsKitBase.Instace ().LogEvent ("open_vip", new Dictionary<string, string>() {{"from", "lobby"}});
    }

    public void SettingOnClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkSetts");
        DALROVANAnalyticsKitBase.Instace().LogEvent("openSetts");
        SettingUI.Inst.Show();
    }

    public void WheelGameOnClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkWheelGame");
        DALROVANAnalyticsKitBase.Instace().LogEvent("playWheelGame");
        // Loads the wheel game scene after 0.08 s rather than at once.
        StartCoroutine(Utilities.DelayAction(0.08f, () => Application.LoadLevel("WheelGame")));
    }

    public void LeaderBoardOnClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkBoard");
        LeaderBoardUI.Inst.Show();
    }

    public void FriendsOnClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkFriend");
        FriendsUI.Inst.Show();
    }

    public void JackpotNetOnClick()
    {
        // Each click creates a new JackpotNet panel in the UI root and activates it.
        var _go = PrefebFactory.CreateInRoot("JackpotNet");
        JackpotNetUI _ui = _go.GetComponent<JackpotNetUI>();
        _go.SetActive(true);
    }

    /// <summary>
    /// Reports the click, then opens the message panel only if it isn't already showing.
    /// </summary>
    public void HandleMessageClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkMsg");
        if (MessageCtrl.Instance.IsShowing())
            return;

        MessageCtrl.Instance.Show(() =>
            {
            });

        DALROVANAnalyticsKitBase.Instace().LogEvent("open_message", new Dictionary<string, string>() {{"from", "lobby"}});
    }

    public void HandleMyInfoClick()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkMyInfo coin " + LobbyManager.Instance()._myCashLabel.text);
        if (MyDetailInfoCtrl.Instance().IsShowing())
            return;

        MyDetailInfoCtrl.Instance().Show(() => {
        });

        DALROVANAnalyticsKitBase.Instace ().LogEvent ("open_myinfo", new Dictionary<string, string>() {{"from", "lobby"}});
    }

    public void SetMenuViewActive(bool st)
    {
        menuView.gameObject.SetActive(st);
    }

    /// <summary>
    /// Starts the loading sequence for game "s3".
    /// </summary>
    public void TriggerNewUserBonus()
	{
		StartCoroutine(TriggerGame("s3"));
	}

	/// <summary>
	/// Polls once per frame until game data for FruiteFiestaId exists, then loads its level. If the
	/// data never appears, it keeps polling for as long as the coroutine runs.
	/// </summary>
	IEnumerator CheckGameDataAndLoadForS1()
	{
		while(true)
		{
			if ((DataStoreAgent.Instance().GetGameData(FruiteFiestaId) == null))
				yield return null;
			else
				break;
		}

		string lvlName = DataStoreAgent.GetLevelName(FruiteFiestaId);
		Application.LoadLevel(lvlName);
	}

	/// <summary>
	/// Turns off the gold shine under a fixed path below the UIRoot; it does nothing if the root or
	/// path is missing.
	/// </summary>
	void DisableCollectShineEffect()
	{
		var _rootGo = GameObject.FindObjectOfType<UIRoot>();
		
		if (_rootGo != null)
		{
			var _goldShiny = _rootGo.transform.FindChild("xiaui/LobbyItemCollect/tokenCountLabel/GoldShineEffect");
			if (_goldShiny!=null)
				_goldShiny.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the loading bar at 0.1 and asks the store to load the scene. It then raises the fill
	/// linearly over 1.35 s: at 0.675 s the fill is 0.6 and the label reads "60%". If the fill
	/// reads exactly 1, the label shows 99% and the loop stops; otherwise it ends when the time is
	/// up.
	/// </summary>
	public IEnumerator TriggerGame(string slotMachineId)
	{
		_loadingGO.SetActive(true);
		_uiSprite.fillAmount = 0.1f;

		DataStoreAgent.Instance().LoadScene(slotMachineId, 1);

		float startTime = Time.time; //linear-speed
		while (Time.time - startTime < 1.35f)
		{
			_uiSprite.fillAmount = (Time.time - startTime) / 1.35f + 0.1f;
			if (_uiSprite.fillAmount==1)
			{
				_uiLabel.text =  string.Format("{0:0%}", _uiSprite.fillAmount - 0.01f);

				break;
			}
			_uiLabel.text =  string.Format("{0:0%}", _uiSprite.fillAmount);
			yield return null;
		}
	}

	GiftItemData gid;

	DateTime dt;

}

/// <summary>
/// Shield configuration with flags for rookie and customer users, an integer list for each, a
/// multiplier and a duration in minutes.
/// </summary>
public class ShieldInfoConf : IJSONObj
{
    public bool _rookie;
    public List<int> _rookieDataList;
    public bool _customer;
    public List<int> _customerDataList;
    public int _multiAmount;
    public int _shieldMinute;

    public ShieldInfoConf() {}

    #region IJSONObj stuffs
    /// <summary>
    /// Always writes the booleans and both numbers, and writes each list only when it isn't null.
    /// </summary>
    public Dictionary<String, System.Object> ToJSONObj()
    {
        Dictionary<String, System.Object> objDict = new Dictionary<String, System.Object>();
        objDict["rookie"] = _rookie;
        if (_rookieDataList != null)
            objDict["rookieShield"] = _rookieDataList;
        objDict["customer"] = _customer;
        if (_customerDataList != null)
            objDict["customerShield"] = _customerDataList;
        objDict["multiAmount"] = _multiAmount;
        objDict["shieldMinute"] = _shieldMinute;
        return objDict;
    }

    /// <summary>
    /// Resets the numbers to 0 and the flags to false before reading, so missing keys give those
    /// defaults. The lists keep their old values when their keys are absent. Always returns true.
    /// </summary>
    public bool LoadFromJSONObj(Dictionary<String, System.Object> objDict)
    {
        _multiAmount = 0;
        int? amount = Utilities.parseIntFromJsonDict(objDict, "multiAmount");
        if (amount.HasValue)
            _multiAmount = amount.Value;

        _shieldMinute = 0;
        int? _minute = Utilities.parseIntFromJsonDict(objDict, "shieldMinute");
        if (_minute.HasValue)
            _shieldMinute = _minute.Value;

        _rookie = false;
        // Any value whose text lowercases to "true" counts, so both a bool true ("True") and the
        // string "TRUE" set the flag.
        if (objDict.ContainsKey("rookie")
            && objDict["rookie"].ToString().ToLower() == "true")
            _rookie = true;

        _customer = false;
        if (objDict.ContainsKey("customer")
            && objDict["customer"].ToString().ToLower() == "true")
            _customer = true;

        if (objDict.ContainsKey("rookieShield"))
        {    
            // Entries are parsed with int.Parse on their text, so a value such as "1.5" throws a
            // FormatException. A value that isn't a List<object> leaves the list unchanged.
            List<System.Object> data = objDict["rookieShield"] as List<System.Object>;
            if (data != null)
            {
                _rookieDataList = new List<int>();
                foreach (var data_unit in data)
                    _rookieDataList.Add(
                        int.Parse(data_unit.ToString()
                        ));
            }
        }

        if (objDict.ContainsKey("customerShield"))
        {    
            List<System.Object> data = objDict["customerShield"] as List<System.Object>;
            if (data != null)
            {
                _customerDataList = new List<int>();
                foreach (var data_unit in data)
                    _customerDataList.Add(
                        int.Parse(data_unit.ToString()
                        ));
            }
        }

        return true;
    }
    #endregion
}

/// <summary>
/// social connect conf
/// </summary>
public class SocialConnectConf : IJSONObj
{
    public int reward;

    public SocialConnectConf() {}

    #region IJSONObj stuffs
    public Dictionary<String, System.Object> ToJSONObj()
    {
        Dictionary<String, System.Object> objDict = new Dictionary<String, System.Object>();
        objDict["reward"] = reward;
        return objDict;
    }

    /// <summary>
    /// Returns false without touching reward when "reward" is missing or can't be read as an int.
    /// </summary>
    public bool LoadFromJSONObj(Dictionary<String, System.Object> objDict)
    {
        int? _l = Utilities.parseIntFromJsonDict(objDict, "reward");
        if (!_l.HasValue)
        {
            return false;
        }
        reward = _l.Value;   
        return true;
    }
    #endregion
}
