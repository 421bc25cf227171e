/*
 * Bundles a protocol Message with the SocketPacket it came from or is sent through, for send and
 * receive events.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using DALROVAN.Protocol;
namespace DALROVAN.HitMillions.Net
{
	/// <summary>
	/// Socket数据收发事件的参数  （Send and Receive)
	/// 本参数属于Net命名空间范畴
	/// </summary>

    public class DataEventArgs : EventArgs
    {
        private DALROVAN.Protocol.Message _data;
        private BaseSocket.SocketPacket _socketPacket;
        public DataEventArgs(DALROVAN.Protocol.Message data,BaseSocket.SocketPacket socketPacket)
        {
            _data = data;
            _socketPacket = socketPacket;
        }

        public DALROVAN.Protocol.Message Data
        {
            get { return _data; }
        }
        /// <summary>
        /// Reads the packet's current MsgId on every access rather than storing a copy, so a later
        /// change to the packet shows here; a null packet throws.
        /// </summary>
        public uint MsgId
        {
            get { return _socketPacket.MsgId; }
        }

        public BaseSocket.SocketPacket SocketPacket
        {
            get { return _socketPacket; }
        }
    }
}
