/*
 * Runs the lobby header as a scene singleton: at start it shows the player's chips, name, level
 * and experience bar, and on request it re-reads chips and tweens the label. Each frame it updates
 * the VIP badge and, about every 0.9 seconds, grows a displayed jackpot figure loaded from local
 * storage in Awake and saved back in OnDestroy. It also plays sounds requested through the
 * GAME_MSG_PLAY_SOUND message.
 */
using UnityEngine;
using Holoville.HOTween;

public class LobbyManager : MonoBehaviour
{
    private static LobbyManager ins_;
    // Payout coins controller.
    public PayoutCoinsControllerLobby buyCoins;

    int _vipLevel = 0;
    // 金币
    public UILabel _myCashLabel;
    // jackpot标准值
    public UILabel _jackpotLabel;
    // 经验
    [SerializeField]
    private UILabel _myExpLabel;
    // 玩家名字
    [SerializeField]
    private UILabel _myNameLabel;
    // 经验进度条
    [SerializeField]
    private GameObject _experience;
    // VIP标志
    [SerializeField]
    private UISprite _vipSprite;
    // 本期间金币
    long _lastMyCash;
    // 新的等级经验
    int _newLevelExp;
    // 临时等级经验
    int tmpLevelExp;

    // 时间
    float _startTime;
    // jackpot值
    int jackpotValue;
    // jackpot动态数值
    int _lastJackpot;
    float JACKPOT_INTERVAL = 0.9f;
    
    [SerializeField]
    AudioSource _bgAaudioSource;

    /// <summary>
    /// Returns the most recently awakened instance; null until one has run Awake.
    /// </summary>
    static public LobbyManager Instance()
    {
        return ins_;
    }
    void Awake()
    {
        ins_ = this;
        Messenger.AddListener<string, bool>("GAME_MSG_PLAY_SOUND", PlayGameSound);
        // A missing stored value falls back to 0.
        jackpotValue = LocalStorageHelper.GetMiscIntConf("jackpot_value").GetValueOrDefault();
    }

    void Start()
    {
        DALROVAN.Data.GameManager manager = DALROVAN.Data.GameManager.Instance;

        // 金币
        _lastMyCash = DataStoreAgent.Instance().getUserChip();
        _myCashLabel.text = _lastMyCash.ToString("#,##0");
        UpdateMyName();

        // 经验
        long userCash = DataStoreAgent.Instance().getUserExp();
        System.Collections.Generic.List<long> level = DALROVAN.Data.DataManager.Instance.GetLevelData(userCash);

        // Without level data the experience bar and the server flush are skipped; level[0] holds
        // the level number.
        if (level == null) return;
        // 进度条更新
        if (_myExpLabel != null) _myExpLabel.text = level[0].ToString();

        UISprite exp = _experience.GetComponent<UISprite>();
        if (exp)
        {
            // Level 1 starts from zero experience, higher levels from the previous level's
            // threshold. Example: at level 3 with thresholds 1000 and 2500 and 1600 experience,
            // the bar fills to (1600 − 1000) / (2500 − 1000) = 0.4.
            if ((int)level[0] == 1)
                tmpLevelExp = 0;
            else
                tmpLevelExp = DALROVAN.Data.DataManager.Instance.GetLevelExp((int)level[0] - 1);
            _newLevelExp = DALROVAN.Data.DataManager.Instance.GetLevelExp((int)level[0]);
            float add = _newLevelExp - tmpLevelExp;
            float minu = userCash - tmpLevelExp;
            exp.fillAmount = (minu * 1.0f) / add;
        }

        DataStoreAgent.Instance().FlushLocalLogToServer(this._lastMyCash, userCash, delegate(bool succ, long? newChips, long? newExp) { });
    }

    /// <summary>
    /// 更新Player名字
    /// </summary>
    public void UpdateMyName()
    {
        if (_myNameLabel == null) return;
        _myNameLabel.text = DataStoreAgent.Instance().name;
    }

    /// <summary>
    /// 更新金币
    /// </summary>
    public void TweenMyChip()
    {
        // Sets the final text, then tweens from the previously shown amount over 0.2 s; storing
        // the new amount makes the next tween start from here.
        long cash = DataStoreAgent.Instance().getUserChip();
        _myCashLabel.text = cash.ToString("#,##0");
        HOTweenExt.TweenLabelLongNumber(_myCashLabel, _lastMyCash, cash, 0.2f, EaseType.EaseOutQuad, "#,##0");
        _lastMyCash = cash;

        long userCash = DALROVAN.Data.DataManager.Instance.GetUserExp();
        DataStoreAgent.Instance().FlushLocalLogToServer(cash, userCash, delegate(bool succ, long? newChips, long? newExp) { });
    }

    public UILabel GetMyCashLabel()
    {
        return _myCashLabel;
    }

    /// <summary>
    /// 发送购买Coins
    /// </summary>
    public void SendPurchasedCoins()
    {
        buyCoins.SendFreeChips();
        // Chips are re-read half a second after the free-chip send.
        StartCoroutine(Utilities.DelayAction(0.5f, delegate()
        {
            TweenMyChip();
        }));
    }

    /// <summary>
    /// chips从某点飞到某点
    /// </summary>
    /// <param name="lastCoin"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="label"></param>
    public void FlyChipsTo(int lastCoin, Transform from, Transform to, UILabel label)
    {
        buyCoins.FlyChipsTo(lastCoin, from, to, label);
    }

    void Update()
    {
        // The VIP sprite is set only when the level changes to a positive value.
        if (_vipLevel != VipLogic.Instance.VipLevel)
        {
            _vipLevel = VipLogic.Instance.VipLevel;
            if (VipLogic.Instance.VipLevel > 0)
                _vipSprite.spriteName = "l_vip";
        }
        // _startTime starts at 0, so the first tick comes 0.9 s into the game; each tick adds 100
        // to 199, since the int Random.Range excludes its upper bound.
        if (Time.time > _startTime + JACKPOT_INTERVAL)
        {
            _startTime = Time.time;
            jackpotValue += UnityEngine.Random.Range(100, 200);
            _lastJackpot = jackpotValue;
            _jackpotLabel.text = jackpotValue.ToString("#,##0");
        }
    }
    void OnDestroy()
    {
        LocalStorageHelper.UpdateMiscIntConf("jackpot_value", jackpotValue);
        // Removes the listener only when the message table still has the key.
        if (Messenger.eventTable.ContainsKey("GAME_MSG_PLAY_SOUND"))
            Messenger.RemoveListener<string, bool>("GAME_MSG_PLAY_SOUND", PlayGameSound);
    }

    void PlayGameSound(string soundName, bool rand)
    {
        // rand picks the random-sound call instead of the plain one.
        if (!rand)
            SoundManager.Inst.playSound(soundName);
        else SoundManager.Inst.playRamdomSound(soundName);
    }

    public void SetAudio(bool  flag)
    {
        // Turns the lobby background audio on or off.
        _bgAaudioSource.enabled = flag;
    }
}
