/*
 * Base slot machine engine that turns a spin request into a filled ISpinResult. Initialize loads
 * the machine's config by _id and builds PandoraSlotLinePlay objects for normal and free reels, or
 * shares the normal one. It also takes the jackpot as the largest payout-table entry, and it must
 * run before Spin. Spin resets the shared matrix and line-win buffers, runs the activity engine,
 * fills the reels, lets subclasses add mini games and prize pots, totals the payout and credits
 * chips. Free spins that are won are banked in _freeSpinsRemaining and used up by later Spin calls
 * with freeSpin set.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DALROVAN.Data;
using DALROVAN.MiniGame;

namespace DALROVAN.Data
{
public abstract class SlotEngine : ISlotEngine
{
    private int _betPaylines;
    private int _betUnit;
    private List<List<int>> _payLines;
    private List<List<int>> _payoutTable;
    protected ConfigData _configData;
    protected string _id;
    private long[] _lineWins;
    private short[,] _matrix;
    private int[] _betUnitsAllowed;
    private int[] _autoTimesAllowed;
    private int _betLimitMaxPaylines;
    private int _spinNumber;
    private bool _hasDelayTokenTrustC;
    private bool _isFreeSpin;  //current spin is free spin?
    private int _freeSpinsRemaining;
    private PandoraSlotLinePlay pslpGame;
    private PandoraSlotLinePlay pslpFreePlay;
    private bool _cw;

    private List<long> _levelData;
    private ActivityEngine _activityEngine;
    private bool _checkDataLogic;
    protected int _matrixRow;
    protected int _matrixCol;
    protected bool _calcPayoutLine;
    protected bool _debugMode;
    //玩家当前激活参与游戏的奖励倍数
    private int _maxMul = 100;

    public SlotEngine()
    {
        _spinNumber = 0;
        _hasDelayTokenTrustC = false;
        _freeSpinsRemaining = 0;
        _isFreeSpin = false;
        // Defaults to 3 rows by 5 columns. Subclass constructors may change these values because
        // Initialize sizes the matrix from them afterwards.
        _matrixRow = 3;
        _matrixCol = 5;
    }

    public virtual string MachineName
    {
        get { return "base engine"; }
    }

    public virtual string Version
    {
        get { return "0"; }
    }

    public List<List<int>> Paylines
    {
        get { return _payLines; }
    }

    public List<List<int>> PayoutTable
    {
        get { return _payoutTable; }
    }

    protected virtual bool BonusOnActivePayLine()
    {
        return false;
    }
    protected virtual bool HasFreeReel()
    {
        return true;
    }

    public virtual bool Initialize()
    {
        _configData = DataManager.Instance.getSlotData(_id);
        if (_configData == null) return false;

        _debugMode = DataManager.Instance.DebugMode;
        // Normal and free play share pay tables and pay lines and differ only in reel strips, so a
        // machine without free reels simply reuses pslpGame.
        pslpGame = new PandoraSlotLinePlay(_configData.getReels(), _configData.getPayTables(), _configData.getPayLines(), _configData._dontShuffle, BonusOnActivePayLine(), 3);
        if (HasFreeReel()) pslpFreePlay = new PandoraSlotLinePlay(_configData.getFreeReels(), _configData.getPayTables(), _configData.getPayLines(), _configData._dontShuffle, BonusOnActivePayLine(), 3);
        else pslpFreePlay = pslpGame;

        _payLines = _configData._payLines;
        _payoutTable = _configData._payTables;

        // Every configured pay line can be bet, so this count caps betLines in Spin and sets the
        // size of _lineWins.
        _betLimitMaxPaylines = _configData._payLines.Count;

        // The jackpot is reset and recomputed as the single largest payout-table entry. For
        // example, tables {{5,20},{50,10}} give 50, and PlusMyTokens uses this value times the bet
        // unit as its cap.
        _configData._wins._jackpot = 0;
        int i, j;

        //Calculate JACKPOT
        for (i = 0; i < _payoutTable.Count; i++)
        {
            for (j = 0; j < _payoutTable[i].Count; j++)
                if (_payoutTable[i][j] > _configData._wins._jackpot)
                    _configData._wins._jackpot = _payoutTable[i][j];
        }

        _matrix = new short[_matrixRow, _matrixCol];
        _lineWins = new long[_betLimitMaxPaylines];

        _checkDataLogic = DataManager.Instance.GetCheckDataLogic();

        _activityEngine = new ActivityEngine();
        if (_activityEngine != null)
        {
            // When data-logic checking is on, the activity engine is initialized without debug
            // mode whatever _debugMode holds.
            if (_checkDataLogic)
                _activityEngine.Initialize(false);
            else
                _activityEngine.Initialize(_debugMode);
        }

        int? refund = DataManager.Instance.getInterSceneParamInt("L_max_Multiple");
        if (refund.HasValue)
        {
            _maxMul = refund.Value;
        }


        return true;
    }
    /// <summary>
    /// _testMode=true并且DataManager.Instance.DebugMode=true时就会返回免费次数
    /// </summary>
    public virtual int BonusActivity(bool _testMode = false)
    {
        // Returns the number of free reels to grant. This is 5 in test plus debug mode, otherwise
        // the new_user_free_cnt parameter, and 0 when data-logic checking is on or neither case
        // applies.
        int giveFreeReelCount = 0;
        if (!_checkDataLogic)
        {
            //赠送免费机会
            int? refund = DataManager.Instance.getInterSceneParamInt("new_user_free_cnt");
            
            if ((_testMode && _debugMode )||refund.HasValue)
            {
                if (_testMode && _debugMode)
                    giveFreeReelCount = 5;
                else
                    giveFreeReelCount = refund.Value;
                if (giveFreeReelCount > 0)
                {
                    // The parameter is cleared so that it is granted once, and the amount is added
                    // to any stored present_user_free_cnt before saving. For example, 3 new plus 2
                    // stored saves and returns 5.
                    DataManager.Instance.ClearInterSceneParamInt("new_user_free_cnt");

                    int pCount = (int)DataManager.Instance.GetGameDataLong("present_user_free_cnt");

                    if (pCount > 0)
                    {
                        giveFreeReelCount += pCount;
                    }
                    DataManager.Instance.SetGameDataLong("present_user_free_cnt", giveFreeReelCount);
                }
            }
        }
        return giveFreeReelCount;
    }
    /// <summary>
    /// Spin命令在这里接收，计算，传回至SpinManager
    /// </summary>
    public ISpinResult Spin(int betUnit, int betLines, bool freeSpin)
    {
        // A free spin is honored only while banked spins remain, and it reuses the bet unit and
        // lines of the last paid spin, ignoring the passed values. Otherwise this is a paid spin:
        // its lines are capped at the pay-line count and stored for later free spins.
        if (freeSpin && _freeSpinsRemaining > 0)
        {
            _isFreeSpin = true;
            betUnit = _betUnit;
            betLines = _betPaylines;
            _freeSpinsRemaining--;
        }
        else
        {
            _isFreeSpin = false;
            if (betLines > _betLimitMaxPaylines) betLines = _betLimitMaxPaylines;
            _betUnit = betUnit;
            _betPaylines = betLines;
        }

        // New arrays are created for each spin because the result keeps references to them;
        // reusing the old arrays would overwrite the data held by earlier results.
        _matrix = new short[_matrixRow, _matrixCol];
        _lineWins = new long[_lineWins.Length];
        ResetSlotLineData();
        // The counter is pre-incremented, so the first spin is number 1, and PlusMyTokens accepts
        // only the latest number.
        SpinResult result = new SpinResult(++_spinNumber, _betUnit, _betPaylines);
        result.Matrix = _matrix;
        result.LineWins = _lineWins;
        result.TotalPayout = 0;
        result.TotalLinePayout = 0;
        // Free spins cost nothing, so PayToken is zeroed for them; paid spins are passed to the
        // activity engine instead.
        result.FreeSpin = _isFreeSpin;
        result.FreeSpinRemaining = _freeSpinsRemaining;
        //Activity calculate
        if (result.FreeSpin)
            result.PayToken = 0;
        else
            _activityEngine.ProcessActivity(result);

        if (!_isFreeSpin && !_checkDataLogic && result.PayToken > 0)
        {
        }

        //@总的Pay token:result.PayToken
        PandoraSpin(result);


        // Mini games are resolved before the payout is totaled, so CalculatePayout counts their
        // results. Debug mode takes a separate subclass path.
        if (!_debugMode)
            ProcessMiniGame(result);
        else
            DebugMiniGame(result);

        // ResetSlotLineData clears _calcPayoutLine on every spin, so line payouts are recalculated
        // only when a subclass sets the flag during this spin.
        if (_calcPayoutLine)
        {
            if (result.FreeSpin)
                pslpFreePlay.CalcLinePayout(result.BetLines, _matrix, _lineWins);
            else
                pslpGame.CalcLinePayout(result.BetLines, _matrix, _lineWins);
        }

        CalculatePayout(result);

        ProcessPrizePot(result);

        // Chips are credited only when neither data-logic checking nor debug mode is on.
        if (!_checkDataLogic && !_debugMode)
            DataManager.Instance.ModifyUserChip(result.TotalPayout, null);

        return result;
    }

    /// <summary>
    /// Fills _matrix and _lineWins from the free or normal reel set and copies the scatter, bonus
    /// and bonus-payout counts into the result. A normal spin with PayToken above zero keeps its
    /// first draw. With PayToken at zero, the reels are redrawn until TryGetTotalLines is below
    /// _maxMul and TryMiniGame returns true.
    /// </summary>
    protected virtual void PandoraSpin(ISpinResult result)
    {
        int _scatters = 0;
        int _bonus = 0;
        int _bonusPayout = 0;

        if (result.FreeSpin)
        {
            pslpFreePlay.spin(result.BetLines, _matrix, _lineWins, ref _scatters, ref _bonus, ref _bonusPayout, false);
        }
        else
        {
            while (true)
            {
                pslpGame.spin(result.BetLines, _matrix, _lineWins, ref _scatters, ref _bonus, ref _bonusPayout, false);

                if (result.PayToken > 0)
                    break;
                int payLine = result.TryGetTotalLines();
                if (payLine < _maxMul)
                {
                    // The counts are set before TryMiniGame so that an override can read this
                    // draw's scatter and bonus values.
                    result.Scatter = _scatters;
                    result.Bonus = _bonus;
                    result.BonusPayout = _bonusPayout;

                    if (TryMiniGame(result))
                        break;
                }
                
            }
        }

        result.Scatter = _scatters;
        result.Bonus = _bonus;
        result.BonusPayout = _bonusPayout;

    }

    protected virtual bool TryMiniGame(ISpinResult result)
    {
        return true;
    }

    protected virtual void ProcessMiniGame(ISpinResult result)
    {
    }

    protected virtual void DebugMiniGame(ISpinResult result)
    {
    }

    protected virtual bool ProcessPrizePot(ISpinResult result)
    {
        return false;
    }

    /// <summary>
    /// Looks up level data from the user's experience and uses entries 6 and 7 as keys for the
    /// allowed bet units and auto-spin counts. AllowedBets and AllowedAutoTimes call this on every
    /// read, so they follow level changes.
    /// </summary>
    void ResetLevelData()
    {
        _levelData = DataManager.Instance.GetLevelData(DataManager.Instance.GetUserExp());
        _betUnitsAllowed = _configData.getBetUnits((int)_levelData[6]);
        _autoTimesAllowed = _configData.getAutos((int)_levelData[7]);
    }
    /// <summary>
    /// Totals the result and records whether it holds a trust-client mini game, for PlusMyTokens to
    /// check. It also banks any free spins won and updates the result's remaining count; for
    /// example, 2 left plus 10 won shows 12.
    /// </summary>
    protected virtual void CalculatePayout(ISpinResult result)
    {
        int freeCount = 0;
        result.CalculatePayout();

        _hasDelayTokenTrustC = result.TrustC;
        freeCount = result.FreeCount;
        if (freeCount > 0)
        {
            _freeSpinsRemaining += freeCount;
            result.FreeSpinRemaining = _freeSpinsRemaining;
        }
    }

    public int MaxPayLines
    {
        get { return _betLimitMaxPaylines; }
    }

    public virtual void Destroy()
    {
        _payLines = null;
        _payoutTable = null;
        _matrix = null;
        _lineWins = null;
    }
    public virtual int[] AllowedBets
    {
        get
        {
            ResetLevelData();
            return _betUnitsAllowed;
        }
    }

    /// <summary>
    /// Returns zero until Initialize has created the activity engine.
    /// </summary>
    public int PresentSpin
    {
        get
        {
            if (_activityEngine != null)
                return _activityEngine.PresentSpin;
            return 0;
        }
    }

    public virtual int[] AllowedAutoTimes
    {
        get
        {
            ResetLevelData();
            return _autoTimesAllowed;
        }
    }

    public virtual string Id
    {
        get { return _id; }
    }

    public virtual ConfigDataWins Wins
    {
        get { return _configData._wins; }
    }

    public virtual int ShareBigWin
    {
        get { return ConfigDataWinsExt.Instance.ShareBigWin; }
    }

    public long MyTokens
    {
        get { return DataManager.Instance.GetUserChip(); }
    }

    // A spin the game server made: PlusMyTokens checks the client's count of its trust-client mini-game by its bet and results.
    public void OnServerSpin(ISpinResult result)
    {
        _betUnit = result.BetUnit;
        _hasDelayTokenTrustC = result.MiniGameResults != null && Array.Exists(result.MiniGameResults, r => r.ResultType == MiniGameResultType.DELAYTOKENTRUSTC);
    }

    /// <summary>
    /// Accepts a client-reported amount only for the latest spin number, only up to the jackpot
    /// times the bet unit, and only when that spin carried a DELAYTOKENTRUSTC result. For example,
    /// jackpot 500 at unit 10 allows up to 5000. It returns true when accepted, even when crediting
    /// is skipped in checking or debug mode.
    /// </summary>
    public virtual bool PlusMyTokens(int spinNumber, int detaTokens)
    {
        if (spinNumber != _spinNumber) return false;

        if (detaTokens > Wins._jackpot * _betUnit) return false;
        if (_hasDelayTokenTrustC)
        {
            if (!_checkDataLogic && !_debugMode)
                DataManager.Instance.ModifyUserChip(detaTokens, null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the per-spin flags and zeroes both buffers, so a subclass must set _calcPayoutLine
    /// again on each spin for it to take effect.
    /// </summary>
    private void ResetSlotLineData()
    {
        _hasDelayTokenTrustC = false;
        _cw = false;
        _calcPayoutLine = false;
        for (int i = 0; i < _betLimitMaxPaylines; i++)
            _lineWins[i] = 0;
        for (int j = 0; j <= _matrix.GetUpperBound(0); j++)
        {
            for (int k = 0; k <= _matrix.GetUpperBound(1); k++)
                _matrix[j, k] = 0;
        }
    }
}

}
