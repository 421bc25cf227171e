/*
 * Holds per-connection socket state for the client, and can also look up a local IP address
 * through DNS. SocketPacket pairs a Socket with a numeric id, a name built from that id, an 8 KB
 * receive buffer, and counters for the expected data length, bytes received and message id.
 * Callers set these counters as they read. DataEventArgs later reads the message id straight from
 * the packet.
 */
using System.Net.Sockets;
using System.Net;
using System;
using DALROVAN.Protocol;
namespace DALROVAN.HitMillions.Net
{
    public class BaseSocket
    {

        public BaseSocket()
        {

        }

        /// <summary>
        /// Resolves the local host name through DNS and returns the first address of the entry as
        /// text, which may be IPv4 or IPv6 depending on the order DNS gives; an empty address list
        /// yields an empty string.
        /// </summary>
        public string GetIP()
        {
            string _hostname = Dns.GetHostName();
            IPHostEntry _ipEntry = Dns.GetHostEntry(_hostname);
            String _ipaddr = string.Empty;
            IPAddress ip;
            foreach (IPAddress _ip in _ipEntry.AddressList)
            {
                ip = _ip;
                _ipaddr = ip.ToString();
                return _ipaddr;
            }
            return _ipaddr;
        }

        //socket管理器，用来保持客户端与服务端的socket；
        public class SocketPacket
        {
            private Socket _socket;

            public int _id;
            private string _name;
            private uint _dataLen;
            private uint _received;
            private uint _msgId;
            /// <summary>
            /// Receive buffer of 8192 bytes; the setter lets a caller swap in a different array, so
            /// its length is not fixed at this size.
            /// </summary>
            private byte[] _buffer = new byte[1024 * 8];
            public SocketPacket(Socket socket, int number = 0)
            {
                this._socket = socket;
                this._id = number;
                // With the default number 0 the name is sock_0, so packets created without an id
                // all share that name.
                this._name = "sock_" + this._id;
                this._dataLen = 0;
                this._received = 0;
            }

            public string Name
            {
                get { return _name; }
            }

            public byte[] Buffer
            {
                get
                {
                    return _buffer;
                }
                set
                {
                    _buffer = value;
                }
            }

            public Socket CurrentSockect
            {
                get { return this._socket; }
            }
            public int clientNumber 
            {
                get { return this._id; }
            }

            public uint DataLen 
            {
                get { return _dataLen; }
                set { _dataLen = value; }
            }

            public uint MsgId 
            {
                get { return _msgId; }
                set { _msgId = value; }
            }

            public uint Received 
            {
                get {  return _received;  }
                set {  _received = value; }
            }
        }
    }
}
