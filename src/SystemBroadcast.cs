/*
 * Shows a broadcast banner fed by a priority queue of prompts. Every two seconds, Update moves at
 * most one big-win notice and one popup notice from GameNotificationMsgHandler's lists into the
 * queue. When nothing is showing, it pops the head prompt and plays it through the horizontal
 * and/or vertical label coroutines, which clear _Showing when they end. System prompts are
 * inserted ahead of ordinary broadcasts. After five idle ticks the banner root fades out, and
 * queuing into an empty, idle banner fades it back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Protocol.sysmsg;
using System.Text;

/// <summary>
/// NGUI color tags wrapped around parts of a message; each colored run is closed with "[-]".
/// </summary>
public static class MessageColor
{
    public static string NormalTextColor = "[fff337]";
    public static string NameColor = "[11abf2]";
    public static string GameColor = "[febf02]";
    public static string ChipColor = "[febf02]";
}

public class PromptMessage
{
    public int type;
    public string message;
    /// <summary>
    /// Seconds assigned to a prompt; OnShowPrompt overwrites it with a per-type value or with the
    /// caller's delay.
    /// </summary>
    public float delay = 5f;
}

public class SystemBroadcast : MonoBehaviour
{
    [SerializeField]
    bool playV = false;
    [SerializeField]
    float speedV = 0f;
    [SerializeField]
    GameObject broadcastGOV = null;
    [SerializeField]
    bool playH = false;
    [SerializeField]
    float speedH = 0f;
    [SerializeField]
    GameObject broadcastGOH = null;

    [SerializeField]
    GameObject moveStart = null;
    [SerializeField]
    GameObject moveEnd = null;
    [SerializeField]
    GameObject bgH;
    [SerializeField]
    GameObject bgV;

    [SerializeField]
    private bool broadcastEnable = false;
    [SerializeField]
    private bool broadcastDisable = false;
    [SerializeField]
    private float waitTime = 2f;
    /// <summary>
    /// Time of the last two-second tick in Update.
    /// </summary>
    float lastSwitchTime = 0f;
    private Vector3 _originPos = new Vector3();
    private int _lastType = -1;
    /// <summary>
    /// True from when a prompt starts until a move coroutine ends; it keeps a second prompt from
    /// starting.
    /// </summary>
    private bool _Showing;
    private float moveTime;
    /// <summary>
    /// Number of idle ticks; reaching 5 fades the banner out.
    /// </summary>
    private int waitCount;
    /// <summary>
    /// Pending prompts, with the head shown next; static, so every SystemBroadcast instance shares
    /// it.
    /// </summary>
    static List<PromptMessage> _listMessage = new List<PromptMessage>();
    private string labelText;
    private Color labelColor;

    /// <summary>
    /// Lists taken from GameNotificationMsgHandler; each is locked while an entry is removed.
    /// </summary>
    private List<SysUserWinLargeChipsNtf> _sysBigWinNtf;
    private List<SysPopupMessageNtf> _popupNtf;

    private GameObject _caseRootGO;

    void Awake()
    {
        _originPos = broadcastGOV.transform.localPosition;
        // Root whose TweenAlpha the fade methods drive and which is activated for each prompt.
        _caseRootGO = transform.FindChild("Broadcast").gameObject;
    }

    // Use this for initialization
    void Start()
    {
        broadcastGOV.SetActive(false);
        broadcastGOH.SetActive(false);
        bgH.SetActive(false);
        bgV.SetActive(false);
        lastSwitchTime = 0f;
        waitCount = 0;
        MultiLanguage.InitLang(LangType.EN);
        _sysBigWinNtf = GameNotificationMsgHandler.GetWinLargeChipsNtf();
        _popupNtf = GameNotificationMsgHandler.GetPopupMessageNtf();
    }
    /// <summary>
    /// Reads the Data/welcome text asset as a JSON array and queues each element's text with type
    /// 1.
    /// </summary>
    void InitClientWelcome()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Data/welcome");
        List<object> outArray = MiniJSON.Json.Deserialize(textAsset.text) as List<object>;

        for (int i = 0; i < outArray.Count; i++)
        {
            OnShowPrompt(outArray[i].ToString(), 1);
        }
    }

    /// <summary>
    /// Takes the oldest big-win notice and queues it as a system broadcast shown for 10 seconds.
    /// </summary>
    private void ShowWinLargeChipsNtf()
    {
        lock (_sysBigWinNtf)
        {
            var item = _sysBigWinNtf[0];
            _sysBigWinNtf.RemoveAt(0);
            OnShowPrompt(FormatWinNtf(item), (int)PromptType.SystemBroadCast, 10);
        }
    }

    private void ShowPopupNtf()
    {
        lock (_popupNtf)
        {
            var item = _popupNtf[0];
            _popupNtf.RemoveAt(0);
            OnShowPrompt(item.msg, (int)PromptType.SystemMessage);
        }
    }

    /// <summary>
    /// Builds one colored line: the nickname, the localized "win" word, a space, and the chip
    /// amount. Then come the localized "coin" and "in" words, a space, and the game name, with each
    /// colored run closed by "[-]".
    /// </summary>
    private string FormatWinNtf(SysUserWinLargeChipsNtf item)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0}{1}[-]{2} {3}{4}[-]{5}{6} {7}{8}[-]", MessageColor.NameColor, item.nickname, MultiLanguage._langDict["win"], MessageColor.GameColor,
            item.winchips, MultiLanguage._langDict["coin"], MultiLanguage._langDict["in"], MessageColor.ChipColor, item.gamename);
        return sb.ToString();
    }

    /// <summary>
    /// A negative delay selects the default: 5 s, 7 s for system messages and 15 s for system
    /// broadcasts. Ordinary broadcasts are appended. System types go before the first entry with a
    /// lower type value, so prompts of equal type keep arrival order. Any other type is not queued.
    /// </summary>
    private void OnShowPrompt(string message, int type, float delay = -1f)
    {
        PromptMessage prompt = new PromptMessage();
        if (null != prompt)
        {
            // When the queue is empty and nothing is showing, the banner fades in before the type
            // is checked.
            if (_listMessage.Count == 0 && !_Showing)
                easeOut(0.5f);
            prompt.message = message;
            prompt.type = type;
            if (delay < 0)
            {
                prompt.delay = 5f;
                if (type == (int)PromptType.SystemMessage)
                    prompt.delay = 7f;
                else if (type == (int)PromptType.SystemBroadCast)
                    prompt.delay = 15f;
            }
            else
            {
                prompt.delay = delay;
            }
            switch (type)
            {
                case (int)PromptType.BroadCast:
                    lock (this)
                    {
                        _listMessage.Add(prompt);
                    }
                    break;
                case (int)PromptType.SystemMessage:
                case (int)PromptType.SystemBroadCast:
                    lock (this)
                    {
                        if (_listMessage.Count == 0)
                            _listMessage.Add(prompt);
                        else
                        {
                            bool inserted = false;
                            //检索出第一个不为系统消息的下标
                            for (int i = 0; i < _listMessage.Count; i++)
                            {
                                if (_listMessage[i].type < type)
                                {
                                    _listMessage.Insert(i, prompt);
                                    inserted = true;
                                    break;
                                }
                            }
                            if (!inserted)
                                _listMessage.Add(prompt);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Fades the banner root from opaque to transparent over t seconds.
    /// </summary>
    public void easeIn(float t)
    {
        TweenAlpha _alpha = _caseRootGO.GetComponent<TweenAlpha>();
        _alpha.from = 1f;
        _alpha.to = 0f;
        _alpha.duration = t;
        _alpha.ResetToBeginning();
        _alpha.PlayForward();
    }
    /// <summary>
    /// Fades the banner root from transparent to opaque over t seconds.
    /// </summary>
    public void easeOut(float t)
    {
        TweenAlpha _alpha = _caseRootGO.GetComponent<TweenAlpha>();
        _alpha.from = 0f;
        _alpha.to = 1f;
        _alpha.duration = t;
        _alpha.ResetToBeginning();
        _alpha.PlayForward();
    }
    /// <summary>
    /// Pops the head prompt and copies its text, delay and color into fields that the move
    /// coroutines read. The color is recomputed only when the type differs from the previous
    /// prompt's.
    /// </summary>
    private void ShowBroadcastMsg()
    {
        PromptMessage promt = null;
        lock (this)
        {
            if (_listMessage.Count > 0)
            {
                promt = _listMessage[0];
                _listMessage.RemoveAt(0);
            }
        }
        if (promt != null)
        {
            labelText = promt.message;
            moveTime = promt.delay;
            if (_lastType != promt.type)
            {
                _lastType = promt.type;
                if (promt.type == (int)PromptType.BroadCast)
                    labelColor = Color.white;
                else if (promt.type == (int)PromptType.SystemMessage)
                    labelColor = Color.yellow;
                else if (promt.type == (int)PromptType.SystemBroadCast)
                    labelColor = Color.white;
                else
                    labelColor = Color.green;
            }
        }

        // If both flags are set, both coroutines run, and whichever ends first clears _Showing.
        _caseRootGO.SetActive(true);
        if (playH)
            StartCoroutine(H_MoveTo());
        if (playV)
            StartCoroutine(V_MoveTo());
        
    }
    IEnumerator H_MoveTo()
    {
        var label = broadcastGOH.GetComponent<UILabel>();
        label.text = labelText;
        label.color = labelColor;
        var tweenPos = broadcastGOH.GetComponent<TweenPosition>();
        // The label's centre starts half a width past moveStart and ends half a width before
        // moveEnd. The duration grows with width: width 400 and speedH 10 give 400 / 10 / 20 = 2
        // s, and the coroutine then waits 2.2 s.
        tweenPos.from.x = (label.width / 2) + moveStart.transform.localPosition.x;
        tweenPos.to.x = moveEnd.transform.localPosition.x- (label.width / 2);
        tweenPos.duration = (label.width / speedH) / 20;
        bgH.SetActive(true);
        broadcastGOH.SetActive(true);
        tweenPos.ResetToBeginning();
        tweenPos.enabled = true;
        tweenPos.PlayForward();
        yield return new WaitForSeconds(tweenPos.duration + 0.2f);

        _Showing = false;
        _caseRootGO.SetActive(false);
        bgH.SetActive(false);
    }
    IEnumerator V_MoveTo()
    {
        var label = broadcastGOV.GetComponent<UILabel>();
        var tweenPos = broadcastGOV.GetComponent<TweenPosition>();
        label.text = labelText;
        label.color = labelColor;
        broadcastGOV.SetActive(true);
        bgV.SetActive(true);
        tweenPos.ResetToBeginning();
        tweenPos.enabled = true;
        tweenPos.PlayForward();
        // The vertical banner stays for a fixed 7 s, whatever delay the prompt carries.
        yield return new WaitForSeconds(7f);

        _Showing = false;
        _caseRootGO.SetActive(false);
        bgV.SetActive(false);
    }
    /// <summary>
    /// Stops vertical play and hides this whole object.
    /// </summary>
    public void MoveFinish()
    {
        playV = false;
        this.gameObject.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
        // The work runs at most once every two seconds, so queued notices drain at one of each
        // kind per tick.
        if (Time.time > (lastSwitchTime + 2f))
        {
            lastSwitchTime = Time.time;
            if (_sysBigWinNtf.Count > 0)
                ShowWinLargeChipsNtf();
            if (_popupNtf.Count > 0)
                ShowPopupNtf();

            if (_listMessage.Count > 0 && !_Showing)
            {
                _Showing = true;
                ShowBroadcastMsg();
            }
            else if (_listMessage.Count == 0 && !_Showing)
            {
                // waitCount is reset only when it reaches 5, so idle ticks counted before a prompt
                // still count after it.
                waitCount++;
                if (waitCount >= 5)
                {
                    easeIn(1f);
                    waitCount = 0;
                }
            }
        }
    }
    public void Play()
    {

    }
    public void Stop()
    {

    }
    public void Pause()
    {

    }
}
