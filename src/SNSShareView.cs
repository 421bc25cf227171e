/*
 * Sets up the share panel whenever GAME_MSG_ON_WINS is broadcast: it shows the mini-game
 * background and then exactly one of three sections, timeline post, friend invite or gift sending.
 * Each button reports a tagged analytics string with the player's current chips to the server,
 * the timeline button also posts the win to the player's Facebook feed, and the close button
 * hides the panel and the background.
 */
using UnityEngine;
using DALROVAN.Data;
using System.Collections.Generic;


public class SNSShareView : MonoBehaviour
{
    private const string CLASS_NAME = "SNSShareView";
    public GameObject sendGiftBtn;
    public GameObject inviteFriendsBtn;
    public GameObject sendGiftRoot;
    public GameObject inviteFriendsRoot;
    public GameObject closeBtn;
    public GameObject timelineShare;
    public GameObject postTimelineBtn;
    static GameObject userPrefeb = null;

    public UILabel winLabel;
    private List<DALROVANSocialKitPlayerProfile> invitableUsers = null;
    private List<string> gameFriends = null;
    private List<string> excludeIDs = new List<string>();

    long winBonus;
    private GameObject _shareBGObj = null;

    int pos = 0;

    /// <summary>
    /// Finds the MiniGameBGRoot background once and caches it, then activates it and this panel on
    /// every call.
    /// </summary>
    void InitShareBG()
    {
        if (_shareBGObj == null)
        {
            GameObject miniGame = GameObject.Find("MiniGame");
            GameObject bg = GameObject.Find("MiniGameBG");
            Transform rootTrans = bg.transform.FindChild("MiniGameBGRoot");

            _shareBGObj = rootTrans.gameObject;

        }
        _shareBGObj.SetActive(true);
        this.gameObject.SetActive(true);

    }
    /// <summary>
    /// The listener is registered in Awake, so the panel must have been active once before a
    /// broadcast can reach it.
    /// </summary>
    void Awake()
    {
        Messenger.AddListener<long, bool>("GAME_MSG_ON_WINS", InviteFriensToGetExtraBonus);
    }

    /// <summary>
    /// The first entry of the level data is compared with 25, and it defaults to 1 when no data
    /// comes back. A timeline request shows only the timeline section. Otherwise a value up to 25
    /// shows the invite section with the win shown with thousands separators (1234567 as
    /// "1,234,567"), and a value above 25 shows the gift section. Handlers are assigned with =, so
    /// repeated wins replace them rather than stacking.
    /// </summary>
    private void InviteFriensToGetExtraBonus(long win,bool isPostToTimeline)
    {
       
        InitShareBG();
        GameManager gm = GameManager.Instance;
        long level = DataManager.Instance.GetUserExp();
        List<long> levelData = DataManager.Instance.GetLevelData(level);
        long maxLevelId = 1L;
        if (levelData != null && levelData.Count > 0)
            maxLevelId = levelData[0];
        
        if (isPostToTimeline)
        {
            inviteFriendsRoot.SetActive(false);
            sendGiftRoot.SetActive(false);
            UIEventListener.Get(postTimelineBtn).onClick = PostTimelineOnClick;
            timelineShare.SetActive(true);    
        }
        else
        {
            if (maxLevelId <= 25)
            {
                sendGiftRoot.SetActive(false);
                timelineShare.SetActive(false);
                winLabel.text = win.ToString("#,##0");
                inviteFriendsRoot.SetActive(true);
                UIEventListener.Get(inviteFriendsBtn).onClick = InviteFriendsOnClick;
            }
            else
            {
                inviteFriendsRoot.SetActive(false);
                timelineShare.SetActive(false);
                UIEventListener.Get(sendGiftBtn).onClick = SendGiftBtnOnClick;
                sendGiftRoot.SetActive(true);  
            }
        }
        UIEventListener.Get(closeBtn).onClick = OnCloseClick;
    }

    private void PostTimelineOnClick(GameObject go)
    {
        // Sends the tag followed by the chip count, for example "postTimeline coin 5000".
        string analData = "postTimeline coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(analData);
        DALROVANSocialKitFacebook.Inst().Feed(title: StoreKeys.linkName, desc: StoreKeys.linkDescription, caption: StoreKeys.linkCaption, cb: (bool posted) =>
        {
            if (posted && SlotBase.Inst != null)
                SlotBase.Inst._shareTimes++;
        });
    }

    /// <summary>
    /// Also hides the background, which relies on InitShareBG having already run and cached it.
    /// </summary>
    void OnCloseClick(GameObject go)
    {
        this.gameObject.SetActive(false);
        _shareBGObj.SetActive(false);
    }
    private void InviteFriendsOnClick(GameObject go)
    {
        string analData = "snsInviteFrind coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(analData);
    }
    private void SendGiftBtnOnClick(GameObject go)
    {
        string analData = "snsSendGift coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(analData);
    }
}
