/*
 * Runs one slot-machine scene. Awake finds the NGUI widgets under the bottom, top and main objects
 * and registers Messenger listeners, and Start builds five reels of tiles and picks a starting
 * bet. A spin goes through OnSpin, which starts GetSpinResult (polls SlotProtoHandler for the
 * server ack) and DoRollFirstOnNetwork (reel animation) side by side. ParseSpinResult fills
 * _result; the last reel's stop calls OnRollOver, which plays the pre-line mini-games and then
 * ProcessResult. ProcessResult shows line wins, plays the post-line mini-games and ends with an
 * action that chains free spins or auto spins. The _slotData.isInput flag gates new spins and is
 * set back to true where a spin ends or fails.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using MiniJSON;
using Holoville.HOTween;
using Vectrosity;

using DALROVAN.Data;
using DALROVAN.Slots;
using DALROVAN.Protocol.slot;

// Note: public slot base class
public class SlotBase : MonoBehaviour
{
	/// <summary>
	/// Resources path of the tip prefab shown when a higher bet step or auto-spin count is locked;
	/// both DisplayBetLineTips and DisplayAutoSpinUnlockTips instantiate it.
	/// </summary>
	private string lockTipsPrefeb = "Prefabs/lockTips";
	/// <summary>
	/// Prefix of the lock tip text; the unlocking level number is appended to it.
	/// </summary>
	private string unlockTips = "Unlocks at level ";
	/// <summary>
	/// Seconds GetSpinResult keeps polling for a spin ack; RepeatLoop also stops padding the reel
	/// spin once this much time has passed since _startSpinTime.
	/// </summary>
	protected const float SPIN_TIME_OUT = 10f;
	private const long PROMO_CHIP_THRES = 3000;
	public const bool DEBUG = false;

	/// <summary>
	/// Key used in Awake to fetch the SlotEngine from GameManager; InitArena also checks it for the
	/// s10 layout. If it is not set in the inspector, Awake logs an error and later engine calls
	/// fail.
	/// </summary>
	[SerializeField] protected SlotGameName _slotGameName;
	/// <summary>
	/// Free-spin state. isFreePlay and freePlayCount are overwritten from every parsed spin ack,
	/// and freeTotalMoney is summed by FreeSpinHandler across a free-spin round.
	/// </summary>
	protected FreePlayData _freePlayData = new FreePlayData();
	/// <summary>
	/// Per-session bet, cash, win and experience state that nearly every method reads or writes;
	/// its isInput field is the gate OnSpin checks before starting a spin.
	/// </summary>
	protected SlotData _slotData = new SlotData();

	/// <summary>
	/// Created on first use by DisplayBetLineTips and hidden again when a spin starts.
	/// </summary>
	private GameObject betUnlockTipsGO;
	private GameObject autoSpinUnlockTipsGO;
	
	/// <summary>
	/// Effect prefab loaded in Awake and played on the spin button each time OnSpin runs with the
	/// button enabled.
	/// </summary>
	private GameObject _aperturePrefab;
	
	/// <summary>
	/// Template cloned for every reel tile; it must carry a ReelItem component because the arena
	/// builders call GetComponent&lt;ReelItem&gt; on each clone.
	/// </summary>
	[SerializeField] protected GameObject cellItemPrefab;
	/// <summary>
	/// Its parent is the anchor target for the broadcast bar built in Awake, and its FxFreeGame
	/// child is hidden by ShowFreeResult.
	/// </summary>
	[SerializeField] protected GameObject _fxCamera;
	
	private UILabel _myCashLabel;
	private UILabel _totalLinesLabel;
	private UILabel _betPerLineLabel;
	private UILabel _totalBetLabel;
	private UILabel _winLabel;
	private UILabel _freeSpinsLabel;
	private UILabel _myNameLabel;
	private UILabel _freeTotalWinLabel;
	private UILabel _freeSpinTotalLabel;
	
	/// <summary>
	/// Parent transform under which InitArenaInternal and InitArenaInternalForS10 create the reel
	/// objects.
	/// </summary>
	[SerializeField] protected GameObject _baseRoot;
	/// <summary>
	/// Selects the reel layout in InitArena: LINE4X5 builds eight tiles per reel and no line
	/// manager, LINE3X5 builds six tiles per reel plus a SlotLineManager.
	/// </summary>
	[SerializeField] private SLOTLINE _line;
	/// <summary>
	/// Serialized, but Awake replaces it with the "Top" sibling of _bottom, so the inspector value
	/// is not used.
	/// </summary>
	[SerializeField] protected GameObject _top;
	[SerializeField] protected GameObject _bottom;
	[SerializeField] protected GameObject gameMain;
	[SerializeField] protected GameObject _miniGame;
	
	/// <summary>
	/// The "projectRect" child of gameMain; it is passed to the line manager so win lines can be
	/// placed over the reels.
	/// </summary>
	private GameObject _gameRoot;
	private GameObject _freeSpinsObject;
	private GameObject miniGameBG;
	private GameObject _miniGameResult;
	
	private UIButton _btnSpin;
	private UIButton _buyButton;
    /// <summary>
    /// Added to the main camera only for non-LINE4X5 layouts and null otherwise; ProcessResult then
    /// falls back to AnimationLineIcons instead of drawing lines.
    /// </summary>
    private SlotLineManager _lineManager;
	
	[SerializeField] public float waitTime;
	[SerializeField] public float calbackHeight;
	/// <summary>
	/// One transform per reel column, indexed 0 to 4; the roll routines send UpAllItems and
	/// RollItems messages to these objects.
	/// </summary>
	protected Transform[] _reelTransformArray;
	
	/// <summary>
	/// One Reel component per column, filled by the arena builders; ClearChoice walks every item of
	/// every entry.
	/// </summary>
	[HideInInspector]
	public Reel[] _reelArray;
    /// <summary>
    /// Set to the component whose Awake ran last and exposed through Inst.
    /// </summary>
    [HideInInspector]
    private static SlotBase _instance;
	
	[SerializeField]
	public float duration = 0.03f;
	public float distance;
	public Vector3 cellSize=new Vector3(0.5f,0.5f,0.5f);
	public Vector3 cellScale=new Vector3(0.5f,0.5f,0.5f);
	
	protected SlotEngine _slotEngine;
	protected ISpinResult _result;
	
	/// <summary>
	/// FIFO of actions to run when a spin finishes; DoNextEndSpinAction removes and runs the head.
	/// ProcessResult appends its final action here.
	/// </summary>
	private List<System.Action> _listBeforeSpinEndAction = new List<System.Action>();
	
	/// <summary>
	/// Mini-game results played after the reels stop and before line wins are shown.
	/// AddMiniGameResultByType sets their order, and OnSpin clears the list.
	/// </summary>
	private List<IMiniGameResult> _listPreDrawLineMiniGameResult = new List<IMiniGameResult>();
	/// <summary>
	/// Mini-game results played after the line-win delay. While this list is non-empty,
	/// CheckCanSpin does not re-enable input.
	/// </summary>
	private List<IMiniGameResult> _listAfterDrawLineMiniGameResult = new List<IMiniGameResult>();
	/// <summary>
	/// Collects DELAYTOKENTRUSTC results alongside the after-draw list; OnSpin clears it.
	/// </summary>
	private List<IMiniGameResult> _listDelayTokenAfterDrawLineMiniGameResult = new List<IMiniGameResult>();
	/// <summary>
	/// Reused in OnDestroy as the form posted with the session summary.
	/// </summary>
	private Dictionary<string, string> _postData = new Dictionary<string, string>();
	
	private StringBuilder sbUserData = new StringBuilder();
	
	/// <summary>
	/// Level record from DataManager.GetLevelData; element 0 is read as the level number throughout
	/// this class.
	/// </summary>
	private List<long> _oldListData;
	/// <summary>
	/// Session counters for big wins, mega wins, five-of-a-kind, share prompts and jackpots; they
	/// go into the summary string built in OnDestroy.
	/// </summary>
	private int _bigWinTimes;
	private int _megaWinTimes;
	private int _5ofKind;
	private int _triggerShareTimes;
	private int _jackpotTims;
	
	/// <summary>
	/// Number of non-free spins this session, written into the OnDestroy summary.
	/// </summary>
	private int _detaTIme;
	private int _detaSpins;
	
	/// <summary>
	/// Paid spins in a row that had a line payout; a paid spin without one resets it. Reaching 5
	/// fires achievement 23 in AchLogic.
	/// </summary>
	private int continueSpinWinCount;
	
	/// <summary>
	/// Reset to 0 in Start and incremented for each spin that is not a free spin.
	/// </summary>
	private int _newSlotSpin;
	
	/// <summary>
	/// Cash when Start ran; DoBuy and OnDestroy subtract it from the current cash to get _detaWins.
	/// </summary>
	protected long _enterCoin;
	protected long _detaWins;
	public int _shareTimes;
	/// <summary>
	/// Loaded from the DAILY_WIN local setting in Start, increased by each parsed payout, and saved
	/// on pause and in OnDestroy.
	/// </summary>
	public int _dailyWin;
	
	/// <summary>
	/// Time.time when Start ran, used for the session length in OnDestroy.
	/// </summary>
	private float startTime;
	private UITexture _myHead;
	
	/// <summary>
	/// Coin image and start point under the player head; Awake passes both to the in-game shop
	/// payout controller, which animates coins between them.
	/// </summary>
	private GameObject _payoutCoinStartPos;
	private GameObject _payoutCoinImage;
	public PayoutCoinsControllerInGameShop _payoutCtrlShop;
	public GameObject payoutCoinStartPos{ get { return _payoutCoinStartPos; } }
	public GameObject payoutCoinImage{ get { return _payoutCoinImage; } }
	//
	private UILabel _labelExp;
	private UISprite _spriteExp;
	
	/// <summary>
	/// Experience bookkeeping for the level bar: _lastLevelExp is the old level's threshold,
	/// tmpLevelExp the previous level's threshold (0 at level 1), and _newLevelExp the threshold
	/// ProcessResult compares against to detect a level-up.
	/// </summary>
	private long _oldUserExp;
	private int _lastLevelExp;
	private int _newLevelExp;
	private int tmpLevelExp;
	
	/// <summary>
	/// Set when a spin request is sent; both the ack polling and the reel padding in RepeatLoop
	/// time out relative to it.
	/// </summary>
	protected float _startSpinTime;
	/// <summary>
	/// Set when the server reports too little cash, so RepeatLoop stops extending the reel spin
	/// while _result stays null.
	/// </summary>
	protected bool _isForceStop;
	
	//auto spin
	private GameObject autoSpinBtnsRoot;
	/// <summary>
	/// Holds the four auto-spin count buttons collected in initAutoSpinTimesBtns; each button's
	/// name is parsed as its spin count.
	/// </summary>
	private Transform[] autoSpinTimesTransforms = new Transform[4];
	/// <summary>
	/// Name of the background object whose click also routes to AutoSpinTimesBtnClick; that handler
	/// compares names to tell a background click from a count button.
	/// </summary>
	private string mainBGGameObjName;
	/// <summary>
	/// Auto spins still to run. It is decremented before each automatic OnSpin, and zero means
	/// manual play.
	/// </summary>
	private int autoSpinCounts = 0;
	/// <summary>
	/// Whether the auto-spin count panel is open; DoSetAutoSpinTimes and AutoSpinTimesBtnClick
	/// toggle it.
	/// </summary>
	private bool isAutoSpin = false;
	private UILabel autoSpinLabel;
	private UILabel autoSpinStopLabel;
	private UILabel autoSpinCntLabel;
	/// <summary>
	/// True while the count panel is fading in or out; DoSetAutoSpinTimes ignores taps until the
	/// fade's callback clears it.
	/// </summary>
	private bool _TouchingAuto = false;
	private string lockMaskPath = "Prefabs/lockMask";
	/// <summary>
	/// One lock overlay per count button, in the same order as autoSpinTimesTransforms;
	/// SetBtnsLockMask shows them on buttons beyond the engine's allowed counts.
	/// </summary>
	private List<GameObject> autoSpinLockMaskGO = new List<GameObject>();
	

    public static SlotBase Inst
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// After a 1.5 s delay, fades the bottom bar in from alpha 0 to 1, reusing an existing
    /// TweenAlpha if one is attached. If no spin has produced a result yet, it turns off the
    /// engine's bonus activity and, when present spins remain, announces them with a null result
    /// and PRESENT_SPIN_REMAINNING.
    /// </summary>
    private void OnEnable()
    {
		var ta = (_bottom.GetComponent<TweenAlpha>()==null)? _bottom.AddComponent<TweenAlpha>() : _bottom.GetComponent<TweenAlpha>();
		StartCoroutine(Utilities.DelayAction(1.5f,()=>
		{
			_bottom.SetActive(true);
			ta.from = 0f;
			ta.to = 1f;
			ta.duration = 1.5f;
			ta.PlayForward();

			if (_result == null)
			{
				_slotEngine.BonusActivity(false);

				if (_slotEngine.PresentSpin > 0)
					Messenger.Broadcast<ISpinResult, ActivityType, int>("GAME_MSG_ON_SPIN_RESULT", null, ActivityType.PRESENT_SPIN_REMAINNING, _slotEngine.PresentSpin);
			}
		}));
    }

	/// <summary>
	/// Looks up the engine, registers the Messenger listeners and caches widgets by fixed hierarchy
	/// paths. A renamed or missing child makes the matching Find return null and the GetComponent
	/// call after it throw.
	/// </summary>
	protected virtual void Awake()
    {
        _instance = this;
		
		_slotEngine = GameManager.Instance.GetSlotEngine(_slotGameName);
		
		if (_slotEngine == null)
			Debug.LogError("you must set your slot game name, can't get slotengine");
		
		SlotMachineInstance.Inst.Type = 1;
		
		if (ExceptionMon.main != null)
			ExceptionMon.main.SetupExceptionHandling();
		
		//消息处理
		Messenger.AddListener<int>("MSG_ON_ERROR", ErrorHandler.OnError);
		Messenger.AddListener("REFRESH_MYCASH_ANIMATION", TweenMyCash);
		Messenger.AddListener<bool>("REFRESH_MYEXP_ANIMATION", RefreshUserExp);
		Messenger.AddListener<long>("PLUS_MYCASH_ANIMATION", PlusMyCash);
		Messenger.AddListener<long, float>("PLUS_MYCASH_ANIMATION_WITH_TIME", PlusMyCashWithTime);
		Messenger.AddListener<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", DoHideAutoSpinTimesButton);
		Messenger.AddListener("GAME_MSG_WHEEL_SPIN_BUTTON_STATE", OnChangeWheelSpinButtonState);
		Messenger.AddListener<string, bool>("GAME_MSG_PLAY_SOUND", PlayGameSound);
		// Both the spin button (via DoSpin) and any other sender of GAME_MSG_DO_SPIN reach OnSpin
		// through this listener.
		Messenger.AddListener("GAME_MSG_DO_SPIN", OnSpin);
		
		Messenger.AddListener<string>("LoadNewSlotInGame",LoadNewSlotInGame);
		
		_top = _bottom.transform.parent.Find("Top").gameObject;
		_buyButton = _top.transform.FindChild("Buy").GetComponent<UIButton>();

		_btnSpin = _bottom.transform.FindChild("BtnSpin").GetComponent<UIButton>();
		
		_gameRoot = gameMain.transform.FindChild("projectRect").gameObject;
		
		_myHead = _bottom.transform.FindChild("MyInfo").GetComponent<UITexture>();
		
		
		_freeSpinsObject = _bottom.transform.FindChild("FreeSpin").gameObject;
		_freeSpinsObject.SetActive(false);
				
		miniGameBG = _miniGame.transform.Find("MiniGameBG/MiniGameBGRoot").gameObject;
		// This child and the freeSpinTotal label below are optional; scenes without them leave the
		// fields null.
		if (_miniGame.transform.Find("freeMiniGameResult") != null)
			_miniGameResult = _miniGame.transform.Find("freeMiniGameResult").gameObject;

		autoSpinBtnsRoot = _bottom.transform.Find("BtnAutoSpin/Panel/autoSpinTimesBtns").gameObject;

		_labelExp = _bottom.transform.Find("MyInfo/LevelBG/MyLevel").gameObject.GetComponent<UILabel>();
		_spriteExp = _bottom.transform.Find("MyInfo/Experience").gameObject.GetComponent<UISprite>();
        
		_myCashLabel = _bottom.transform.Find("MyInfo/MyCashLabel").GetComponent<UILabel>();
		
		_totalLinesLabel = _bottom.transform.Find("Lines/TotalLinesLabel").GetComponent<UILabel>();		
		_betPerLineLabel = _bottom.transform.Find("BetPerLine/BetPerLineLabel").GetComponent<UILabel>();
		_totalBetLabel = _bottom.transform.Find("TotalBet/TotalBetLabel").GetComponent<UILabel>();
		
		_winLabel = gameMain.transform.Find("WinInfo/WinLabel").GetComponent<UILabel>();
		_freeSpinsLabel = _bottom.transform.Find("FreeSpin/FreeSpinsLabel").GetComponent<UILabel>();
		_myNameLabel = _bottom.transform.Find("MyInfo/MyNameLabel").GetComponent<UILabel>();
		
		_freeTotalWinLabel = _bottom.transform.Find("freePlayMiniResult/freeTotalWinLabel").GetComponent<UILabel>();
		if (_miniGame.transform.Find("freeMiniGameResult/freeSpinTotal") != null)
			_freeSpinTotalLabel = _miniGame.transform.Find("freeMiniGameResult/freeSpinTotal").GetComponent<UILabel>();
		

		autoSpinLabel = _bottom.transform.Find("BtnAutoSpin/autoSpinLabel").GetComponent<UILabel>();
		autoSpinStopLabel = _bottom.transform.Find("BtnAutoSpin/autoSpinStop").GetComponent<UILabel>();
		autoSpinCntLabel = _bottom.transform.Find("BtnAutoSpin/autoSpinCntLabel").GetComponent<UILabel>();
		
		DataStoreAgent.Instance().UpdateUserPic(_myHead, DataStoreAgent.Instance().userPicID);
		
		EventDelegate.Add(_buyButton.onClick, new EventDelegate.Callback(DoBuy));
		
		// Creates the in-game shop payout controller under the Buy button with zeroed local
		// transform and gives it the coin image and start point under the player head.
		_aperturePrefab = Resources.Load<GameObject>("Prefabs/Aperture");
		var obj = Resources.Load<GameObject>("Prefabs/PayoutCtrlInGameShop");
        var objInstance = GameObject.Instantiate(obj) as GameObject;
        objInstance.transform.parent = _buyButton.transform;
        objInstance.transform.localPosition = Vector3.zero;
        objInstance.transform.localScale = Vector3.one;
        objInstance.transform.localRotation = Quaternion.identity;
        _payoutCtrlShop = objInstance.GetComponent<PayoutCoinsControllerInGameShop>();
		_payoutCoinImage = _myHead.transform.FindChild("CoinImage").gameObject;
        _payoutCoinStartPos = _myHead.transform.FindChild("CoinStarPos").gameObject;
        _payoutCtrlShop.InitData(_payoutCoinStartPos.transform, _payoutCoinImage.transform, _payoutCoinImage);
		
		// Adds the broadcast bar beside gameMain and anchors all four edges to the fx camera's
		// parent, with the bottom edge offset by -40.
		var prefab = Resources.Load<GameObject>("Prefabs/BroadcastRoot");
		var go = NGUITools.AddChild(gameMain.transform.parent.gameObject, prefab);	
		var widget = go.GetComponent<UIWidget>();
		widget.leftAnchor.target = _fxCamera.transform.parent;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = _fxCamera.transform.parent;
		widget.rightAnchor.absolute = 0;
		widget.bottomAnchor.target = _fxCamera.transform.parent;
		widget.bottomAnchor.absolute = -40;
		widget.topAnchor.target = _fxCamera.transform.parent;
		widget.topAnchor.absolute = 0;
		widget.ResetAndUpdateAnchors();
		
		// A click anywhere on mainbg broadcasts MSG_CLOSE_DIALOG through DoCloseView.
		var mainbg = gameMain.transform.parent.transform.FindChild("mainbg");
		var duiga = UIEventListener.Get(mainbg.gameObject);
		duiga.onClick = DoCloseView;
		
    }
	
	/// <summary>
	/// Resets sound to this scene's clips, records this machine as the latest game, seeds _slotData
	/// from the engine, chooses a starting bet from the player's cash, then builds labels, reels
	/// and auto-spin buttons in that order.
	/// </summary>
	void Start ()
    {
		startTime = Time.time;
		Resources.UnloadUnusedAssets();
		_newSlotSpin = 0;
		
		// Uses the AudioClipMan clips on the scene's SoundMan object when present; otherwise the
		// sound manager is reset with null.
		var soundMan = GameObject.Find("SoundMan");
		if (soundMan != null && soundMan.GetComponent<AudioClipMan>() != null)
		{
			var audioMan = soundMan.GetComponent<AudioClipMan>();
			SoundManager.Inst.ResetGameData(audioMan._audio);
		}
		else
		{
			SoundManager.Inst.ResetGameData(null);
		}
				
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "EnterGame", false);
				
		LocalStorageHelper.UpdateMiscStringConf("LatestGame", _slotEngine.Id);
		
		_slotData._totalWin = 0;		
		_slotData._betLines = _slotEngine.MaxPayLines;
		// This max-bet value is only temporary; the loop below replaces _betPerLines.
		_slotData._betPerLines = _slotEngine.AllowedBets[_slotEngine.AllowedBets.Length - 1];
		_slotData._myCash = _slotEngine.MyTokens;
		_slotData.isInput = true;
		_slotData._lastMyCash = _slotData._myCash;
		_slotData._lastUserExp = DataManager.Instance.GetUserExp();
		_enterCoin = _slotData._myCash;

		_freeTotalWinLabel.text = string.Empty;
		
		var ddd = LocalStorageHelper.GetMiscIntConf("DAILY_WIN");
		_dailyWin = ddd.HasValue ? ddd.Value : 0;
		
		LobbyData lobbyData = DataStoreAgent.Instance().GetLobbyData();
		var betMutiple = lobbyData.lobbyGameConf.betMultiple;

		long freeCoins = _slotData._myCash;
		// Target per-line bet is cash divided by lines times the lobby bet multiple. Example:
		// 100,000 cash, 20 lines, multiple 10 gives 500. The loop then scans allowed bets from
		// highest to lowest and takes the first one strictly below 500, so bets {100, 200, 500,
		// 1000} give 200. If none is below, the lowest allowed bet stays.
		var calcBet = (int)(freeCoins * 1.0f / (_slotData._betLines * betMutiple));
		_slotData._betPerLines = _slotEngine.AllowedBets[0];
		for(var i = _slotEngine.AllowedBets.Length - 1; i >= 0; i--)
		{
			if (calcBet > _slotEngine.AllowedBets[i])
			{ 
				_slotData._betPerLines = _slotEngine.AllowedBets[i]; 
				break;
			}
		}
		
		// InitLabels must run after the bet values above are final, and InitArena must create the
		// reels before anything touches _reelArray.
		InitLabels();
		InitArena();
		initAutoSpinTimesBtns();
		
		GameAchievement.Instance.AddMessageListener();
		
		// Called while _result is still null, so the experience bar is drawn from the stored
		// experience.
		RefreshUserExp();
		
		OtherPlayersInRoom.Instance.Show();

		// After one second, flags the other-players view that the scene has loaded.
		StartCoroutine(Utilities.DelayAction(1f, () => 
													{
														OtherPlayersInRoom.Instance.SetSceneLoadedFlag(true);
                                                    }));
	}
	
	#region UI
	/// <summary>
	/// Returns the local size of the projectRect UITexture, or 746x394 when that texture is absent;
	/// InitSlotLineManager passes it to the 3x5 line matrix.
	/// </summary>
	protected Vector2 GetProjectRect()
	{
		var size = new Vector2(746, 394);
		try
		{	
			var projectSprite = gameMain.transform.Find("projectRect").GetComponent<UITexture>();
			if (projectSprite != null)
				size = projectSprite.localSize;
		}
		catch (UnityException ex)
		{
			Debug.LogError(ex.Message);
		}
		return size;
	}
	
	private void SetBetPerLine()
	{
		_betPerLineLabel.text = _slotData._betPerLines.ToString("#,##0");
	}
	
	private void SetTotalLines()
	{
		_totalLinesLabel.text = _slotData._betLines.ToString("#,##0");	
	}
	
	/// <summary>
	/// Stores val as the current cash, then tweens the label from _lastMyCash up to val over during
	/// seconds. After 0.3 s it broadcasts RefreshMyCash with the cash cast to int.
	/// </summary>
	private void TweenMyCash(long val, float during = 0.2f)
	{
		_slotData._myCash = val;
		_myCashLabel.text = val.ToString("#,##0");
		
		HOTweenExt.TweenLabelLongNumber(_myCashLabel, _slotData._lastMyCash, _slotData._myCash, during, EaseType.EaseOutQuad, "#,##0");
		StartCoroutine(Utilities.DelayAction(.3f, () => Messenger.Broadcast<int>("RefreshMyCash", (int)_slotData._myCash)));
	}
	
	/// <summary>
	/// Advances only the displayed baseline, not _myCash. Example: _lastMyCash 1000 and delta 250
	/// tween the label from 1000 to 1250 and leave _lastMyCash at 1250.
	/// </summary>
	public void TweenBonusMyCash(long delta)
	{
		var cashA = _slotData._lastMyCash;
		var cashB = _slotData._lastMyCash + delta;
		_slotData._lastMyCash = cashB;
		
		HOTweenExt.TweenLabelLongNumber(_myCashLabel, cashA, cashB, 0.2f, EaseType.EaseOutQuad, "#,##0");
	}
	
	private void TweenMyCash()
	{
		TweenMyCash(_slotData._myCash, 0.2f);
	}
	
	/// <summary>
	/// Adds val to the current cash before tweening, so repeated messages accumulate.
	/// </summary>
	private void PlusMyCash(long val)
	{
		TweenMyCash(_slotData._myCash + val, 0.2f);
	}
	
	private void PlusMyCashWithTime(long val, float during)
	{
		TweenMyCash(_slotData._myCash + val, during);
	}
	
	/// <summary>
	/// Sets the label immediately without a tween and broadcasts the int-cast cash.
	/// </summary>
	private void RefreshMyCash()
	{
		_myCashLabel.text = _slotData._myCash.ToString("#,##0");
		Messenger.Broadcast<int>("RefreshMyCash", (int)_slotData._myCash);	
	}
	
	/// <summary>
	/// Shifts the old value into _lastMyCash so the next tween starts from it, and pushes the new
	/// chip count to DataStoreAgent. The cash label is not changed here.
	/// </summary>
	public void SetMyCash(long val)
	{
		_slotData._lastMyCash = _slotData._myCash;
		_slotData._myCash = val;
			
		DataStoreAgent.Instance().SetUserChip(val, false);
	}
	
	/// <summary>
	/// Total bet is lines times per-line bet, e.g. 20 lines at 500 is 10,000; OnSpin compares cash
	/// against this value.
	/// </summary>
	private void SetTotalBets()
	{
		_slotData._totalBet = _slotData._betLines*_slotData._betPerLines;
		_totalBetLabel.text = _slotData._totalBet.ToString("#,##0");
	}
	
	/// <summary>
	/// Zero clears the label. Otherwise the number counts up from basePos to val over 0.5 s;
	/// ProcessResult passes the mini-game token amount as basePos so the count starts after that
	/// part of the win.
	/// </summary>
	public void SetWinLabel(int val, int basePos = 0)
	{
		if (val == 0)
		{
			_winLabel.text = string.Empty;
			return;
		}
		
		HOTweenExt.TweenLabelNumber(_winLabel, basePos, val, 0.5f, EaseType.EaseOutQuad, "#,##0");
	}
	
	private void SetFreeSpinLabel(int val)
	{
		_freeSpinsLabel.text = val.ToString();
	}
	
	private void InitLabels()
	{
		SetFreeSpinLabel(0);
		SetBetPerLine();
		SetTotalLines();
		SetTotalBets();
		// Passing the current cash makes _lastMyCash equal to it, so the first later tween starts
		// from the real value.
		SetMyCash(_slotData._myCash);
		RefreshMyCash();
		SetWinLabel(0);
		_myNameLabel.text = DataStoreAgent.Instance().GetLocalUserData().nick;
		
	}
	#endregion
	
	#region arena methods
	/// <summary>
	/// s10 uses the fixed _reelX column positions plus a line manager. Other games use evenly
	/// spaced reels: LINE4X5 with eight tiles per reel and no line manager, LINE3X5 with six tiles
	/// and a line manager. Any other _line value builds no reels.
	/// </summary>
	protected virtual void InitArena()
	{
		if(_slotGameName == SlotGameName.s10)
		{
			InitArenaInternalForS10(cellSize,cellScale,Vector3.one);
			InitSlotLineManager();
		}
		else
		{
			if(_line == SLOTLINE.LINE4X5)
			{
				InitArenaInternal(cellSize,cellScale,Vector3.one,8);
			}
			else if(_line == SLOTLINE.LINE3X5)
			{
				InitArenaInternal(cellSize,cellScale,Vector3.one);
				InitSlotLineManager();
			}
		}
	}
	
	/// <summary>
	/// Clears existing Vectrosity lines, adds a SlotLineManager to the main camera, sets up its 3x5
	/// matrix from the project rect when the layout is LINE3X5, and then computes line positions
	/// from the engine paylines.
	/// </summary>
	void InitSlotLineManager()
	{
		if(_line != SLOTLINE.LINE4X5)
		{
			VectorLine.lineManager.RemoveAllLines();
			_lineManager = Camera.main.gameObject.AddComponent<SlotLineManager>();
            if (_lineManager != null)
            {
				if(_line == SLOTLINE.LINE3X5)
                	_lineManager.InitialVecMatrix3X5(GetProjectRect());
                _lineManager.getLinePositionData(_gameRoot, _slotEngine.Paylines);
            }
		}
	}
	
	/// <summary>
	/// Column x positions used only by InitArenaInternalForS10.
	/// </summary>
	int[] _reelX=new int[]{13,159,300,443,590};
	
	/// <summary>
	/// Builds one reel object per first-dimension entry of PandoraConst.reelsConfig into arrays
	/// sized five. Reels are spaced itemSize.x * 320 apart (0.5 gives 160), and each reel root is
	/// scaled by 320. Tiles stack upward every itemSize.y, and each tile's type is the config value
	/// minus 1. ClearChoice runs once all tiles exist.
	/// </summary>
	void InitArenaInternal(Vector3 itemSize,Vector3 itemScale,Vector3 reelScale, int reelItemCount = 6)
	{		
		_reelTransformArray = new Transform[5];
		_reelArray = new Reel[5];
		
		
		for (int reelCnt = 0; reelCnt <= PandoraConst.reelsConfig.GetUpperBound(0); reelCnt++)
		{
			var releaseRoot = new GameObject();	
			releaseRoot.name = "Reel" + (reelCnt + 1).ToString("00");
			releaseRoot.transform.parent = _baseRoot.transform;
			
			var lineTransform = releaseRoot.transform;	
			lineTransform.localPosition = (float)reelCnt * Vector3.right * itemSize.x* 320f;
			lineTransform.localScale = reelScale *320f;
			_reelTransformArray[reelCnt] = lineTransform;
			
			var reelScript = releaseRoot.AddComponent<Reel>();			
			reelScript.idx = reelCnt;
			reelScript.items = new ReelItem[reelItemCount];
			
			for (var itemCnt = 0; itemCnt < reelItemCount; itemCnt++)
			{
				var newTile = Instantiate(cellItemPrefab) as GameObject;
				newTile.name = "ReelItem" + (itemCnt + 1).ToString("00");
				var slotTileScript = newTile.GetComponent<ReelItem>();
				slotTileScript.height = itemSize.y;
				slotTileScript.SetTileType(PandoraConst.reelsConfig[reelCnt, itemCnt, 0] - 1);
				slotTileScript.lineScript = reelScript;
				reelScript.items[itemCnt] = slotTileScript;
				slotTileScript.idx = itemCnt;
				
				var trans = newTile.transform;
				trans.parent = lineTransform;
				trans.localPosition = Vector3.up * (float)itemCnt * itemSize.y;
				trans.localScale = itemScale;	
				trans.localRotation = Quaternion.identity;				
			}
			
			reelScript.idx = reelCnt;
			_reelArray[reelCnt] = reelScript;
		}
		
		ClearChoice();
	}
	
	
	/// <summary>
	/// Same construction as InitArenaInternal, except each reel is placed at its _reelX column with
	/// y = 5.
	/// </summary>
	void InitArenaInternalForS10(Vector3 itemSize, Vector3 itemScale,Vector3 reelScale, int reelItemCount = 6)
	{		
		_reelTransformArray = new Transform[5];
		_reelArray = new Reel[5];
		
		
		for (int reelCnt = 0; reelCnt <= PandoraConst.reelsConfig.GetUpperBound(0); reelCnt++)
		{
			var releaseRoot = new GameObject();	
			releaseRoot.name = "Reel" + (reelCnt + 1).ToString("00");
			releaseRoot.transform.parent = _baseRoot.transform;
			
			var lineTransform = releaseRoot.transform;	
			lineTransform.localScale = reelScale *320f;
			lineTransform.localPosition = new Vector3(_reelX[reelCnt], 5, 0);
			_reelTransformArray[reelCnt] = lineTransform;
			
			var reelScript = releaseRoot.AddComponent<Reel>();			
			reelScript.idx = reelCnt;
			reelScript.items = new ReelItem[reelItemCount];
			
			for (var itemCnt = 0; itemCnt < reelItemCount; itemCnt++)
			{
				var newTile = Instantiate(cellItemPrefab) as GameObject;
				
				newTile.name = "ReelItem" + (itemCnt + 1).ToString("00");
				var slotTileScript = newTile.GetComponent<ReelItem>();
				slotTileScript.height = itemSize.y;
				slotTileScript.SetTileType(PandoraConst.reelsConfig[reelCnt, itemCnt, 0] - 1);
				slotTileScript.lineScript = reelScript;
				reelScript.items[itemCnt] = slotTileScript;
				slotTileScript.idx = itemCnt;
				
				var trans = newTile.transform;
				trans.parent = lineTransform;
				trans.localPosition = Vector3.up * (float)itemCnt * itemSize.y;
				trans.localScale = itemScale;
				trans.localRotation = Quaternion.identity;				
			}
			
			reelScript.idx = reelCnt;
			_reelArray[reelCnt] = reelScript;
		}
		
		ClearChoice();
	}

	/// <summary>
	/// Darkens the three visible tiles of every reel, looked up by the names Tile05, Tile04 and
	/// Tile03 for rows 0 to 2.
	/// </summary>
	void SetLineTilesColor()
	{
		for (int j = 0; j < 5; j++)
		{
			var lineTrans = _reelTransformArray[j];
			for (int i = 0; i < 3; i++)
			{
				string strName = "Tile" + (2 - i + 3).ToString("00");

				var tile = lineTrans.FindChild(strName).gameObject.GetComponent<ReelItem>();
				if (tile != null)
					tile.SetSlotTileColorDarken();
			}
		}
	}

	/// <summary>
	/// Restores colour and shader on the visible tiles. Row i maps to child ReelItem(5 - i), so row
	/// 0 is ReelItem05 and row 2 is ReelItem03.
	/// </summary>
	protected virtual void ResumeLineTilesColor()
	{
		for (int j = 0; j < 5; j++)
		{
			var lineTrans = _reelTransformArray[j];
			for (int i = 0; i < 3; i++)
			{
				string strName = "ReelItem" + (2 - i + 3).ToString("00");
				
				var tile = lineTrans.FindChild(strName).gameObject.GetComponent<ReelItem>();
				
				if (tile != null )
				{
					tile.ResumeSlotTileColor();
					tile.ResumeSlotTileFluxayShader();
				}
			}
		}
	}
	
	/// <summary>
	/// Shows one winning line after the current frame ends. The number of matching reels is
	/// PANDORA_LINE_POS_Y of the line's win value plus one. On those reels the payline row's tile
	/// is animated with its matrix symbol and the other two visible tiles are darkened; every tile
	/// on the remaining reels is darkened.
	/// </summary>
	protected virtual IEnumerator HighLightAndDrawLine(int lineIdx)
	{
		yield return new WaitForEndOfFrame();
		
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ShowChoice", false);
		
		var countMatch = PandoraConst.PANDORA_LINE_POS_Y(_result.LineWins[lineIdx]) + 1;
		
		for (int j = 0; j < 5; j++)
		{
			if (j < countMatch)
			{
				var lineTrans = _reelTransformArray[j];

				var data = _slotEngine.Paylines[lineIdx][j];
				// Row to tile name: data 0 gives ReelItem05, 1 gives ReelItem04, 2 gives
				// ReelItem03, matching ResumeLineTilesColor. Example: data 1 highlights ReelItem04
				// and darkens ReelItem03 and ReelItem05.
				string strName = "ReelItem" + (2 - data + 3).ToString("00");
				var tile = lineTrans.FindChild(strName).gameObject.GetComponent<ReelItem>();

				if(data == 2)
				{
					var tile1 = lineTrans.FindChild("ReelItem04").gameObject.GetComponent<ReelItem>();
					var tile2 = lineTrans.FindChild("ReelItem05").gameObject.GetComponent<ReelItem>();
					
					tile1.SetSlotTileColorDarken();
					tile2.SetSlotTileColorDarken();
				}
				else if(data == 1)
				{
					var tile1 = lineTrans.FindChild("ReelItem03").gameObject.GetComponent<ReelItem>();
					var tile2 = lineTrans.FindChild("ReelItem05").gameObject.GetComponent<ReelItem>();
					
					tile1.SetSlotTileColorDarken();
					tile2.SetSlotTileColorDarken();
				}
				else if(data == 0)
				{
					var tile1 = lineTrans.FindChild("ReelItem03").gameObject.GetComponent<ReelItem>();
					var tile2 = lineTrans.FindChild("ReelItem04").gameObject.GetComponent<ReelItem>();
					
					tile1.SetSlotTileColorDarken();
					tile2.SetSlotTileColorDarken();
				}
				
				if (tile != null)
				{
					tile.ResumeSlotTileColor();
					tile.SetSlotTileAnim(_result.Matrix[data, j]);
					tile.ShowChoice(1.5f);
				}
			}
			else 
			{
                var lineTrans = _reelTransformArray[j];
                for(var i = 0; i < 3; i++)
                {
                    string strName = "ReelItem" + (2 - i + 3).ToString("00");

                    var tile = lineTrans.FindChild(strName).gameObject.GetComponent<ReelItem>();
                    if (tile != null)	
                        tile.SetSlotTileColorDarken();
                }
			}
		}
	}

	
	
	/// <summary>
	/// Recursive reel tick: each call invokes one callback and starts a new coroutine after dTime.
	/// While no result has arrived, no forced stop is set and the timeout has not passed, a count
	/// of 6 or less gets 12 more ticks, so the reel keeps spinning. callback1 runs while count &gt;
	/// 1, callback2 once as count falls to 1, and callback3 on the final tick.
	/// </summary>
	protected virtual IEnumerator RepeatLoop(float dTime, int count, Action<int> callback1, Action callback2, Action callback3)
	{
		if (!_isForceStop && _result == null)
		{
			if (count <= 6 && Time.time < _startSpinTime + SPIN_TIME_OUT)
				count += 12;
		}
		
		if (count > 1)
			callback1.Invoke(count);
		else 
			callback3.Invoke();
		
		// Example with a result already present and count 3: callback1(3); count 2, callback1(2);
		// count 1, callback2; then the next tick runs callback3 and the chain ends.
		if(--count > 0)
		{
			if (count == 1)
				callback2.Invoke();

			yield return new WaitForSeconds(dTime);
			// Every tick is a separate coroutine on this component, so StopAllCoroutines in
			// StopAnimation cuts the chain off.
			StartCoroutine(RepeatLoop(dTime, count, callback1, callback2, callback3));
		}	
	}
	
	
	/// <summary>
	/// Lifts every reel with UpAllItems, using reel 0's child count as rollCount, then starts the
	/// networked roll 0.365 s later.
	/// </summary>
	protected virtual IEnumerator DoRollFirstOnNetwork()
	{
		yield return new WaitForEndOfFrame();

		LineParam param = new LineParam();
		param.moveType = 1;
		param.curIndex = 0;
		param.rollCount = _reelTransformArray[0].childCount;
		
		for (var i = 0; i < 5; i++)
		{
			var line = _reelTransformArray[i];
			line.SendMessage("UpAllItems", param, SendMessageOptions.DontRequireReceiver);
		}
		
		yield return new WaitForSeconds(0.365f);
		DoRollOnNetWork();
	}
	
	/// <summary>
	/// Reel i starts with 12 + 6*i ticks of 0.065 s, so reel 0 stops first and reel 4 last. One
	/// LineParam is shared by all five closures; each callback sets its fields just before
	/// SendMessage, which runs the receiver synchronously.
	/// </summary>
	protected virtual void DoRollOnNetWork()
	{
		var param = new LineParam();
		param.rollCount = 6;
		
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollReel", false);
	
		for (var i = 0; i < 5; i++)
		{
			var idx = i;
			var line = _reelTransformArray[i];
			param.curIndex = 0;
			StartCoroutine(RepeatLoop(0.065f, 12 + idx * 6,
				(curIndex) =>
			{
				// As a reel winds down, ticks 5, 4 and 3 load matrix rows 0, 1 and 2 into
				// ReelItem05, 04 and 03, so the server symbols are in place when it stops. Nothing
				// is loaded if the result has not arrived.
				if (curIndex <= 5 && curIndex >= 3)
				{
					var strName = "ReelItem" + curIndex.ToString("00");
					var tile = line.FindChild(strName).gameObject.GetComponent<ReelItem>();
					if (tile != null && _result != null && _result.Matrix != null)
						tile.SetTileType(_result.Matrix[5 - curIndex, idx] - 1);
				}

				param.idx = idx; 
				param.curIndex = curIndex;
				param.moveType = (int)MoveType.Spin;
				line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
			},
			() =>Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ReelStop", false),
			() =>
			{
					param.idx = idx;
					param.moveType = (int)MoveType.End;
					line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);	

					// Only the reel whose index is REEL_ITEM_COUNT - 1 calls OnRollOver, which
					// happens as soon as that reel ends.
					if (idx == PandoraConst.REEL_ITEM_COUNT - 1)
						OnRollOver();
			}));
		}
	}
	
	/// <summary>
	/// Same tick scheme as RepeatLoop without the wait for a server result; DoRoll, which uses it,
	/// reads _result.Matrix with no null check, so a result must already exist.
	/// </summary>
	protected virtual IEnumerator RepeatAction(float dTime, int count, Action<int> callback1, Action callback2, Action callback3)
	{
		if (count > 1)
			callback1.Invoke(count);
		else 
			callback3.Invoke();
		
		if(--count > 0)
		{
			if (count == 1)
				callback2.Invoke();
			
			yield return new WaitForSeconds(dTime);
			StartCoroutine(RepeatAction(dTime, count, callback1, callback2, callback3));
		}	
	}
	
	/// <summary>
	/// Local variant of DoRollFirstOnNetwork with a fixed rollCount of 6, followed by DoRoll.
	/// </summary>
	protected virtual IEnumerator DoRollFirst()
	{
		yield return new WaitForEndOfFrame();
		
		LineParam param = new LineParam();
		param.moveType = 1;
		param.curIndex = 0;
		param.rollCount = 6;
		
		for (var i = 0; i < 5; i++)
		{
			var line = _reelTransformArray[i];
			line.SendMessage("UpAllItems", param, SendMessageOptions.DontRequireReceiver);
		}
		
		yield return new WaitForSeconds(0.365f);
		DoRoll();
	}
	
	protected virtual void DoRoll()
	{
		var param = new LineParam();
		param.rollCount = 6;
		for (var i = 0; i < 5; i++)
		{
			var idx = i;
			var line = _reelTransformArray[i];
			param.curIndex = 0;
			// This broadcast sits inside the loop, so the roll sound is requested once per reel.
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollReel", false);
			StartCoroutine(RepeatAction(0.065f, 12 + idx * 6,
				(curIndex) =>
			{		
				if (curIndex <= 5 && curIndex >= 3)
				{	
					var strName = "ReelItem" + curIndex.ToString("00");
					var tile = line.FindChild(strName).gameObject.GetComponent<ReelItem>();
					if (tile != null)
						tile.SetTileType(_result.Matrix[5 - curIndex, idx] - 1);
				}
				param.idx = idx;
				param.curIndex = curIndex;
				param.moveType = (int)MoveType.Spin;
				line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
			},
			() => Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ReelStop", false),
			() =>
			{
				param.idx = idx;
				param.moveType = (int)MoveType.End;
				line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
				
				if (idx == PandoraConst.REEL_ITEM_COUNT - 1)
					StartCoroutine(Utilities.DelayAction(0.5f, () => OnRollOver()));
					
			}));
		}
	}
	
	#endregion
	
	#region line logic
	/// <summary>
	/// Entry point once the reels stop. A missing result (timeout or rejected spin) ends here. With
	/// mini-games, the top bar is hidden unless every mini-game is a prize pot, present spins are
	/// switched off, and the pre-line list plays before ProcessResult; otherwise ProcessResult runs
	/// directly.
	/// </summary>
	protected virtual void OnRollOver()
	{
		if (_result == null)
		{	
			return;
		}
		
		if (_result.MiniGameResults != null)
		{	
			if (!IsShowTop())
				ShowTop(false);
			
			Messenger.Broadcast<bool>("GAME_MSG_SET_PRESENT_SPIN_STATE", false);

			AddMiniGameResultByType();
			MiniGameController.Instance.ProcessMiniGame(_listPreDrawLineMiniGameResult.ToArray(), () => ProcessResult());
		}
		else
		{
			ProcessResult();
		}
	}
	
	/// <summary>
	/// True only when every mini-game result is PRIZEPOT or PRIOR_PRIZEPOT; any other type returns
	/// false.
	/// </summary>
	bool IsShowTop()
	{
		bool result = true;
		foreach (MiniGameResult item in _result.MiniGameResults)
		{
			if (item.ResultType != MiniGameResultType.PRIZEPOT &&
				item.ResultType != MiniGameResultType.PRIOR_PRIZEPOT)
			{
				result = false;
				break;	
			}
		}
		return result;
	}
	
	/// <summary>
	/// Splits this spin's mini-games into play queues. BONUS goes before the first non-BONUS
	/// pre-line entry; TOKEN is appended; prize pots go after the leading run of BONUS and
	/// PRIOR_PRIZEPOT entries. TOKENEXPTRUSTC and DELAYTOKENTRUSTC go to the front of the
	/// after-line list; NEWMINIGAME, free plays and DELAYTOKEN go to its end. BONUS and TOKEN
	/// payouts add to _totalMiniGameToken, free plays to _totalMiniGameFreeCount.
	/// </summary>
	void AddMiniGameResultByType()
	{
		foreach (MiniGameResult item in _result.MiniGameResults)
		{
			if (item.ResultType == MiniGameResultType.BONUS)
			{
				if (_listPreDrawLineMiniGameResult.Count > 0)
				{
					for (int i = 0; i < _listPreDrawLineMiniGameResult.Count; i++)
					{
						if (_listPreDrawLineMiniGameResult[i].ResultType == MiniGameResultType.BONUS)
							continue;
						else
						{
							_listPreDrawLineMiniGameResult.Insert(i, item);
							break;
						}
					}
				}
				else 
					_listPreDrawLineMiniGameResult.Add(item);
				
				_slotData._totalMiniGameToken += item.TotalPayout;				
			}
			else if (item.ResultType == MiniGameResultType.NEWMINIGAME)
				_listAfterDrawLineMiniGameResult.Add(item);
			else if (item.ResultType == MiniGameResultType.TOKEN)
			{
				_slotData._totalMiniGameToken += item.TotalPayout;
				_listPreDrawLineMiniGameResult.Add(item);
			}
			else if (item.ResultType == MiniGameResultType.TOKENEXPTRUSTC)
				_listAfterDrawLineMiniGameResult.Insert(0, item);
			else if (item.ResultType == MiniGameResultType.FREEPLAY || item.ResultType == MiniGameResultType.DELAYFREEPLAY)
			{
				_slotData._totalMiniGameFreeCount += item.TotalPayout;
				_listAfterDrawLineMiniGameResult.Add(item);
			}
			else if (item.ResultType == MiniGameResultType.DELAYTOKENTRUSTC)
			{
				_listAfterDrawLineMiniGameResult.Insert(0, item);
				_listDelayTokenAfterDrawLineMiniGameResult.Add(item);
			}
			else if (item.ResultType == MiniGameResultType.DELAYTOKEN)
				_listAfterDrawLineMiniGameResult.Add(item);
			else if (item.ResultType == MiniGameResultType.PRIZEPOT)
			{	
				// Example: pre-line list [BONUS, TOKEN] with a PRIZEPOT arriving becomes [BONUS,
				// PRIZEPOT, TOKEN].
				if (_listPreDrawLineMiniGameResult.Count > 0)
				{
					int i = 0;
					for (; i < _listPreDrawLineMiniGameResult.Count; i++)
					{
						if (_listPreDrawLineMiniGameResult[i].ResultType == MiniGameResultType.BONUS ||
							_listPreDrawLineMiniGameResult[i].ResultType == MiniGameResultType.PRIOR_PRIZEPOT)
							continue;
						else
							break;
					}
					_listPreDrawLineMiniGameResult.Insert(i, item);
				} else _listPreDrawLineMiniGameResult.Add(item);
			}
			else if (item.ResultType == MiniGameResultType.PRIOR_PRIZEPOT)
			{
				if (_listPreDrawLineMiniGameResult.Count > 0)
				{
					int i = 0;
					for (; i < _listPreDrawLineMiniGameResult.Count; i++)
					{
						if (_listPreDrawLineMiniGameResult[i].ResultType == MiniGameResultType.BONUS ||
							_listPreDrawLineMiniGameResult[i].ResultType == MiniGameResultType.PRIOR_PRIZEPOT)
							continue;
						else
							break;
					}
					_listPreDrawLineMiniGameResult.Insert(i, item);
				}
				else _listPreDrawLineMiniGameResult.Add(item);
			}
		}
	}

	/// <summary>
	/// Seconds to let lines draw before post-line mini-games start: 2.0, plus 1.6 per non-zero line
	/// win, plus 1.7 outside free play. Example: three winning lines in normal play give 2 + 4.8 +
	/// 1.7 = 8.5 s.
	/// </summary>
	protected virtual float getDrawLineDelayTime()
	{
		float needWaitDrawLineCost = 2.0f;

		for (int i = 0; i < _result.LineWins.Length; i++)
			if (_result.LineWins[i] != 0)
				needWaitDrawLineCost += 1.6f;
		
		if (!_freePlayData.isFreePlay)
			needWaitDrawLineCost += 1.7f;
	
		return needWaitDrawLineCost;
	}
	
	void CheckShowTop()
	{
		if (!_top.activeInHierarchy)
			ShowTop(true);
	}
	
	/// <summary>
	/// Re-enables input once nothing is left to play. With checkBigWin set, a big win or
	/// five-of-a-kind returns at once, and ProcessResult calls it again later without the check.
	/// The spin button comes back only when no auto spins remain and no free spins are pending.
	/// </summary>
	protected void CheckCanSpin(bool checkBigWin = true)
	{
		if (checkBigWin)
			if (_result.TotalLine >= Wins._big || _slotData._has5OfAKind)
				return;
		
		if (_listAfterDrawLineMiniGameResult.Count <= 0)
		{
			CheckShowTop();
			_slotData.isInput = true;
			if (!_freePlayData.isFreePlay && _freePlayData.freePlayCount <= 0)
				Messenger.Broadcast<bool>("GAME_MSG_SET_PRESENT_SPIN_STATE", true);
			
			if (0 >= autoSpinCounts && !_freePlayData.isFreePlay && _freePlayData.freePlayCount <= 0)
				Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
			
		}
	}
	
	/// <summary>
	/// Cash of 50,000 or more sends achievement 3 and a total win over 1000 sends achievement 4.
	/// The win streak is updated only on paid spins (PayToken &gt; 0).
	/// </summary>
	void AchLogic()
	{
		if (_slotData._myCash >= 50000)
			Messenger.Broadcast<int, long>("ach_callback", 3, _slotData._myCash);
				
		if (_slotData._totalWin > 1000)
			Messenger.Broadcast<int, long>("ach_callback", 4, _slotData._totalWin);
		
		if (_result.PayToken > 0)
		{
			if (_result.TotalLinePayout > 0)
				continueSpinWinCount++;
			else 
				continueSpinWinCount = 0;
			
			if (continueSpinWinCount >= 5)
				Messenger.Broadcast<int, long>("ach_callback", 23, continueSpinWinCount);		
		}
	}
	
	/// <summary>
	/// Sends exactly one achievement per qualifying spin, by priority: jackpot, then mega, then big
	/// win, otherwise the five-of-a-kind branch, which also counts _5ofKind when the bet is
	/// non-zero.
	/// </summary>
	void SlotWinsAchievement()
	{
		if (_slotData._hasJackpot)
			Messenger.Broadcast<int, long>("ach_callback", 9, 1);
		else if (_result.TotalLine >= Wins._mega)
		{
			_megaWinTimes++;
			Messenger.Broadcast<int, long>("ach_callback", 8, 1);
		}
		else if (_result.TotalLine >= Wins._big)
		{
			_bigWinTimes++;
			Messenger.Broadcast<int, long>("ach_callback", 7, 1);
		}
		else 
		{
			if (_slotData._betPerLines != 0)
				_5ofKind++;
			
			Messenger.Broadcast<int, long>("ach_callback", 6, 1);
		}
	}
	
	/// <summary>
	/// Shows the spin's win and sequences what follows. result is an alias of this. The win is
	/// mini-game tokens plus line payout, e.g. 300 + 700 gives a label counting from 300 to 1000.
	/// Lines are drawn, delayTime is worked out, the post-line mini-games play, and their
	/// completion action queues lastAction.
	/// </summary>
	private void ProcessResult()
	{
		var result = this;
		// Ordinary results re-enable input right away; big wins and five-of-a-kind stay locked
		// until the delayed CheckCanSpin(false).
		result.CheckCanSpin(true);

		float lastDelayTime = 0;
		float delayTime = 0;
		
		_slotData._totalWin = _slotData._totalMiniGameToken + (int) _result.TotalLinePayout;
		SetWinLabel(_slotData._totalWin, _slotData._totalMiniGameToken);
		
		if (_slotData._totalWin > 0)
        {
			lastDelayTime += 0.6f;
			if (_result.TotalLine > 0)
			{
				if(_lineManager!=null)
				{
					// Through DrawLines, each line's callback starts HighLightAndDrawLine,
					// ResumeLineTilesColor restores the tiles, four or more lines send achievement
					// 10, and AnimationPayoutCoins sends the coin payout.
					StartCoroutine(_lineManager.DrawLines(_result.LineWins, (curLine) => StartCoroutine(result.HighLightAndDrawLine(curLine)), ResumeLineTilesColor, (lineNum) =>
					{
						if (lineNum >= 4)
							Messenger.Broadcast<int, int, string>("ach_callback_with_slot", 10, lineNum, _slotEngine.Id);
					}, AnimationPayoutCoins));
				}
				else
				{
					StartCoroutine(AnimationLineIcons());
				}
				delayTime = getDrawLineDelayTime();
				// Big wins wait 0.6 + 2 s (plus 2 more for a jackpot) before input returns. Share
				// prompts use the same delay, and achievements are sent after 3 s.
				if (_result.TotalLine >= Wins._big || _slotData._has5OfAKind)
				{
					lastDelayTime += 2.0f;
					if (_slotData._hasJackpot)
					{
						_jackpotTims++;
						lastDelayTime += 2.0f;
					}
					StartCoroutine(Utilities.DelayAction(lastDelayTime, ()=> result.CheckCanSpin(false)));
					
					Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", _slotData._betPerLines, (int)_result.TotalLine, _slotData._hasJackpot);
					if (_result.TotalLine >= _slotEngine.ShareBigWin)
					{
						_triggerShareTimes++;
						long shareWin = _slotData._totalWin;
						StartCoroutine(Utilities.DelayAction(lastDelayTime, () => SNSShareManger.Instance().OnShare(shareWin, true)));
					}
					StartCoroutine(Utilities.DelayAction(3f,  ()=>result.SlotWinsAchievement()));
				}
			}
			else 
			{
				// A win with no winning lines (mini-game tokens only) outside free play gets
				// achievement 5, two extra seconds and a coin payout message after 0.2 s.
				if (!result._freePlayData.isFreePlay)
				{
					Messenger.Broadcast<int, long>("ach_callback", 5, 1);
                    delayTime += 2.0f;
					
					StartCoroutine(Utilities.DelayAction(0.2f, ()=>Messenger.Broadcast<int, int>("GAME_MSG_BONUS_PAYOUT_COIN", _slotData._totalWin, _slotData._betPerLines)));
				}
			}
        }

		// Final step of the spin, queued on _listBeforeSpinEndAction. In order, it releases input
		// held back by post-line games or a big win, then starts the next free spin, shows the
		// free-spin summary when none remain, runs the next auto spin, or returns to manual play.
		Action lastAction = () =>
		{
			if (result._listAfterDrawLineMiniGameResult.Count > 0 || result._result.TotalLine >= result.Wins._big || result._slotData._has5OfAKind)
			{
				result._listAfterDrawLineMiniGameResult.Clear();
				result.CheckCanSpin(false);
			}
			
			result.StartCoroutine(Utilities.DelayAction(3f, () => result.AchLogic()));
			
			if (result._freePlayData.isFreePlay && result._freePlayData.freePlayCount > 0)
			{
				result.StartCoroutine(Utilities.DelayAction(0, () => result.OnSpin()));
				return;
			}
			
			if (result._freePlayData.isFreePlay && result._freePlayData.freePlayCount == 0)
			{
				result._freeSpinsObject.SetActive(false);
				result.ShowFreeResult();
				return;
			}
			
			if (0 < result.autoSpinCounts)
			{
				result._slotData.isInput = true;
				--result.autoSpinCounts;
				result.SetAutoSpinLabel(true, result.autoSpinCounts);
	
				result.OnSpin();
			}
			else
			{
				// Auto spin raises Time.timeScale to 1.25; it goes back to normal here once the
				// run ends.
				if (Time.timeScale > 1) Time.timeScale = 1;
                result.SetAutoSpinLabel(false, 0);
				Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
				result._slotData.isInput = true;
			}
		};

		// Completion callback of the post-line mini-games. DELAYTOKENTRUSTC payouts are credited
		// to the engine and cash here; DELAYTOKEN payouts only count toward the displayed win. Any
		// win adds 1.7 s before lastAction. The level-up check also runs here.
		Action action = () =>
		{
			_slotData._totalMiniGameToken = 0;
			_slotData._totalWin = 0;
			int totalLinePayout = 0;
			if (result._listAfterDrawLineMiniGameResult.Count > 0)
			{
				foreach (var item in result._listAfterDrawLineMiniGameResult)
               	{
               		if (item.ResultType == MiniGameResultType.DELAYTOKENTRUSTC)
               		{
               			result._slotData._totalMiniGameToken += item.TotalPayout;
               			result._slotData._totalWin += item.TotalPayout;
               			totalLinePayout += item.TotalPayout;
               		}
               		else if (item.ResultType == MiniGameResultType.DELAYTOKEN)
               			result._slotData._totalWin += item.TotalPayout;
               	}
                if (result._slotData._totalWin > 0)
                {
                    if (result._slotData._totalMiniGameToken > 0)
                    {
                        result._slotEngine.PlusMyTokens(_result.SpinNumber, result._slotData._totalMiniGameToken);
                        result.SetMyCash(_slotData._myCash + result._slotData._totalMiniGameToken);
                    }

                    result.SetWinLabel(result._slotData._totalWin);
					
					// lastDelayTime is a captured local, so this increase lengthens the wait
					// scheduled a few lines below.
					lastDelayTime += 1.7f;
					Messenger.Broadcast<int, int>("GAME_MSG_BONUS_PAYOUT_COIN", _slotData._totalWin, _slotData._betPerLines);
                }
			}
			
			long userExp = DataManager.Instance.GetUserExp();
			// _newLevelExp is the threshold set by RefreshUserExp or UpgradeLevel; reaching it
			// wraps the new level's data as a bonus mini-game.
			if (userExp >= _newLevelExp)
				result.UpgradeLevel(DataManager.Instance.GetLevelData(userExp));
			if (totalLinePayout > 0)
			{
				StatGameData.Instance.IncreaseWeeklyData("numberOfTotalwinOfThisWeek",(int)(result._result.TotalPayout + totalLinePayout));
				StatGameData.Instance.UpdateMaxData("numberOfTotalwinOfThisWeek",(int)(result._result.TotalPayout + totalLinePayout));
			}
			StartCoroutine(Utilities.DelayAction(lastDelayTime, ()=>
			{
				result._listBeforeSpinEndAction.Add(lastAction);
				result.DoNextEndSpinAction();
			}));
		};

		// FreeSpinHandler runs before action, which zeroes _totalWin at its start, so the
		// free-spin total still includes this spin's win.
		StartCoroutine(Utilities.DelayAction(delayTime, () =>
		{
			result.FreeSpinHandler();
			MiniGameController.Instance.ProcessMiniGame(result._listAfterDrawLineMiniGameResult.ToArray(), action);
		}));
	}
	
	/// <summary>
	/// During free play, adds this spin's win to the round total and shows it once the total is
	/// positive.
	/// </summary>
	private void FreeSpinHandler()
	{
		if (_freePlayData.isFreePlay)
        {	
			_freePlayData.freeTotalMoney += _slotData._totalWin;

			if (_freePlayData.freeTotalMoney > 0)
				_freeTotalWinLabel.text = _freePlayData.freeTotalMoney.ToString("#,##0");
        }
	}
	
	//newslot funnels
	public void isPopupComePlayNewSlot(){
		// Level 1 shows nothing. Otherwise each lobby item of type 3 that unlocks at exactly the
		// current level, has no local record under its game id, is not the current machine, and is
		// built in or cached gets the new-slot popup.
		var lobbyData = DataStoreAgent.Instance().GetLobbyData();
		var items = lobbyData.items;
		
		long userLevel =GetUserLevel();
		if(userLevel==1){
			return;
		}
		
		for (int i = 0; i < items.Count; i++)
		{
			var item = items[i];
			if(item.type == 3){
				if(item.unlockLevel != 1 && userLevel ==item.unlockLevel && !LocalStorageHelper.GetMiscIntConf(item.gameId).HasValue &&!string.Equals(_slotEngine.Id,item.gameId)){//解锁新机器						
					if (DataStoreAgent.Instance().IsBuiltinGame(item.gameId) || 
						DataStoreAgent.Instance().IsGameAssetBundleCached(item.gameId, item.sceneVersion))
					{
						ShowNewSlotPopup(item.gameId);
					}
				}
			}
		}
	}
	
		//弹出新机器解锁的Popup
	public void ShowNewSlotPopup(string gameId){
		// Adds the Newslots prefab under gameMain and hands it the machine id before showing it.
		GameObject perfab = Resources.Load<GameObject>("Prefabs/Newslots");
		var go = NGUITools.AddChild(this.gameMain, perfab);
		ComePlayNewSlot script  = go.GetComponent<ComePlayNewSlot>();
		script.SlotMachineId = gameId ;
		script.Show();
	} 
	
	private void LoadNewSlotInGame(string gameId)
	{		
		DataStoreAgent.Instance().LoadScene(gameId, 3);
	}

	/// <summary>
	/// Level number from _lastUserExp, the first element of DataManager's level record; 1 when no
	/// record is returned.
	/// </summary>
	public long GetUserLevel()
	{
		var listLevelData = DataManager.Instance.GetLevelData(_slotData._lastUserExp);
		long level = 1;
		if (null != listLevelData && listLevelData.Count > 0)
			level = listLevelData[0];
		return level;
	}

	/// <summary>
	/// Ignores null gift data and does nothing while a gift modal is already showing.
	/// </summary>
	private void BringNoviceModal(GiftItemData giftData)
	{
		if (null == giftData)
			return;

		if (GiftModalLogic.Inst().IsShowing())
			return;
		
		GiftModalLogic.Inst().Show(giftData, () => {});
	}
	
	/// <summary>
	/// Passed to DrawLines as its last callback; no coins are sent during free play.
	/// </summary>
	protected void AnimationPayoutCoins()
	{
		if (!_freePlayData.isFreePlay)
            Messenger.Broadcast<int, int>("GAME_MSG_BONUS_PAYOUT_COIN", _slotData._totalWin, _slotData._betPerLines);
	}
	
	/// <summary>
	/// Fallback when no line manager exists (LINE4X5 layouts); this version only yields once, and
	/// subclasses may override it.
	/// </summary>
	protected virtual IEnumerator AnimationLineIcons()
	{
		yield return null;
	}

	#endregion

	/// <summary>
	/// Updates the experience bar, whose fill runs from 0 to 1000 within a level. It acts only
	/// before any spin result or after a paid spin. The ordinary path tweens from the old
	/// experience to the new; the level-up path refills from the start of the new level.
	/// </summary>
	public void RefreshUserExp(bool isUpLevel = false)
	{

		if (_result == null || _result.PayToken > 0)
		{
			int oldWidth = 0;
			int newWidth = 0;
			int beExp = 0;
			//如果未跨级就进行动画
			if (!isUpLevel)
			{
				// Example: previous threshold 1000, current 3000, old exp 1500, new exp 2000 gives
				// a span of 2000 and a fill from 250 to 500. If the threshold changed, a level was
				// crossed and the bar fills to 1000 instead.
				_oldUserExp = _slotData._lastUserExp;
                _oldListData = DataManager.Instance.GetLevelData(_oldUserExp);
				_lastLevelExp = DataManager.Instance.GetLevelExp((int)_oldListData[0]);
				if ((int)_oldListData[0] == 1) tmpLevelExp = 0; 
				else tmpLevelExp = DataManager.Instance.GetLevelExp((int)_oldListData[0] - 1);

				_slotData._lastUserExp = DataManager.Instance.GetUserExp();

				_oldListData = DataManager.Instance.GetLevelData(_slotData._lastUserExp);
				int levelExp = DataManager.Instance.GetLevelExp((int)_oldListData[0]);
				if (_lastLevelExp != levelExp)
				{
					beExp = _lastLevelExp - tmpLevelExp;
					oldWidth = (int)((_oldUserExp - tmpLevelExp) * 1000.0f / beExp);
					newWidth = 1000;
				}
				else
				{
					_newLevelExp = levelExp;
					beExp = _lastLevelExp - tmpLevelExp;
					oldWidth = (int)((_oldUserExp - tmpLevelExp) * 1000.0f / beExp);
					newWidth = (int)((_slotData._lastUserExp - tmpLevelExp) * 1000.0f / beExp);
				}
				
				HOTweenExt.TweenFillAmount(_spriteExp, oldWidth, newWidth, 0.15f, EaseType.EaseOutQuad);
			}
			else
			{
				// Level-up path after UpgradeLevel finishes. The fill starts from 0, measured from
				// the old threshold toward the new one. Reaching a level divisible by 5 checks for
				// new-machine popups after 0.5 s.
				_oldListData = DataManager.Instance.GetLevelData(_slotData._lastUserExp);
				_newLevelExp = DataManager.Instance.GetLevelExp((int)_oldListData[0]);
				beExp = _newLevelExp - _lastLevelExp;
				newWidth = (int)((_slotData._lastUserExp - _lastLevelExp) * 1000.0f / beExp);
				HOTweenExt.TweenFillAmount(_spriteExp, 0, newWidth, 0.15f, EaseType.EaseOutQuad);

				if((int)_oldListData[0] % 5 == 0)
				StartCoroutine(Utilities.DelayAction(0.5f ,()=> isPopupComePlayNewSlot()));
			}
			
			_labelExp.text = _oldListData[0].ToString();
		}
	}
	
	/// <summary>
	/// Converts a level record into a BONUS mini-game result: element 0 becomes Multiplier (the
	/// level), 1 BonusPayout, 2 TotalPayout, and all elements are copied to ListData. It then sets
	/// the next threshold and, after 0.5 s, hands the result to the mini-game controller with
	/// RefreshUserExp(true) as its completion.
	/// </summary>
	private void UpgradeLevel(List<long> listLevelData)
	{
		var result = new MiniGameResult();
		result.ResultId = 1;
		result.ResultType = MiniGameResultType.BONUS;
		result.Multiplier = (int)listLevelData[0];
		result.BonusPayout = (int)listLevelData[1];
		result.TotalPayout = (int)listLevelData[2];
		result.ListData = new List<int>();
		for (int i = 0; i < listLevelData.Count; i++)
			result.ListData.Add((int)listLevelData[i]);
		_newLevelExp = DataManager.Instance.GetLevelExp(result.Multiplier);
		
        Action action = () =>
        {
            RefreshUserExp(true);
        };
        float delayTime = 0.5f;

		StartCoroutine(Utilities.DelayAction(delayTime, () => Messenger.Broadcast<IMiniGameResult, Action>("GAME_MSG_CONTROLLER_MINIGAME_RESULT", result, action)));
	}
	#region NEW
	
	/// <summary>
	/// Removes and runs the first queued end-of-spin action; an empty queue or a null entry does
	/// nothing.
	/// </summary>
	public void DoNextEndSpinAction()
	{
		if (_listBeforeSpinEndAction.Count > 0)
		{
			var action = _listBeforeSpinEndAction[0];
			_listBeforeSpinEndAction.RemoveAt(0);
			if (action != null)
				action();
		}
	}

	public virtual void OnFreePlay(int freeCount)
	{
	}
	
	/// <summary>
	/// Adds free spins. Only the first award of a round clears the round total, adds to
	/// freeSpinTotal and switches free play on; later awards only raise freePlayCount.
	/// </summary>
	public void SetFreePlay(int freeCount = 0)
	{
		_freePlayData.freePlayCount += freeCount;
		if(!_freePlayData.isFreePlay)
		{
			_freePlayData.freeTotalMoney = 0;
			_freePlayData.freeSpinTotal += _freePlayData.freePlayCount;
			
			_freeTotalWinLabel.text = string.Empty;
			_freePlayData.isFreePlay = true;
		}
		SetFreeSpinLabel(_freePlayData.freePlayCount);
	}
	
	#endregion
	
	
	protected void ClearChoice()
    {
        foreach (var reelScript in _reelArray)
        {
            foreach (var item in reelScript.items)
                item.UnSetChoice();
        }
    }
	
	/// <summary>
	/// StopAllCoroutines halts every coroutine on this component, including reel ticks and pending
	/// delayed actions from the previous spin.
	/// </summary>
	void StopAnimation()
	{
		ClearChoice();
		StopAllCoroutines();
		Messenger.Broadcast("GAME_MSG_CANCEL_EFFECT");
	}
	#region GM server connections
	
	/// <summary>
	/// Sends whichever verify, init and join-table requests are still outstanding. Returns true
	/// only when the socket is connected and both verify and init have succeeded; the join-table
	/// ack is not required.
	/// </summary>
	private bool CheckConnection()
	{
		if (!HitMillionsCasinoSDK._isVerifyOK)
			HitMillionsCasinoSDK.SendVerifyReq();
		
		if (!HitMillionsCasinoSDK._isInitGameOK)
			HitMillionsCasinoSDK.SendInitGameReq("slot", _slotEngine.Id);
		
		if (SlotProtoHandler._joinTableAck == null)
			SlotProtoHandler.SendJoinTableReq(_slotEngine.Id);
		
		if (!HitMillionsCasinoSDK._isSocketConnect || !HitMillionsCasinoSDK._isVerifyOK || !HitMillionsCasinoSDK._isInitGameOK)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Opens the daily free coins dialog if it is already showing, otherwise the mini shop, then
	/// cancels any auto-spin run and re-enables the spin button.
	/// </summary>
	private void NeedMoreMoney()
    {
        if (DailyFreeCoinsDlg.Inst.IsShowing())
            DailyFreeCoinsDlg.Inst.Show();
        else
        {
            MiniShopLogic.Instance().SetData(4);
            MiniShopLogic.Instance().Show(()=>{});
        }

		DALROVANAnalyticsKitBase.Instace().LogEvent("open_mini_shop",new Dictionary<string, string>(){{"from",Application.loadedLevelName} });

        ResumeAutoSpinLabel();
        Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
    }
	
	void ResumeAutoSpinLabel()
	{
		if (autoSpinCounts > 0)
		{
			autoSpinCounts = 0;
			SetAutoSpinLabel(false, autoSpinCounts);
		}
	}
	
	IEnumerator GetSpinResult()
	{
		// Polls every 0.8 s for at most SPIN_TIME_OUT seconds, then parses whatever ack exists,
		// which is null after a timeout.
		_startSpinTime = Time.time;
		
		SlotProtoHandler.SendSpinReq(_slotData._betLines, _slotData._betPerLines);
		
		while (SlotProtoHandler._spinAck == null && Time.time < _startSpinTime + SPIN_TIME_OUT)
			yield return new WaitForSeconds(0.80f);
		ParseSpinResult(SlotProtoHandler._spinAck);
		yield return null;
	}	
	
	/// <summary>
	/// A missing ack or empty matrix ends the spin, except during free play, where OnSpin retries.
	/// Result code 208 means too little cash and sets _isForceStop. Otherwise a new SpinResult is
	/// built from the ack, line wins and the symbol matrix are decoded, and the result goes to the
	/// engine and SpinResultCallback.
	/// </summary>
	private void ParseSpinResult(SlotSpinAck spinAck)
	{
		if (SlotProtoHandler._spinAck == null || spinAck.matrix == null || spinAck.matrix == string.Empty)
		{
			CheckShowTop();
			if (_freePlayData.isFreePlay && _freePlayData.freePlayCount > 0)
			{
				_slotData.isInput = true;
				OnSpin();
				return;
			}
			
			Messenger.Broadcast<int>("MSG_ON_ERROR", 200);
			Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true); 
			_slotData.isInput = true;
			ResumeAutoSpinLabel();
			
			return;
		}
		
		// if player don't have enough money
		if (spinAck.result == 208)
		{
			// _result stays null here, so the reels run out their ticks and OnRollOver returns
			// without processing.
			NeedMoreMoney();
			CheckShowTop();
			_slotData.isInput = true;
			_isForceStop = true;
			
			return;
		}
		
		_result = null;
		_result = new SpinResult (0, _slotData._betPerLines, _slotData._betLines);
		_result.BonusPayout = spinAck.bonusPayout;
		_result.FreeSpinRemaining = spinAck.freeSpinRemaining;
		_result.FreeSpin = spinAck.isFreeSpin;
		_result.PayToken = spinAck.payToken;
		_result.PresentSpinRemaining = spinAck.presentSpinRemaining;
		// Free-play state always comes from the server ack, overriding the local count.
		_freePlayData.isFreePlay = spinAck.isFreeSpin;
		_freePlayData.freePlayCount = spinAck.freeSpinRemaining;
		_result.TotalLinePayout = spinAck.totalLinePayout;
		_result.TotalMiniGamePayout = spinAck.totalMiniGamePayout;
		_result.TotalPayout = _result.TotalLinePayout + _result.TotalMiniGamePayout;
		_dailyWin += (int)_result.TotalPayout;
		
		if (!string.IsNullOrEmpty(spinAck.longWins))
		{
			// longWins is a JSON array of encoded line values, one per payline, where 0 means no
			// win; TotalLine sums PANDORA_LINE_GET_DATA of the non-zero ones.
			var LongWins = Json.Deserialize(spinAck.longWins) as List<object>;
	        var longWinsI = new long[LongWins.Count];
	        for (var i = 0; i < LongWins.Count; i++)
	        {
	            longWinsI[i] = long.Parse(LongWins[i].ToString());
	            if (longWinsI[i] != 0)
	                _result.TotalLine += PandoraConst.PANDORA_LINE_GET_DATA(longWinsI[i]);
	        }
	        _result.LineWins = longWinsI;
		}

        // The matrix is a JSON array of rows. Its size comes from the row count and the first
        // row's length, so a payload of 3 rows of 5 gives short[3,5] indexed [row, reel].
        var matrix = Json.Deserialize(spinAck.matrix) as List<object>;
		var list = (List<object>)matrix[0];
        _result.Matrix = new short[matrix.Count, list.Count];

        for (var i = 0; i < matrix.Count; i++)
        {
			list = (List<object>)matrix[i];
            for (var j = 0; j < list.Count; j++)
            {
                _result.Matrix[i, j] = short.Parse(list[j].ToString());
			}
        }
		if (spinAck.gameResults.Count > 0)
			ParseMiniGameResult(spinAck);
		_slotEngine.OnServerSpin(_result);
		
		SpinResultCallback();
	}

	/// <summary>
	/// Copies each server mini-game result into a MiniGameResult. resultType is matched to the enum
	/// by name, and Enum.Parse throws on an unknown name. listData equal to the text "null" or
	/// empty leaves ListData unset, and null JSON entries are skipped.
	/// </summary>
	private void ParseMiniGameResult(SlotSpinAck spinAck)
	{
		_result.MiniGameResults = new IMiniGameResult[spinAck.gameResults.Count];
		
		for (int i = 0; i < spinAck.gameResults.Count; i++)
		{
			_result.MiniGameResults[i] = new MiniGameResult();
			_result.MiniGameResults[i].BonusPayout = spinAck.gameResults[i].bonusPayout;
			_result.MiniGameResults[i].LineNum = spinAck.gameResults[i].lineNum;
			_result.MiniGameResults[i].Multiplier = spinAck.gameResults[i].multiplier;
			_result.MiniGameResults[i].Name = spinAck.gameResults[i].name;
			_result.MiniGameResults[i].ResultId = spinAck.gameResults[i].resultId;
			_result.MiniGameResults[i].ResultType = (MiniGameResultType)Enum.Parse(typeof(MiniGameResultType), spinAck.gameResults[i].resultType);
			_result.MiniGameResults[i].TotalPayout = spinAck.gameResults[i].totalPayout;
			
			if (!string.Equals(spinAck.gameResults[i].listData, "null"))
			{
				int count = spinAck.gameResults[i].listData.Length;
				int itmeData = 0;
				
				if (count > 0)
				{
					var listJsonData = Json.Deserialize(spinAck.gameResults[i].listData) as List<object>;
					_result.MiniGameResults[i].ListData = new List<int>();
					
					for (int j = 0; j < listJsonData.Count; j++)
					{	
						if(listJsonData[j]==null)
							continue;
						itmeData = int.Parse(listJsonData[j].ToString());
						_result.MiniGameResults[i].ListData.Add(itmeData);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Books a parsed spin. A paid spin adds PayToken to experience, plays the experience effect
	/// (which then refreshes the bar) and deducts the bet; the cash label is refreshed before the
	/// payout is added. Free spins only update their counter label. Any payout is then added to
	/// cash and GAME_MSG_ON_SPIN_RESULT is broadcast.
	/// </summary>
	private void SpinResultCallback()
	{
		if (_result == null)
			return;

		StatGameData.Instance.IncreaseWeeklyData("numberOfTotalwinOfThisWeek",(int)_result.TotalPayout);
		StatGameData.Instance.UpdateMaxData("numberOfBiggestWin",(int)_result.TotalPayout);
		
		IsHasJackpotAnd5Kind();
		
		if (!_result.FreeSpin)
		{
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Spin", false);
			if (_result.PayToken > 0)
			{	
				DataManager.Instance.IncUserExp(_result.PayToken);
			
				int expData = _result.BetUnit;
				Messenger.Broadcast<int, Action>("GAME_MSG_PLAY_EXP_EFFECT", expData, () => RefreshUserExp());
				SetMyCash(_slotData._myCash - _result.PayToken);
			}
               
            RefreshMyCash();
		}
		else
		{
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "FreeSpin", false);
			if (_freePlayData.freePlayCount > 0)
				SetFreeSpinLabel(_freePlayData.freePlayCount);
		}
		
		if (_result.TotalPayout > 0)
			SetMyCash(_slotData._myCash + _result.TotalPayout);
		
		Messenger.Broadcast<ISpinResult, ActivityType, int>("GAME_MSG_ON_SPIN_RESULT", _result, ActivityType.NONE, 0);
	}
	
	/// <summary>
	/// Starts a spin. Analytics and dialog closing run even when the spin is refused. isInput and
	/// the connection check gate the rest. Per-spin state is then cleared, lines and pending
	/// coroutines stopped, and cash checked against the total bet outside free play. Finally the
	/// server request and the reel animation start together.
	/// </summary>
	private void OnSpin()
	{
		if(betUnlockTipsGO != null)
			betUnlockTipsGO.SetActive(false);
        Umeng.Analytics.Event("on_spin");
		WebServiceClient.Instance().SendUserAnalysisToServer("on_spin");
		
		Messenger.Broadcast("MSG_CLOSE_DIALOG");
		if (!_slotData.isInput)
			return;
		
		if (!CheckConnection())
			return;
		
		_slotData.isInput = false;
		_result = null;
		_isForceStop = false;
		
		_slotData._totalWin = 0;
		_slotData._totalMiniGameToken = 0;
		_slotData._totalMiniGameFreeCount = 0;
		
		_listDelayTokenAfterDrawLineMiniGameResult.Clear();
		_listAfterDrawLineMiniGameResult.Clear();
		_listPreDrawLineMiniGameResult.Clear();
		
		SetWinLabel(0, 0);
		SlotProtoHandler.ClearSlotSpinData();
        ResumeLineTilesColor();
		VectorLine.lineManager.RemoveAllLines();

		// StopAnimation runs after the resets above and cancels any delayed actions left from the
		// previous spin.
		StopAnimation();
		
		if (!_freePlayData.isFreePlay)
        {
			_detaSpins++;
			
			_newSlotSpin++;
			
            RefreshMyCash();
        }
		
		// Free spins skip the cash check; a refused paid spin sets isInput back to true first, so
		// the player can retry after buying.
		if (_slotData._myCash < _slotData._totalBet && !_freePlayData.isFreePlay)
		{
			_slotData.isInput = true;
			NeedMoreMoney();
			return;
		}
		
		if (_btnSpin.isEnabled)
		{
			Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", false);

			Messenger.Broadcast<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", false);
			
			StartCoroutine(Utilities.PlayEffectCoroutine(_btnSpin.transform.gameObject, _aperturePrefab));
		}
		
		StartCoroutine(GetSpinResult());
		StartCoroutine(DoRollFirstOnNetwork());
	}
	
	/// <summary>
	/// A line whose POS_Y is 4 matched on all five reels (HighLightAndDrawLine treats POS_Y + 1 as
	/// the match count). Such a line sets the jackpot flag when its POS_X is 8 and the
	/// five-of-a-kind flag otherwise.
	/// </summary>
	private void IsHasJackpotAnd5Kind()
	{
		_slotData._has5OfAKind = false;
		_slotData._hasJackpot = false;
		
		for (var i = 0; i < _result.LineWins.Length; i++)
		{
			if (_result.LineWins[i] != 0)
			{
				if (PandoraConst.PANDORA_LINE_POS_Y(_result.LineWins[i]) == 4)
				{
					if (PandoraConst.PANDORA_LINE_POS_X(_result.LineWins[i]) == 8)
					    _slotData._hasJackpot = true;
					else
					    _slotData._has5OfAKind = true;
				}
			}
		}
	}
	#endregion
	
	#region ui callback

	public void DoMyInfo()
	{
		if (MyDetailInfoCtrl.Instance().IsShowing())
			return;
		MyDetailInfoCtrl.Instance().ShowInGame(()=>{});
	}
	
	/// <summary>
	/// Clears the auto-panel touch lock and goes through the GAME_MSG_DO_SPIN message, so OnSpin's
	/// own gates apply.
	/// </summary>
	public void DoSpin()
	{
		if(betUnlockTipsGO != null)
			betUnlockTipsGO.SetActive(false);
		
		_TouchingAuto = false;
		Messenger.Broadcast("GAME_MSG_DO_SPIN");
	}
	
	public void DoGoHome()
	{
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Click", false);

		// The 0.2 s delay lets the click sound start before sound is reset and the Lobby scene is
		// loaded.
		StartCoroutine(Utilities.DelayAction(0.2f, () => {
			ResetMachineData();
			Application.LoadLevel("Lobby");
		}));
	}

	private void ResetMachineData()
	{
		SoundManager.Inst.Reset();
		VectorLine.lineManager.RemoveAllLines();
	}

	/// <summary>
	/// Opens the shop at three times scale unless it is already showing, and logs cash, machine,
	/// experience, net session win and the last spin's number and bet.
	/// </summary>
	public void DoBuy()
    {
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Click", false);
		
        if (ShopCtrl.Instance().IsShowing())
            return;
        ShopCtrl.Instance().Show(()=>{},"slot");
        ShopCtrl.Instance().transform.localScale = Vector3.one * 3;
        DALROVANAnalyticsKitBase.Instace().LogEvent("open_shop",new Dictionary<string, string>(){
            {"from","game_buy_button"},{"userCash",_slotData._myCash.ToString()}});
		
		var param = new Dictionary<string, string>();
		param["coin"] = _slotData._myCash.ToString();
		param["slotid"] = _slotEngine.Id.ToString();
		param["exp"] = _slotData._lastUserExp.ToString();
		_detaWins = _slotData._myCash - _enterCoin;
		param["wins"] = _detaWins.ToString();
		param["spinCnt"] = _result != null? _result.SpinNumber.ToString() : "0";
		param["spinBet"] = _result != null? _result.BetUnit.ToString() : "0";
		
		Umeng.Analytics.Event("shopInGame", param);
	}

	public void OnHelp()
	{
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Click", false);
		Messenger.Broadcast("GAME_MSG_ON_HELP");
	}

	public void OnCloseHelp()
	{
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Close", false);
		Messenger.Broadcast("GAME_MSG_CLOSE_HELP");
	}
	
	public void DoIncLine()
    {
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Increase", false);
		
		var stLine = _slotData._betLines;
		// Capped at the engine's MaxPayLines; the line manager animates the change and uses
		// StopAnimation as its callback.
		if (++_slotData._betLines > _slotEngine.MaxPayLines)
			_slotData._betLines = _slotEngine.MaxPayLines;
		
		SetTotalBets();
        SetTotalLines();
		
		Messenger.Broadcast<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", false);
		
		if(_lineManager!=null)
			_lineManager.DoIncLine(stLine, _slotData._betLines, StopAnimation);
    }

    public void DoDecLine()
    {
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Decrease", false);
        var stLine = _slotData._betLines;
        // Never drops below one line.
        if (--_slotData._betLines <= 1)
            _slotData._betLines = 1;
		
		SetTotalBets();
        SetTotalLines();
		
		Messenger.Broadcast<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", false);
		
		if(_lineManager!=null)
        	_lineManager.DoDecLine(stLine, _slotData._betLines, StopAnimation);
    }

    /// <summary>
    /// Moves to the next allowed bet above the current one, e.g. {100, 200, 500} steps 200 to 500.
    /// At the top bet it looks for the first level record whose element 6 exceeds the current bet
    /// and shows that level in the unlock tip.
    /// </summary>
    public void DoIncBetPerLine()
    {
		Messenger.Broadcast<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", false);
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Increase", false);
        var len = _slotEngine.AllowedBets.Length;
        for (var i = 0; i < len; i++)
        {
            if (_slotData._betPerLines < _slotEngine.AllowedBets[i])
            {
                _slotData._betPerLines = _slotEngine.AllowedBets[i];
                break;
            }
            else if(_slotData._betPerLines == _slotEngine.AllowedBets[len - 1])
            {
                long userLevel = 0;
                List<List<long>> list = DataManager.Instance.LevelDataList;
                foreach (var item3 in list)
                {
                    if (item3[6] > _slotData._betPerLines)
                    {
                        userLevel = item3[0];
                        break;
                    }
                }
                
                if(userLevel != 0)
                    DisplayBetLineTips(unlockTips +userLevel);
            }
        }
		
		SetTotalBets();
        SetBetPerLine();
    }
	
	/// <summary>
	/// Creates the tip under the bet label's parent on first use, places it 30 units up, sets the
	/// text and hides it again 3 s later through the dispatcher.
	/// </summary>
	void DisplayBetLineTips(string text)
	{
		if (betUnlockTipsGO == null)
		{
			betUnlockTipsGO = NGUITools.AddChild(_betPerLineLabel.transform.parent.gameObject, Resources.Load<GameObject>(lockTipsPrefeb));
			betUnlockTipsGO.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		betUnlockTipsGO.transform.localPosition = new Vector3(0, 30, 1);
		if(!betUnlockTipsGO.activeInHierarchy)
			betUnlockTipsGO.SetActive(true);
		
		var tipsLabel = betUnlockTipsGO.GetComponentInChildren<UILabel>();
		tipsLabel.text = text;
		
		Dispatcher.main.dispatchAsync(() => StartCoroutine(Utilities.DelayAction(3f, () => betUnlockTipsGO.SetActive(false))));
				
	}

	/// <summary>
	/// Creates the tip under autoSpinBtnsRoot on first use, then shows it at pos with the given
	/// text; FadeOutAutoSpinBtns hides it.
	/// </summary>
	void DisplayAutoSpinUnlockTips(GameObject parent,Vector3 pos,string text)
	{
		if (autoSpinUnlockTipsGO == null)
		{
			autoSpinUnlockTipsGO = NGUITools.AddChild(autoSpinBtnsRoot, Resources.Load<GameObject>(lockTipsPrefeb));
			autoSpinUnlockTipsGO.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		if(!autoSpinUnlockTipsGO.activeInHierarchy)
			autoSpinUnlockTipsGO.SetActive(true);

		autoSpinUnlockTipsGO.transform.localPosition = pos;
		
		var tipsLabel = autoSpinUnlockTipsGO.GetComponentInChildren<UILabel>();
		tipsLabel.text = text;
	}
	
    /// <summary>
    /// Moves to the largest allowed bet below the current one; at the lowest bet nothing changes.
    /// </summary>
    public void DoDecBetPerLine()
    {
		Messenger.Broadcast<bool>("GAME_MSG_HIDE_AUTO_SPIN_TIMES_BUTTON", false);
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Decrease", false);
        for (var i = _slotEngine.AllowedBets.Length - 1; i >= 0; i--)
        {
            if (_slotData._betPerLines > _slotEngine.AllowedBets[i])
            {
                _slotData._betPerLines = _slotEngine.AllowedBets[i];
                break;
            }
        }
		
		SetTotalBets();
        SetBetPerLine();
    }
	#endregion
	
	#region auto spin
	/// <summary>
	/// Routes clicks on the main background and on every count button to AutoSpinTimesBtnClick and
	/// hides the buttons. When the lockMask prefab loads, it puts one hidden mask under each of the
	/// four stored buttons.
	/// </summary>
	void initAutoSpinTimesBtns()
	{
		var trans = gameMain.transform.parent;
		mainBGGameObjName = trans.name;
		var onClickAutoSpinListener = UIEventListener.Get(trans.gameObject);
		onClickAutoSpinListener.onClick = this.AutoSpinTimesBtnClick;
		
		var cnt = 0;
		
		foreach (Transform childItem in autoSpinBtnsRoot.transform)
		{  
			autoSpinTimesTransforms[cnt] = childItem;
			cnt++;
			var eventListener = UIEventListener.Get(childItem.gameObject);
            eventListener.onClick = this.AutoSpinTimesBtnClick;
			//设置他们隐藏状态
			childItem.gameObject.SetActive(false);
		}

		var prefbMask = Resources.Load<GameObject>(lockMaskPath);
		
			
		if(null!=prefbMask){
			for(int i=0;i<autoSpinTimesTransforms.Length;i++){
				GameObject mask = GameObject.Instantiate(prefbMask) as GameObject;
				mask.transform.parent = autoSpinTimesTransforms[i].transform;
				mask.transform.localPosition = Vector3.zero;
				mask.transform.localScale = new Vector3(1f,1f,1f);
				mask.SetActive(false);
				autoSpinLockMaskGO.Add(mask);
			}
		}
	}
	
	/// <summary>
	/// Hides the lines, auto-spin, bet-per-line and total-bet controls; EnableBottomBts shows the
	/// same four again.
	/// </summary>
	public void DisEnableBottomBts()
	{
		_bottom.transform.FindChild("Lines").gameObject.SetActive(false);
		_bottom.transform.FindChild("BtnAutoSpin").gameObject.SetActive(false);
		_bottom.transform.FindChild("BetPerLine").gameObject.SetActive(false);
		_bottom.transform.FindChild("TotalBet").gameObject.SetActive(false);
	}

	public void EnableBottomBts()
	{
		_bottom.transform.FindChild("Lines").gameObject.SetActive(true);
		_bottom.transform.FindChild("BtnAutoSpin").gameObject.SetActive(true);
		_bottom.transform.FindChild("BetPerLine").gameObject.SetActive(true);
		_bottom.transform.FindChild("TotalBet").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Leaves the free-spin summary. It restores the bottom controls, clears free-play state, pays
	/// out the round total as the shown win and announces remaining present spins. An auto-spin run
	/// resumes, 1.68 s later when coins are animating, otherwise after no delay; with no run left,
	/// manual play returns.
	/// </summary>
	public virtual void ExitFreeSpinGame()
	{
		miniGameBG.SetActive(false);
		_miniGameResult.SetActive(false);
		
		EnableBottomBts();
		
		_bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(false);
		
		_freePlayData.isFreePlay = false;
		_freePlayData.freeSpinTotal = 0;
		
		_slotData._totalWin = _freePlayData.freeTotalMoney;

		if (_slotData._totalWin > 0)
			Messenger.Broadcast<int, int>("GAME_MSG_BONUS_PAYOUT_COIN", _slotData._totalWin, _slotData._betPerLines);

		_freePlayData.freePlayCount = 0;

		if (_slotEngine.PresentSpin > 0)
			Messenger.Broadcast<ISpinResult, ActivityType, int>("GAME_MSG_ON_SPIN_RESULT", null, ActivityType.PRESENT_SPIN_REMAINNING, _slotEngine.PresentSpin);

		if (0 < autoSpinCounts)
        {
			float ft = 0f;
			if (_slotData._totalWin > 0)
				ft += 1.68F;
			
			StartCoroutine(Utilities.DelayAction(ft, ()=>
			                                     	{
			                                     		--autoSpinCounts;
			                                     		SetAutoSpinLabel(true, autoSpinCounts);            
			                                     		OnSpin();
			                                     	}));
		}
		else
		{
            SetAutoSpinLabel(false, 0);
			Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
		}
	}
	
	
	/// <summary>
	/// Shows the end-of-round summary with the total won. The spin count shown is freeSpinTotal, or
	/// freePlayCount when that total is 0.
	/// </summary>
	void ShowFreeResult()
	{
		_freePlayData.isFreePlay = false;
		_fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(false);
		
		VectorLine.lineManager.RemoveAllLines();
		Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", false);
		miniGameBG.SetActive(true);
		if(miniGameBG.GetComponent<TweenAlpha>()!=null)
            miniGameBG.GetComponent<TweenAlpha>().PlayForward();
		
		_miniGameResult.SetActive(true);

		var label = _miniGameResult.transform.FindChild("totalWinLabel").gameObject.GetComponent<UILabel>();
		if(label != null)
			label.text = _freePlayData.freeTotalMoney.ToString("#,##0");
		
		
		if(_freeSpinTotalLabel!=null)
		{
			int freeSpinCnt = 0;
			if(_freePlayData.freeSpinTotal == 0)
				freeSpinCnt = _freePlayData.freePlayCount;
			else
				freeSpinCnt = _freePlayData.freeSpinTotal;
			
			_freeSpinTotalLabel.text = "Free Spins: " + freeSpinCnt.ToString("#,##0");
		}
	}
	
	/// <summary>
	/// Works only while the count panel is open. The panel fades out first; a click on the
	/// background just closes it. A count button's name is parsed as the count, and a non-numeric
	/// name is logged. After 0.1 s one spin is taken off for the spin about to start if the button
	/// is enabled, e.g. "10" leaves 9 and spins at 1.25x speed.
	/// </summary>
	void AutoSpinTimesBtnClick(GameObject button)
	{
		if (!isAutoSpin)
			return;
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Click", false);
		string name = button.name;
		isAutoSpin = !isAutoSpin;
		_TouchingAuto = true;
		StartCoroutine(FadeOutAutoSpinBtns(()=>{
				_TouchingAuto = false;
				if (string.Compare(name, mainBGGameObjName) != 0)
				{
					try
					{
						Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", false);
						autoSpinCounts = int.Parse(name);
						StartCoroutine(Utilities.DelayAction(0.1f, () => 
							{ 
								if (_btnSpin.isEnabled)
									autoSpinCounts--; 
                                if (0 < autoSpinCounts)
                                {
									autoSpinLabel.gameObject.SetActive(false); 
									autoSpinStopLabel.gameObject.SetActive(true); 
									autoSpinCntLabel.gameObject.SetActive(true);
									Time.timeScale = 1.25f;
									SetAutoSpinLabel(true, autoSpinCounts);	
									OnSpin(); 
                                }
							}));
					}
					catch (Exception ex)
					{
						Debug.LogError(ex.Message);			
					}
				}
			}));
	}
	
	/// <summary>
	/// true keeps the device awake and shows the remaining count; false hides the count labels,
	/// lets the device sleep, re-enables the spin button and input.
	/// </summary>
	void SetAutoSpinLabel(bool isAutoSpin, int count)
	{
		if (isAutoSpin)
        {
			Utilities.SetIdleTimerDisabled(true);
			autoSpinCntLabel.text = count.ToString();
        }
        else
        {
			Utilities.SetIdleTimerDisabled(false);
			autoSpinStopLabel.gameObject.SetActive(false); 
			autoSpinCntLabel.gameObject.SetActive(false);
			autoSpinLabel.gameObject.SetActive(true);
			Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
			_slotData.isInput = true;
        } 
		
	}
	
	/// <summary>
	/// Taps during a fade are ignored. A running auto-spin run is stopped instead of opening the
	/// panel; otherwise the panel fades in or out by the toggled isAutoSpin, and the touch lock is
	/// released when the fade ends.
	/// </summary>
	public void DoSetAutoSpinTimes()
	{
		if (_TouchingAuto)
			return;
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Click", false);
		_TouchingAuto = true;
		isAutoSpin = !isAutoSpin;
		//判断是否在自动spin中，如果是则需要停止autospin
        if (autoSpinCounts > 0)
        {
            Time.timeScale = 1;
			autoSpinCounts = 0;
			SetAutoSpinLabel(false, 0);
			_TouchingAuto = false;
			isAutoSpin = false;
            return;
        }
	
		autoSpinBtnsRoot.gameObject.SetActive(true);
		
		if(isAutoSpin)
			StartCoroutine(FadeInAutoSpinBtns(() => _TouchingAuto = false));			
		else
			StartCoroutine(FadeOutAutoSpinBtns(() =>
				{
					autoSpinBtnsRoot.gameObject.SetActive(true);
					_TouchingAuto = false;
				}));
	}
	
	/// <summary>
	/// Only acts while the panel is open: true closes it through the animated toggle, false hides
	/// it immediately.
	/// </summary>
	void DoHideAutoSpinTimesButton(bool waitAnimation)
	{
		if (isAutoSpin)
		{
			if (waitAnimation)
				DoSetAutoSpinTimes();
			else
			{
				isAutoSpin = false;
        		autoSpinBtnsRoot.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Applies lock masks first, then scales and fades each button in over 0.08 s, staggered by
	/// 0.01 s, and calls action 0.4 s after the last one.
	/// </summary>
	IEnumerator FadeInAutoSpinBtns(Action action)
	{
        SetBtnsLockMask();

		//按钮显示
		int i=0;
		while (i < autoSpinTimesTransforms.Length)
		{
			autoSpinTimesTransforms[i].gameObject.SetActive(true);
			Vector3 vect = new Vector3(1,1,1);
			TweenScale.Begin(autoSpinTimesTransforms[i].gameObject,0.08f,vect);
			TweenAlpha.Begin(autoSpinTimesTransforms[i].gameObject,0.08f, 1);
			yield return new WaitForSeconds(0.01f);
			i++;
		}
		yield return new WaitForSeconds(0.4f);
		if (action != null)
			action();
	}
	
	/// <summary>
	/// Hides the unlock tip and removes buttons last to first before calling action after 0.4 s.
	/// </summary>
	IEnumerator FadeOutAutoSpinBtns(Action action)
	{
		if(autoSpinUnlockTipsGO!=null)
			autoSpinUnlockTipsGO.SetActive(false);
		
		int i=autoSpinTimesTransforms.Length-1;
		while(0<=i)
		{
			Vector3 vect = new Vector3(0.5f,0.5f,0.5f);
			TweenScale.Begin(autoSpinTimesTransforms[i].gameObject,0.08f,vect);
			TweenAlpha.Begin(autoSpinTimesTransforms[i].gameObject,0.08f, 0);
			
			autoSpinTimesTransforms[i].gameObject.SetActive(false);
			yield return new WaitForSeconds(0.01f);
			i--;
				
		}
		yield return new WaitForSeconds(0.4f);
		if (action != null)
			action();
	}

    /// <summary>
    /// Buttons beyond the engine's AllowedAutoTimes count get their mask and lose their collider.
    /// Example: 2 allowed of 4 leaves buttons 0 and 1 usable and masks 2 and 3. The tip goes 30
    /// units above the first locked button, naming the first level whose element 7 exceeds the
    /// largest allowed count.
    /// </summary>
    void SetBtnsLockMask()
    {
		if(autoSpinLockMaskGO.Count <= 0)
			return;

		int allowedAutoTimesCount = _slotEngine.AllowedAutoTimes.Length;
		int allBtnsCount = autoSpinTimesTransforms.Length;
		int i = 0;
		
		for(i = 0 ; i < allBtnsCount ; i++)
		{
			if(i < allowedAutoTimesCount)
			{
				autoSpinLockMaskGO[i].SetActive(false);	
				autoSpinTimesTransforms[i].gameObject.SetActive(true);	
				autoSpinTimesTransforms[i].gameObject.GetComponent<Collider>().enabled = true;
			}
			else
			{
				autoSpinLockMaskGO[i].SetActive(true);

				autoSpinTimesTransforms[i].gameObject.GetComponent<Collider>().enabled = false;
			}
		}
		
		if(allowedAutoTimesCount != allBtnsCount)
		{
			Vector3 tipsPos = autoSpinTimesTransforms[allowedAutoTimesCount].localPosition;

			long userLevel = 0;
			List<List<long>> list = DataManager.Instance.LevelDataList;
			foreach (var item3 in list)
			{
				if (item3[7] > _slotEngine.AllowedAutoTimes[allowedAutoTimesCount - 1])
				{
					userLevel = item3[0];
					break;
				}
			}
			
			if(userLevel != 0)
				DisplayAutoSpinUnlockTips(autoSpinBtnsRoot,new Vector3(tipsPos.x,tipsPos.y + 30,tipsPos.z),unlockTips + userLevel);
		}
    }
	
	#endregion
	
	public void DoCloseView(GameObject go)
	{
		Messenger.Broadcast("MSG_CLOSE_DIALOG");
	}
	
	public GameObject GameRoot
	{
		get {return _gameRoot;}
	}
	
	public GameObject Bottom
	{
		get {return _bottom;}
	}
	
	public GameObject ButtonSpin
	{
		get{return _btnSpin.gameObject;}
	}
	
	public GameObject ReelItemPrefab
	{
		get{return cellItemPrefab;}
	}
	/// <summary>
	/// Valid only when a line manager exists; LINE4X5 layouts have none.
	/// </summary>
	public virtual List<List<Vector3>> ListLineData
	{
		get{return _lineManager.ListLineData;}
	}
	
	public ConfigDataWins Wins
	{
		get{return _slotEngine.Wins;}
	}
	
	public short[,] ResultMatrix
	{
		// Reads the current spin's matrix, so it needs a parsed result.
		get{return _result.Matrix;}
	}

	#region NOTIFY

	#region NEW

	/// <summary>
	/// Saves the daily win when the app pauses and re-runs the connection requests when it resumes.
	/// </summary>
	private void OnApplicationPause(bool st)
	{
		if (st)
		{
			LocalStorageHelper.UpdateMiscIntConf("DAILY_WIN", _dailyWin);
		}
		else
			CheckConnection();
	}
	
	//发送购买金币动画(折叠)
	public void SendPurchasedCoins()
	{
		// Plays the purchased-coins animation when the shop payout controller exists.
		if (null == _payoutCtrlShop) 
			return;
		_payoutCtrlShop.Send();
	}

	private void PlayGameSound(string soundName, bool rand)
	{
		if (!rand)
			SoundManager.Inst.playSound(soundName);
		else 
			SoundManager.Inst.playRamdomSound(soundName);
	}

	private void OnChangeWheelSpinButtonState()
	{
        _btnSpin.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hiding the top bar also closes help.
	/// </summary>
	private void ShowTop(bool enable = true)
	{
		if (!enable) OnCloseHelp();
		_top.SetActive(enable);
	}

	#endregion

	/// <summary>
	/// Escape closes the shop if it is open. Otherwise, with the top bar visible, it returns to the
	/// lobby when the spin button is enabled; mid-spin it shows the backLobby prompt and stops any
	/// auto-spin run.
	/// </summary>
	private void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			
			if (ShopCtrl.Instance().IsShowing())
				ShopCtrl.Instance().Close();
			else if (_top.activeInHierarchy)
			{
				if (_btnSpin.isEnabled)
				{
					DoGoHome();
				}
				else 
				{
					var backLobbyGO = Resources.Load<GameObject>("Prefabs/backLobby");
					var backLobby = NGUITools.AddChild(gameMain.transform.parent.gameObject, backLobbyGO);
					
					backLobby.SetActive(true);
					//取消到时候进入lobby的自动spin状态
					if (autoSpinCounts >= 0)
					{
						autoSpinCounts = 0;
						Time.timeScale = 1;
						SetAutoSpinLabel(false, autoSpinCounts);
					}
				}
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Leaves the table and saves the daily win. The rate-popup flag is set when net winnings
	/// exceed a third of the entry cash, e.g. entering with 9000 and leaving with 12,500 gives 3500
	/// * 3 = 10,500 &gt; 9000. Outside the editors, the session summary is uploaded.
	/// </summary>
	void OnDestroy ()
    {
		SlotProtoHandler.SlotQuitTableReq (null);
		Messenger.Cleanup(); 
		if (Messenger.eventTable.ContainsKey("GAME_MSG_PLAY_SOUND"))
			Messenger.RemoveListener<string, bool>("GAME_MSG_PLAY_SOUND", PlayGameSound);
		
		LocalStorageHelper.UpdateMiscIntConf("DAILY_WIN", _dailyWin);
		
		int time = (int)(Time.time - startTime);
		Umeng.Analytics.EventEndWithPrimarykey("slot", _slotEngine.Id);
		_detaWins = _slotData._myCash - _enterCoin;
		
		if (_detaWins > 0 && _detaWins * 3 > _enterCoin)
			StoreKeys.isRatePopup = true;
		else 
			StoreKeys.isRatePopup = false;
		
		if(_oldListData!=null)
			_oldListData.Clear();
		
		if (_slotData._lastUserExp < 0)
            _slotData._lastUserExp = 0;

        if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
        {
			_oldListData = DataManager.Instance.GetLevelData(_slotData._lastUserExp);
			// Space-separated summary: time, machine, level, cash, experience, net win, spins,
			// big, mega, five-of-a-kind, jackpot, share-prompt and share counts.
			sbUserData.Append("exit time " + time.ToString() + " " + _slotEngine.Id + " " + _oldListData[0].ToString() + " " + _slotData._myCash.ToString() + " " + _slotData._lastUserExp.ToString());
	        sbUserData.Append(" " + _detaWins + " " + _detaSpins + " " + _bigWinTimes.ToString() + " " + _megaWinTimes.ToString() + " " + _5ofKind.ToString());
			sbUserData.Append(" " + _jackpotTims.ToString() + " " + _triggerShareTimes.ToString() + " " + _shareTimes.ToString());
	        _postData.Clear();
	        _postData.Add("data", sbUserData.ToString());
	        WebServiceClient.Instance().UploadUserData(_postData, result => {});	
        }
	}
}
