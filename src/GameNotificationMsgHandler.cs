/*
 * Collects two kinds of system notification, big-win chip announcements and popup messages, into
 * static lists once InitProtoHandler has registered its handlers under ids 1051 and 1052. Each
 * handler decodes the body and appends any non-null result. The getters return the live lists, so
 * whatever one caller removes or clears is gone for every other reader.
 */
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.sysmsg;
using DALROVAN.HitMillions.Net;

public class GameNotificationMsgHandler
{

    #region 系统 业务协议
   
    // 1051 
    protected static List<SysUserWinLargeChipsNtf> _sysBigWinMsg = new List<SysUserWinLargeChipsNtf>();
    protected static List<SysPopupMessageNtf> _popupMsg = new List<SysPopupMessageNtf>();


    /// <summary>
    /// 初始化系统协议处理函数
    /// </summary>
    public static void InitProtoHandler()
    {
       
        // RegisterHandler refuses an id that is already taken, so a second call keeps the first
        // handlers and the false it returns is ignored here.
        ProtoHandler.RegisterHandler(1051, WinLargeChipsNtf);
		ProtoHandler.RegisterHandler(1052, SysPopupMessageNtf);
    }

    public static void WinLargeChipsNtf(uint msgId, byte[] data)
    {
        SysUserWinLargeChipsNtf largeChips = ProtoHandler.ReadMessage(typeof(SysUserWinLargeChipsNtf), data) as SysUserWinLargeChipsNtf;
        if (largeChips != null) _sysBigWinMsg.Add(largeChips);
    }

    public static void SysPopupMessageNtf(uint msgId, byte[] data)
    {
        SysPopupMessageNtf ntf = ProtoHandler.ReadMessage(typeof(SysPopupMessageNtf), data) as SysPopupMessageNtf;
        if (ntf != null) _popupMsg.Add(ntf);
        if (ntf != null) Debug.Log("_popupMsg : " + ntf.msg);
    }

    public static List<SysUserWinLargeChipsNtf> GetWinLargeChipsNtf()
    {
        return _sysBigWinMsg;
    }


    public static List<SysPopupMessageNtf> GetPopupMessageNtf()
    {
        return _popupMsg;
    }


   
    #endregion
}
