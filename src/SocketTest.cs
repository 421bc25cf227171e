/*
 * Draws a debug screen of IMGUI buttons that run a protocol test over the SDK's shared socket
 * client. Connecting takes that client and sends every incoming message to one handler. The
 * handler decodes the acknowledgement by message id and sets isVerifyOK from its result. The
 * verify button always works, while the init, join, data and spin buttons send only while
 * isVerifyOK is true. Requests go out on odd ids, and each answer arrives on the next even id, for
 * example 11 and 12.
 */
using System;
using UnityEngine;

public class SocketTest : MonoBehaviour
{
    public string _serverIP = HitMillionsCasinoSDK._serverIP;        //Server
    public int _port = HitMillionsCasinoSDK._port;                           //Server port

    //Heart beat time interval 30s
    private int _heartBeatSecond = 30;
    private DALROVAN.HitMillions.Net.SocketClient _inst;
    private float _startTime;
    private bool isVerifyOK;



    void Update()
    {

    }


    void OnGUI()
    {

        if (GUI.Button(new Rect(50, 50, 200, 50), "Connect Server"))
        {
            ConnectServer();
        }
        if (GUI.Button(new Rect(50, 100, 200, 50), "Send VERIFY_REQ Msg"))
        {
            HitMillionsCasinoSDK.SendVerifyReq();

        }
        // GUI.Button runs first, so the button is drawn and takes clicks even when isVerifyOK is
        // false; only the send is skipped.
        if (GUI.Button(new Rect(50, 150, 200, 50), "Send INIT_GAME_REQ Msg") && isVerifyOK)
        {
            SendInitGameReq("slot", "s1");
        }
        if (GUI.Button(new Rect(50, 200, 200, 50), "Send INIT_APP_REQ Msg") && isVerifyOK)
        {
            SendInitAppReq("chat", "ct01");
        }
        if (GUI.Button(new Rect(50, 250, 200, 50), "Send JOIN_TABLE_REQ Msg") && isVerifyOK)
        {
            SendJoinTableReq();
        }
        if (GUI.Button(new Rect(50, 300, 200, 50), "Send GET_DATA_REQ Msg") && isVerifyOK)
        {
            SendGetDataReq();

        }
        if (GUI.Button(new Rect(50, 350, 200, 50), "Send SPIN Msg") && isVerifyOK)
        {
            SendSpinReq(10, 8);
        }
    }

    /// <summary>
    /// Must run before any send, since every send uses _inst. Each call subscribes one more OnData
    /// handler, so after two clicks every message is handled twice.
    /// </summary>
    private void ConnectServer()
    {
        // The requests go on the client's own link to the server of the setting, the one VERIFY_REQ logs in.
        _inst = HitMillionsCasinoSDK.Socket;
        // Only the message id and the body bytes are passed on.
        _inst.OnData += (sender, e) => VerifyReqCallback(e.MsgId, e.Data.body);
    }





    #region Handle Msg

    /// <summary>
    /// Decodes the body into the ack type for its id and casts it. An id with no case is ignored
    /// and leaves isVerifyOK unchanged. Every handled ack sets the flag, true only for result 0.
    /// For example, a SlotSpinAck with result 3 blocks the gated buttons until some later ack
    /// returns 0.
    /// </summary>
    private void VerifyReqCallback(uint msgId, byte[] data)
    {
        System.Object message;
        switch (msgId)
        {
            // This answers the VerifyReq sent on id 11.
            case 12:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.connect.VerifyAck), data);
                DALROVAN.Protocol.connect.VerifyAck verifyAck = (DALROVAN.Protocol.connect.VerifyAck)message;
                if (verifyAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }
                break;
            case 14:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.connect.InitGameAck), data);
                DALROVAN.Protocol.connect.InitGameAck initGameAck = (DALROVAN.Protocol.connect.InitGameAck)message;
                if (initGameAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }
                break;
            case 18:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.connect.InitAppAck), data);
                DALROVAN.Protocol.connect.InitAppAck initAppAck = (DALROVAN.Protocol.connect.InitAppAck)message;
                if (initAppAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }
                break;
            case 102:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.slot.SlotJoinTableAck), data);
                DALROVAN.Protocol.slot.SlotJoinTableAck joinAck = (DALROVAN.Protocol.slot.SlotJoinTableAck)message;
                if (joinAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }
                break;
            case 106:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.slot.SlotGetDataAck), data);
                DALROVAN.Protocol.slot.SlotGetDataAck dataAck = (DALROVAN.Protocol.slot.SlotGetDataAck)message;
                if (dataAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }
                break;
            case 108:
                message = ProtoHandler.ReadMessage(typeof(DALROVAN.Protocol.slot.SlotSpinAck), data);
                DALROVAN.Protocol.slot.SlotSpinAck spinAck = (DALROVAN.Protocol.slot.SlotSpinAck)message;
                if (spinAck.result == 0)
                {
                    isVerifyOK = true;
                }
                else
                {
                    isVerifyOK = false;
                }

                break;
        }
    }

    /// <summary>
    /// Sends on id 11; its answer on 12 is what first turns isVerifyOK on. The GUI verify button
    /// calls the SDK method, not this one.
    /// </summary>
    public void SendVerifyReq(string userId, string seccionKey)
    {
        DALROVAN.Protocol.connect.VerifyReq req1 = new DALROVAN.Protocol.connect.VerifyReq();
        req1.userId = userId;
        req1.sessionKey = seccionKey;
        _inst.SendPBMessage(11, req1);
    }
    /// <summary>
    /// 初始化游戏  // send to verify server
    /// </summary>
    /// <param name="type">GameType</param>
    /// <param name="name">GameName</param>
    public void SendInitGameReq(string type, string name)
    {
        DALROVAN.Protocol.connect.InitGameReq req1 = new DALROVAN.Protocol.connect.InitGameReq();
        req1.type = type;
        req1.name = name;
        _inst.SendPBMessage(13, req1);
    }
    /// <summary>
    /// 初始化App  //send to verify server
    /// </summary>
    /// <param name="type">GameType</param>
    /// <param name="name">GameName</param>
    public void SendInitAppReq(string type, string name)
    {
        DALROVAN.Protocol.connect.InitAppReq req1 = new DALROVAN.Protocol.connect.InitAppReq();
        req1.type = type;
        req1.name = name;
        _inst.SendPBMessage(17, req1);
    }
    public void SendJoinTableReq()
    {
        DALROVAN.Protocol.slot.SlotJoinTableReq req1 = new DALROVAN.Protocol.slot.SlotJoinTableReq();
        // The slot id is fixed to s1, the same name the GUI passes to SendInitGameReq.
        req1.slotId = "s1";
        SendProtoBufMsg(101, req1);
    }
    public void SendGetDataReq()
    {
        DALROVAN.Protocol.slot.SlotGetDataReq req1 = new DALROVAN.Protocol.slot.SlotGetDataReq();
        req1.slotId = "s1";
        SendProtoBufMsg(105, req1);
    }
    public void SendSpinReq(int betLines, int betUnit)
    {
        DALROVAN.Protocol.slot.SlotSpinReq req1 = new DALROVAN.Protocol.slot.SlotSpinReq();
        req1.betLines = betLines;
        req1.betUnit = betUnit;
        _inst.SendPBMessage(107, req1);
    }
    /// <summary>
    /// Forwards unchanged to the same client the other requests use directly.
    /// </summary>
    private void SendProtoBufMsg(int msgId, object data)
    {
        _inst.SendPBMessage(msgId, data);
    }

    /// <summary>
    /// Test Send PB Msg for specifal Msg ID
    /// </summary>
    /// <param name="msgId"></param>
    private void SendProtoBufMsg(int msgId)
    {
        // Builds a VerifyReq with fixed test credentials but sends it under whatever msgId it is
        // given.
        DALROVAN.Protocol.connect.VerifyReq req1 = new DALROVAN.Protocol.connect.VerifyReq();
        // The fields are filled and the send made inside the delegate, only when
        // Utilities.DelayAction invokes it with 1.0f; req1 and msgId are captured.
        System.Action message = delegate()
        {
            req1.userId = "test101";
            req1.sessionKey = "test101_session";
            _inst.SendPBMessage(msgId, req1);
        };
        StartCoroutine(Utilities.DelayAction(1.0f, message));
    }

    #endregion

}
