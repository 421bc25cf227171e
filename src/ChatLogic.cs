/*
 * Lazily created singleton that builds the chat window from a Resources prefab, wires up its
 * emoticon and short-phrase buttons, and relays room chat in both directions. Text typed in
 * ChatWindowUI goes to ChatProtoHandler as a public chat request. Incoming room notifications are
 * matched to a seated player and queued on the dispatcher, which then shows them on that player's
 * seat. Clicking an emoticon or a phrase spawns a copy under the icon parent that is destroyed
 * after 3 seconds, then slides the window away. CreateChatWindow must run first, because the other
 * members rely on the window, icon parent and ChatWindowUI it stores.
 */
using UnityEngine;

using DALROVAN.Protocol;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.slot;

public class ChatLogic : MonoBehaviour
{
    public static string LobbyChatText{ get; private set; }
    public static string RoomChatText{ get; private set; }

    GameObject _emoticonGO;
    GameObject _chatWinPrefeb;
    GameObject _chatWindowGO;
    static ChatLogic _inst;
    Transform _iconParentTran;
    bool _isShowChatWindow;
    ChatWindowUI _chatWindowInst;

    TweenPosition _tweenPos;
    string _chatBoxPrefebPath = "Chat/ChatBox";
    //聊天窗口位置
    Vector3 _chatWindowPos = new Vector3(-333, 13, 0);
    /// <summary>
    /// Builds a new GameObject hosting this component on first access. Unity's overloaded null
    /// check also makes it rebuild one after the old object has been destroyed.
    /// </summary>
    public static ChatLogic Instance
    {
        get
        {
            if(_inst==null)
            {
                GameObject go = new GameObject();
                go.name="ChatLogic";
                _inst = go.AddComponent<ChatLogic>();
            }
            return _inst;
        }
    }   
    /// <summary>
    /// Subscribes to room chat notifications, and OnDestroy removes the handler so that a destroyed
    /// instance is no longer called.
    /// </summary>
    void Start()
    {
        OtherPlayersInRoom tiger = OtherPlayersInRoom.Instance;
        ChatProtoHandler._chatRoomNotify += OnRoomMessageNotify;
    }
    void OnDestroy()
    {
        ChatProtoHandler._chatRoomNotify -= OnRoomMessageNotify;
    }
    /// <summary>
    /// Caches the window's TweenPosition and plays it in reverse. OnClose plays the same tween
    /// forward, so OnClose does nothing until this method has run once.
    /// </summary>
    public void ShowChatWindow()
    {
        if(_chatWindowGO!=null)
        {
            _tweenPos = _chatWindowGO.GetComponent<TweenPosition>();
            _tweenPos.PlayReverse();
        }
    }

    public void CreateChatWindow(GameObject parent,Transform iconParent)
    {
        _iconParentTran = iconParent;
        // Only the first call builds the window. Later calls just replace the icon parent used by
        // the click handlers.
        if(null == _chatWindowGO)
        {
            // The prefab is loaded once and kept, so a rebuilt window reuses it.
            if(_chatWinPrefeb==null) _chatWinPrefeb = Resources.Load(_chatBoxPrefebPath) as GameObject;
            _chatWindowGO = NGUITools.AddChild(parent, _chatWinPrefeb);
            _chatWindowGO.transform.localPosition = _chatWindowPos;
            // Every direct child of "emoticonsPrefeb" and of "shortWords" becomes a clickable
            // button. If either container is missing, that group is skipped.
            Transform iconsTran = _chatWindowGO.transform.FindChild("emoticonsPrefeb");
            if(iconsTran!=null)
            {
                _emoticonGO = iconsTran.gameObject;
                foreach(Transform tran in _emoticonGO.transform)
                     UIEventListener.Get(tran.gameObject).onClick = EmoticonIconOnClick;
            }
            Transform words = _chatWindowGO.transform.FindChild("shortWords");
            if(words!=null)
            {
                foreach(Transform tran in words.transform)
                    UIEventListener.Get(tran.gameObject).onClick = ShortWordsOnClick;
            }
            //聊天窗口实例
            _chatWindowInst = _chatWindowGO.GetComponent<ChatWindowUI>();
            // Attached only inside the creation branch, so repeated calls do not subscribe the
            // handler twice.
            if(_chatWindowInst!=null) _chatWindowInst.onSendRoomMessage += this.OnSendRoomMessage;
        }
    }

    private void OnSendRoomMessage(string msg)
    {
        string uid = HitMillionsCasinoSDK._uid;
        // Sends the typed text under the SDK's uid, with the fixed second argument 2.
        ChatProtoHandler.ChatPublicReq(uid,2,msg);

    }

    /// <summary>
    /// Notifications whose sender GetPlayerInfoByUID cannot find are dropped. For a found sender,
    /// the seat update is queued through Dispatcher.main instead of running inline.
    /// </summary>
    private void OnRoomMessageNotify(ChatPublicNtf ntf)
    {
        PlayerInfo player = SlotProtoHandler.GetPlayerInfoByUID(ntf.fromUserId);
        if(player!=null)
        {
            Debug.Log("OnRoomMessageNotify fromId: " + ntf.fromUserId + " : seatno " + player.seatno + " msg: " + ntf.chatInfo.content);
            Dispatcher.main.dispatchAsync(()=>
            {
                OtherPlayersInRoom.Instance.ShowRoomMessage(player.seatno,ntf.chatInfo.content);
            });
        }
        
    }
    public void OnClose()
    {
        if(_tweenPos!=null) _tweenPos.PlayForward();
    }
    public void EmoticonIconOnClick(GameObject go)
    {
        Debug.Log("name: "+ go.name);
        // Clones the clicked icon at the icon parent's origin at double scale, and removes the
        // clone after 3 seconds.
        GameObject chatGO = GameObject.Instantiate(go) as GameObject;
        chatGO.transform.parent = _iconParentTran;
        chatGO.transform.localPosition = new Vector3(0, 0, 0);
        chatGO.transform.localScale = Vector3.one*2;
        GameObject.Destroy(chatGO,3);
        OnClose();
    }
    //快捷语句
    public void ShortWordsOnClick(GameObject go)
    {
        Debug.Log("name: "+ go.name);
        GameObject chatGO = GameObject.Instantiate(go) as GameObject;
        chatGO.transform.parent = _iconParentTran;
        chatGO.transform.localPosition = new Vector3(206, 56, 0);
        chatGO.transform.localScale = Vector3.one;
        GameObject.Destroy(chatGO,3);

        // Besides the floating copy, the phrase label's text is added to the chat list, and the
        // window closes after a 0.5 second delay.
        UILabel shortWordsLab = go.GetComponentInChildren<UILabel>();
        _chatWindowInst.AddTextToChatList(shortWordsLab.text);
        StartCoroutine(Utilities.DelayAction(0.5f,()=>OnClose()));
    }
    /// <summary>
    /// Wraps the name in square brackets, so "smile" becomes "[smile]".
    /// </summary>
    static public string FormatEmoticon(string emoticon)
    {
        return "[" + emoticon + "]";
    }
}
