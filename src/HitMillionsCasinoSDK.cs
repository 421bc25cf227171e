/*
 * Holds the client's session state in static fields and drives one socket link to the game server.
 * Init calls InitSocket, which creates the socket, routes its data and notify events to
 * ProtoHandler and registers the ack handlers; Update must then run every frame to pump the socket
 * and, every HEART_BEAT_SECOND seconds, either send a heartbeat or reconnect and resend
 * verification. A successful verify ack queues the chat app init, whose ack sets _isInitChat,
 * while InitGameAck sets _isInitGameOK. All outgoing requests pass through SendProtoReq, which
 * queues them on the socket.
 */
using UnityEngine;
using LitJson;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.slot;
using DALROVAN.HitMillions.Net;
using System;

public static class HitMillionsCasinoSDK
{
    public const string SEQ_PLACEHOLDER = "<SEQ>";
    public const int NOVICE_GIFT_ID = 10001;

    /// <summary>
    /// Seconds between connection checks in Update; each check either sends one heartbeat or
    /// reconnects.
    /// </summary>
    private const int HEART_BEAT_SECOND = 5;
    private const float VERIFY_INTERVAL = 0.8f;
    // Hit Millions SDK

    public static bool _isVerifyOK { get; private set; }
    /// <summary>
    /// Set only by the ack handlers below, and cleared by Reconnect and CloseSocket, so after any
    /// reconnect they stay false until fresh acks arrive.
    /// </summary>
    public static bool _isInitGameOK { get; private set; }
    public static bool _isInitSocket { get; private set; }
    public static bool _isInitChat { get; private set; }
    public static bool _isSocketConnect { get; private set; }
    public static bool IsCanSignIn { get; set; }

    public static string _serverIP;
    public static int _port;

    public static string _strVersion = "1.0.1";
    public static string _strMail = "aaa@bbb.example";
    public static string _strQQ = "123888";

    /// <summary>
    /// When true, Update's reconnect path skips resending verification; VerifyReqAck sets it back
    /// to false whatever the result.
    /// </summary>
    public static bool _isLogout = false;
    public static bool _isInTourmament = false;
    public static bool _isRatePopup = false;
    public static bool _isVipPrivPopup = false;

    static Texture2D _head;
    // User data
    public static string _myNickName { get { return DataStoreAgent.Instance().name; } }
    public static string _uid { get; private set; }
    public static string _skey { get; private set; }
    public static Texture2D GetUserHead() { return _head; }
    public static void SetUserHead(Texture2D tex) { _head = tex; }

    public static long _userCoins { get; private set; }

    public static long _userExp { get; private set; }

    public static long _userDiamond { get; set;  }

    public static long _userVipPoints { get; set; }

    public static long _charityLeftTimes { get; set; }

    public static int avatarType { get; private set; }
    public static string avatarId { get; private set; }
    public static int _userSex { get; private set; }
    public static string _inviteCode { get; private set; }
    public static string _inviteBy{ get; private set; }
    public static int _loginStreakDay { get; private set; }

    public static void Init()
    {
        _isInitSocket = InitSocket();
    }

    static void SocketStateInfo()
    {

    }

    /// <summary>
    /// Must be called every frame. A check runs once Time.time reaches _socketStartTime + 5, e.g.
    /// last check at 10.0 gives the next at 15.0, and the timer restarts from the check time.
    /// Before InitSocket, or after CloseSocket, _socketInst is null and nothing runs.
    /// </summary>
    public static void Update()
    {
        if (null == _socketInst) return;

        if (Time.time >= _socketStartTime + HEART_BEAT_SECOND)
        {
            _isSocketConnect = _socketInst.IsConnected();

            if (_isSocketConnect)
            {
                SendHeartBeatReq();
            }
            else
            {
                Debug.Log("HitMillionsCasinoSDK::Update, _isSocketConnect call Reconnect()");
                Reconnect();
                // Verification is queued right after reconnecting so the new link gets a session
                // again; its ack then requests chat init once more.
                if(!_isLogout)
                    SendVerifyReq();
            }
            _socketStartTime = Time.time;
        }

        // The socket's own Update runs only after InitSocket succeeded; CloseSocket clears this
        // flag.
        if (_isInitSocket)
            _socketInst.Update();
    }   

    public static void OnDestroy()
    {
        CloseSocket();
    }

    public static void GetConfig(string id, string ver, Action<string> callback)
    {
    }

    /// <summary>
    /// These values are only cached here; SendVerifyReq reads uid and session key from
    /// DataStoreAgent, not from _uid or _skey.
    /// </summary>
    public static void InitUserInfo(string uid, string key, string inviteCode, string inviteBy, int loginStreakDay)
    {
        _uid = uid;
        _skey = key;
        _inviteCode = inviteCode;
        _inviteBy = inviteBy;
        _loginStreakDay = loginStreakDay;
    }

    public static void InitUserUid(string uid)
    {
        _uid = uid;
    }

    public static void InitUserSkey(string key)
    {
        _skey = key;
    }

    public static void SetUserCoins(long coins)
    {
        _userCoins = coins;
    }

    public static void InitUserExp(long exp)
    {
        _userExp = exp;
    }

    public static void SetUserNickName(string nick)
    {
        DataStoreAgent.Instance().name = nick;
    }

    public static void ThirdPlatformUserLogin(string id, string ver, Action<bool> callback)
    {
    }

    public static string GetUserName()
    {
        return _myNickName;
    }

    public static string GetUserId(string deviceId, Action<string> callback)
    {
        return _uid;
    }

    public static void GetUserHeadPic(string id, Action<string> callback)
    {
    }

    public static void GetUserCoins(string id, Action<string> callback)
    {
    }

    public static void GetUserVipPoints(string id, Action<string> callback)
    {
    }

    public static void GetUserFriends(string id, Action<string> callback)
    {
    }

    public static void DelelteAssetsBundle(string id, string ver, Action<bool> callback)
    {
    }

    public static bool VerifyAssetsBundleCRC(string id, string ver)
    {
        return true;
    }

    public static void DownloadAssetsBundle(string id, string ver, Action<bool> callback)
    {
    }

    public static void DownloadAssetsBundleLogic(string id, string ver, Action<bool> callback)
    {
    }

    private static SocketClient _socketInst;
    public static SocketClient Socket { get { return _socketInst; } }

    public static void RecommendGameLogic(string id, string ver, Action<bool> callback)
    {

    }

    /// <summary>
    /// Time of the last connection check; it starts at 0, so the first check comes once Time.time
    /// reaches 5 seconds.
    /// </summary>
    private static float _socketStartTime;

    public static void GetGameBoard(string gameId, int top, Action<string> callback)
    {
    }

    /// <summary>
    /// Protos Logic
    /// </summary>
    /// <returns></returns>
    public static bool InitSocket()
    {
        _socketInst = new SocketClient(_serverIP, _port);
        if (null == _socketInst) return false;
        // ProtoHandler dispatches incoming messages by id to the handlers registered in
        // InitProtobufHandler.
        _socketInst.OnData     += ProtoHandler.OnData;
        _socketInst.OnNotify   += ProtoHandler.OnNotify;
        _socketInst.Connect();
        InitProtobufHandler();
        return true;
    }

    static void InitProtobufHandler()
    {
        // Each call adds SocketErrorHandler to _errorNotify again and registers the handlers
        // again, so InitSocket is meant to run once; Reconnect reuses the existing socket for that
        // reason.
        ProtoHandler._errorNotify += SocketErrorHandler;
        ProtoHandler.RegisterHandler((uint)ConnectMsgId.MSGID_VERIFY_ACK, VerifyReqAck);
        ProtoHandler.RegisterHandler((uint)ConnectMsgId.MSGID_INIT_GAME_ACK, InitGameAck);
        ProtoHandler.RegisterHandler((uint)ConnectMsgId.MSGID_INIT_APP_ACK, InitAppAck);
        SlotProtoHandler.InitProtoHandler();
        ChatProtoHandler.InitProtoHandler();
        GameNotificationMsgHandler.InitProtoHandler();
        FriendsProtoHandler.InitProtoHandler();
    }


    public static void RegisterProtohandler(uint protoId, Action<uint, byte[]> handler)
    {
        ProtoHandler.RegisterHandler(protoId, handler);
    }

    public static bool isConnecting()
    {
        // isConnecting, Connect and Reconnect dereference _socketInst directly, so they throw
        // NullReferenceException before InitSocket or after CloseSocket.
        return _socketInst.isConnecting();
    }

    public static void Connect()
    {
        _socketInst.Connect();
    }

    /// <summary>
    /// Clears verify and init-game flags before reconnecting, so no code treats the new link as
    /// verified until VerifyReqAck arrives.
    /// </summary>
    public static void Reconnect()
    {
        _isVerifyOK = false;
        _isInitGameOK = false;
        _socketInst.Connect();
    }

    /// <summary>
    /// Can be called more than once: the null check makes later calls only reset the flags.
    /// Afterwards SendProtoReq logs an error and drops requests until InitSocket runs again.
    /// </summary>
    public static void CloseSocket()
    {
        Debug.Log("CloseSocket ! ");
        if (null != _socketInst)
        {
            _socketInst.Close();
            _socketInst = null;
        }
        _isInitSocket = false;
        _isVerifyOK = false;
        _isInitGameOK = false;
    }

    static void SocketErrorHandler(int code, string msg)
    {
        Debug.Log("SocketError code: " + code + " msg: " + msg);
    }

    public static void VerifyReqAck(uint msgId, byte[] data)
    {
        object tmpData = ProtoHandler.ReadMessage(typeof(VerifyAck), data);
        VerifyAck curData = (VerifyAck)tmpData;
        // A result of 0 means success; any other value leaves the session unverified and sends
        // nothing further.
        if (0 == curData.result)
        {
            _isVerifyOK = true;
            SendInitAppReq("chat", "ct01");
        }
        else
            _isVerifyOK = false;

        Debug.Log("VerifyReqAck: _isVerifyOK: " + _isVerifyOK + " result: " + curData.result);
        _isLogout = false;
    }

    public static void InitGameAck(uint msgId, byte[] data)
    {
        object tmpData = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.connect.InitGameAck), data);
        DALROVAN.Protocol.connect.InitGameAck curData = (DALROVAN.Protocol.connect.InitGameAck)tmpData;
        if (0 == curData.result)
        {
            _isInitGameOK = true;
            Debug.Log("InitGameAck: _isInitGameOK " + _isInitGameOK);
        }
        else
            _isInitGameOK = false;
    }

    public static void InitAppAck(uint msgId, byte[] data)
    {
        object tmpData = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.connect.InitAppAck), data);
        DALROVAN.Protocol.connect.InitAppAck curData = (DALROVAN.Protocol.connect.InitAppAck)tmpData;
        if (0 == curData.result)
        {
            _isInitChat = true;
        }
        else
            _isInitChat = false;
    }

    /// <summary>
    /// Requests are queued on the socket, not sent at once; with no socket the request is dropped
    /// after logging.
    /// </summary>
    public static void SendProtoReq(int reqId, object data)
    {
        if (null != _socketInst)
        {
            _socketInst.EnqueueMessage(reqId, data);
        }
        else
            Debug.LogError("can't send Proto REQ, call InitSocket First!");
    }


    public static void SendDailyWinReq()
    {
        var request = new GetDailyWinReq();
        Debug.Log("SendDailyWinReq ");
        // Uses the literal message id 19 instead of an e_Header value.
        SendProtoReq(19, request);
    }

    public static void SendVerifyReq()
    {
        VerifyReq request = new VerifyReq();
        request.userId = DataStoreAgent.Instance().Uid;
        request.sessionKey = DataStoreAgent.Instance().Skey;
        Debug.Log("SendVerifyReq: userId: " + request.userId + " isInitSocket: " + _isInitSocket);
        SendProtoReq((int)ConnectMsgId.MSGID_VERIFY_REQ, request);
    }

    /// <summary>
    /// Same as SendVerifyReq, but with credentials given by the caller instead of those in
    /// DataStoreAgent.
    /// </summary>
    public static void SendVerifyReq2(string userId, string sessionId)
    {
        VerifyReq request = new VerifyReq();
        request.userId = userId;
        request.sessionKey = sessionId;
        Debug.Log("SendVerifyReq2: userId: " + request.userId + " isInitSocket: " + _isInitSocket);
        SendProtoReq((int)ConnectMsgId.MSGID_VERIFY_REQ, request);
    }

    public static void SendInitGameReq(string type, string name)
    {
        Debug.Log("SendInitGameReq: game type: " + type + " name: " + name);
        InitGameReq request = new InitGameReq();
        request.type = type;
        request.name = name;
        SendProtoReq((int)ConnectMsgId.MSGID_INIT_GAME_REQ, request);
    }

    public static void SendInitAppReq(string type, string name)
    {
        InitAppReq request = new InitAppReq();
        request.type = type;
        request.name = name;
        SendProtoReq((int)ConnectMsgId.MSGID_INIT_APP_REQ, request);
    }

    public static void SendHeartBeatReq()
    {
        // Heartbeats carry no body, so null is queued as the payload.
        SendProtoReq((int)ConnectMsgId.MSGID_HEARTBEAT_NTF, null);
    }

}
