/*
 * Carries the client key and IP address for a connection event, such as a successful connect, a
 * failed connect or the drop of an established link; both values are fixed at construction and
 * exposed read-only.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using DALROVAN.HitMillions.Net;
namespace DALROVAN.HitMillions.Net
{
    /// <summary>
    /// 连接事件的动作参数
    /// Socket连接成功（客户端连接请求）
    /// Socket连接失败（客户端连接请求）
    /// Socket掉线(已建立连接的客户端自动断开)
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {

        private string clientKey;
        private string clientIP;
        public ConnectionEventArgs(string key, string ip) 
        {
            clientKey = key;
            clientIP = ip;
        }
        public string ClientKey 
        {
            get { return clientKey; }
        }
        public string ClientIP 
        {
            get { return clientIP; }
        }

    }
}
