/*
 * Runs a bonus wheel that is set up by one message and spun by another. On
 * "GAME_MSG_WHEEL_INITIALIZE" it stores the result, the payout multiple the wheel must land on,
 * and a target button multiplier derived from the result's Multiplier. On "GAME_MSG_DO_SPIN" it
 * picks a random stop angle inside a segment whose value equals the payout, then turns the wheel
 * along an animation curve. Once the wheel stops and a delay passes, an arrow animation raises one
 * event per button multiplier, and only the matching event freezes the arrow and starts the button
 * animations. After that it schedules the end-of-spin and result-display messages, and _exitGaming
 * then blocks further spins.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DALROVAN.Data;

public class Classic7DragWheel : MonoBehaviour
{
	[SerializeField]
    private GameObject _wheelGameObj;
    [SerializeField]
    private GameObject _blackBtnsRoot;
	[SerializeField]
    private GameObject _yellowBtnsRoot;
	[SerializeField]
    private GameObject _arrowSigle;
	[SerializeField]
    private float exitDuring = 0.5f;
	[SerializeField]
    private float exitDelay = 3f;
	[SerializeField]
    private float during = 5f;
    [SerializeField]
    private float betDelay = 3f;
    [SerializeField]
    private int rotationDegree = 1800;
    private Quaternion _origin = new Quaternion(0, 0, 0, 1);

    private int _bonusMultiple = 50;
    /// <summary>
    /// Margin in degrees kept from each segment edge when choosing where inside a segment the wheel
    /// stops.
    /// </summary>
    private int _degreePrecision = 3;


    private Vector3 tmpVec3 = new Vector3(0, 0, 0);
    private Vector3 _rotation = new Vector3(0, 0, 0);

    /// <summary>
    /// Values of the 25 equal wheel segments in index order; each spans 360/25 = 14.4 degrees, so
    /// segment i starts at 14.4 * i.
    /// </summary>
    private int[] _wheelBets = new int[25]
    { 30, 400, 75, 30, 120, 50, 20, 180, 50, 30,
        120, 50, 20, 100, 180, 75, 30, 120, 75, 20,
        50,  120, 30, 100, 20}; 

    
    private float _wheelDegree = 0;
    private float _lastDegree = 0;
    private float _bonusWheelDegree = 0;

    private int _baseBet;
    private int _betIndex = 0;

    /// <summary>
    /// Multipliers shown on the six black buttons; their order matches _blackBetBtnsGo,
    /// _yellowBetBtnsGo and the six arrow animation callbacks.
    /// </summary>
    private float[] _blackBtnBets = new float[]{1.0f,1.5f,2.0f,2.5f,3.0f,5f};

    private System.Action _callBackSpined;
    private IMiniGameResult _result;

    private bool _exitGaming = false;

    public AnimationCurve moveWheelAnimCurve;

    private Vector3 oldEulerAngles;
    private float _leftBet;

    [SerializeField]
    private GameObject[] _blackBetBtnsGo;

    [SerializeField]
    private GameObject[] _yellowBetBtnsGo;

    private string _arrowAnimName = "arrowSigle_run";

    void Awake()
    {
        _wheelGameObj.transform.localRotation = Quaternion.Euler(tmpVec3);
        Messenger.AddListener<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", OnWheelGameInit);
        Messenger.AddListener("GAME_MSG_DO_SPIN", OnSpin);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", OnWheelGameInit);
        Messenger.RemoveListener("GAME_MSG_DO_SPIN", OnSpin);
    }

    private void EndSpinWheel()
    {
        // Passes on the stored result and continuation so the listener of the end message can
        // resume the flow.
        StartCoroutine(DelayAction(exitDelay, () => Messenger.Broadcast<IMiniGameResult, System.Action>("GAME_MSG_END_SPIN_WHEEL", _result, _callBackSpined)));
    }

    public void OnWheelGameInit(IMiniGameResult result, Action action)
    {
        _exitGaming = false;
        _result = result;
        _bonusMultiple = _result.BonusPayout;
        // GetBetIndex and StopAnim compare this value for exact float equality with _blackBtnBets
        // entries; for example, Multiplier 30 gives 3.0 and selects index 4.
        _leftBet = _result.Multiplier*0.1f;
        _callBackSpined = action;
        // A zero Multiplier gives a base bet of 0 instead of dividing by zero; otherwise this is
        // integer division, e.g. 150 / 30 = 5.
        _baseBet = result.Multiplier != 0 ? result.BonusPayout / result.Multiplier : 0;
    } 

    public void OnExitWheelGame()
    {
        _exitGaming = true;
        _wheelGameObj.SetActive(false);
        Messenger.Broadcast("Exit_Bonus_Wheel");
    }

    private void OnSpin()
    {
        Messenger.Broadcast("GAME_MSG_BUTTON_STATE_SPIN", false);
        DoSpin();
    }

    private void DoSpin()
    {
        // Once the game has exited or shown its result, spin requests are ignored.
        if (_exitGaming) return;
        Messenger.Broadcast("GAME_MSG_PLAY_SOUND","RollWheel",false);
        ResetWheelData();

        // The total angle includes several full turns, so the curve sets the easing of the whole
        // spin.
        StartCoroutine(MoveWheel(_wheelGameObj,_bonusWheelDegree,during,moveWheelAnimCurve,()=>MoveWheelOnComplete()));
    }


    IEnumerator MoveWheel(GameObject go,float moveAmount,float duration, AnimationCurve animCarv, Action callback)
    {
        float startTime = Time.time;
        Vector3 startRotation = go.transform.localRotation.eulerAngles;
        Vector3 rotation = new Vector3(0, 0, 0);

        while (Time.time - startTime < duration)
        {
            float par = (Time.time - startTime) / duration;
            // The curve value scales the total angle, and % 360 keeps the Euler z in one turn; the
            // stop angle still depends only on moveAmount.
            rotation.z = moveAmount * animCarv.Evaluate(par) % 360;
            go.transform.localRotation = Quaternion.Euler(rotation);
            yield return null;
        }
        // The loop ends before the curve reaches 1, so the final angle is snapped exactly, e.g.
        // 1800 + 100 = 1900 gives 1900 % 360 = 100 degrees.
        rotation.z = moveAmount % 360;
        go.transform.localRotation = Quaternion.Euler(rotation);

        callback.Invoke();
    }

    private void MoveWheelOnComplete()
    {
        // The arrow and button sequence starts betDelay seconds after the wheel stops.
        StartCoroutine(Utilities.DelayAction(betDelay,()=>InitBetBtns()));
    }

    private void InitBetBtns()
    {
        // Worked out before the arrow plays, so PlayBetBtnAnim knows which button to light when
        // the arrow freezes.
        _betIndex = GetBetIndex();

        // Each animation event on the arrow calls one of these handlers, and each handler passes a
        // fixed multiplier to StopAnim.
        AnimEventListener.Get(_arrowSigle).onOneBetAnim = OnOneBetAnimCallback;
        AnimEventListener.Get(_arrowSigle).onOneDot5BetAnim = OnOneDot5BetAnimCallback;
        AnimEventListener.Get(_arrowSigle).onTwoBetAnim = OnTwoBetAnimCallback;
        AnimEventListener.Get(_arrowSigle).onTwoDot5BetAnim = OnTwoDot5BetAnimCallback;
        AnimEventListener.Get(_arrowSigle).onThreeBetAnim = OnThreeBetAnimCallback;
        AnimEventListener.Get(_arrowSigle).onFiveBetAnim = OnFiveBetAnimCallback;

        PlayAnimtorByName(_arrowSigle, _arrowAnimName);
    }

    //停止动画
    private void StopAnim(GameObject go, float bet)
    {
        // Only the event whose multiplier equals _leftBet stops the arrow and starts the button
        // animations; all other events let it keep running.
        if (bet == _leftBet)
        {
            Animator anim = go.GetComponent<Animator>();
            anim.speed = 0;
            PlayBetBtnAnim();
        }
    }

    //押注按钮动画
    private void PlayBetBtnAnim()
    {
        // Runs over the six multipliers, so both button arrays need at least six entries; buttons
        // below the selected index get "isBtnDown", the selected one is swapped for its yellow
        // version, and those above get "isBtnUp".
        for (int i = 0; i < _blackBtnBets.Length; i++)
        {
            // Declared inside the loop so each delayed closure captures its own button.
            var go = _blackBetBtnsGo[i];
            if (i < _betIndex)
            {
                StartCoroutine(Utilities.DelayAction(0.1f, () => PlayBetBtnAnim(go,"isBtnDown",true)));
            }
            else if (i == _betIndex)
            {
                go.SetActive(false);
                _yellowBetBtnsGo[i].SetActive(true);
                PlayAnimtorByName(_yellowBetBtnsGo[i], "yellow_on_scale");
            }
            else if (i > _betIndex)
            {
                StartCoroutine(Utilities.DelayAction(0.1f, () => PlayBetBtnAnim(go, "isBtnUp", true)));
            }
        }

        // The end-of-spin broadcast and the display broadcast both wait exitDelay and are started
        // in this order.
        EndSpinWheel();
        StartCoroutine(Utilities.DelayAction(exitDelay,()=>{
            _exitGaming = true;
            Messenger.Broadcast("GAME_MSG_DISPLAY_WHEEL_RESULT");
        }));

    }

    //1
    private void OnOneBetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[0]);

    }

    //1.5
    private void OnOneDot5BetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[1]);

    }

    //2
    private void OnTwoBetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[2]);

    }

    //2.5
    private void OnTwoDot5BetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[3]);

    }

    //3
    private void OnThreeBetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[4]);

    }

    //5
    private void OnFiveBetAnimCallback(GameObject go)
    {
        StopAnim(go, _blackBtnBets[5]);

    }

    private void ResetWheelData()
    {
        _wheelGameObj.transform.localRotation = Quaternion.Euler(tmpVec3);
        // Stop angle plus the extra rotation; with the default 1800 the wheel makes five full
        // turns before reaching the chosen segment.
        _bonusWheelDegree = GetDstRotationDegree(_bonusMultiple) + rotationDegree;
    }

    private int GetBetIndex()
    {
        for (int i = 0; i < _blackBtnBets.Length; i++)
        {
            if (_leftBet == _blackBtnBets[i])
                return i;
        }
        // With no exact match, the first button (multiplier 1.0) is used.
        return 0;
    }

    /// <summary>
    /// The bet must be one of the _wheelBets values, because the chosen index comes from the list
    /// of matching segments. Example: bet 400 matches only index 1, so betDegree = 14.4, and the
    /// offset falls between 3 and 11.4, giving an angle between 17.4 and 25.8.
    /// </summary>
    private float GetDstRotationDegree(int bet)
    {

        List<int> tempIndex = new List<int>();

        int i;

        for (i = 0; i < _wheelBets.Length; i++)
        {
            if (_wheelBets[i] == bet)
            {
                tempIndex.Add(i);
            }
        }

        int t = 0;

        // When several segments hold the value, one is chosen at random; for example, value 20 has
        // five segments.
        if (tempIndex.Count > 1)
            t = UnityEngine.Random.Range(0, tempIndex.Count);

        float unitDegree = 360f / _wheelBets.Length;
        float betDegree = unitDegree * tempIndex[t];
        // Keeps the stop point at least _degreePrecision degrees inside the segment so the pointer
        // never lands on a border.
        float precisionDegree = UnityEngine.Random.Range(_degreePrecision, unitDegree - _degreePrecision);
        return betDegree + precisionDegree;

    }

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback.Invoke();
    }

    //播放动画
    void PlayAnimtorByName(GameObject go, string animName)
    {
        Animator anim = go.GetComponent<Animator>();
        anim.Play(animName);
    }

    //播放押注按钮动画
    void PlayBetBtnAnim(GameObject go, string animParaName, bool paraValue)
    {
        Animator anim = go.GetComponent<Animator>();
        anim.SetBool(animParaName, paraValue);
    }

}
