/*
 * Keeps one stream socket connection to a server and exchanges length-framed protobuf messages
 * over it. Connect opens the socket asynchronously and, on success, starts a receive loop in which
 * WaitForData and OnDataReceived call each other: first an 8-byte header is read, then a body of
 * the announced length, which is decoded as a Message and raised through OnData. Outgoing data is
 * wrapped in a Message with a Head and sent by SendPBMessage, either directly or one item per
 * Update call from a locked queue. Socket errors are reported to OnNotify through Notify.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using ProtoBuf;
using DALROVAN.Protocol;
namespace DALROVAN.HitMillions.Net
{
	public class SocketClient : BaseSocket {
		/// <summary>
		/// Static, so every SocketClient shares one counter; a number is taken for each Message
		/// built, even when the send then stops because the socket is not connected.
		/// </summary>
		public static int _sequence = 1;
		public System.AsyncCallback _clientCallBack;
		private string _host;
		private int _port;
		private string _protocol;
		/// <summary>
		/// Cleared only when a connect succeeds, so after a failed attempt isConnecting() keeps
		/// returning true.
		/// </summary>
		private bool _isConnecting = true; //是否刚发起连接
		private BaseSocket.SocketPacket _socketPkt;
		/// <summary>
		/// Size of the receive header: a 4-byte big-endian body length followed by a 4-byte
		/// big-endian message id.
		/// </summary>
		private int _msgHeadLen = 8;
		public Socket clientSocket;
		private Queue<SocketMsgDef> _msgQueue = new Queue<SocketMsgDef>();
		private SocketMsgDef _workingMsg = null;
		public event OnDataHandler OnData;
		public event OnNotifyHandler OnNotify;
		public string Host {
			get {return this._host;}
			set { this._host = value;}
		}
		public int Port {
			get { return this._port;}
			set { this._port = value;}
		}
		public string Protocol {
			get { return this._protocol; }
			set { this._protocol = value; }
		}
		public SocketClient(string host, int port) {
			_host = host;
			_port = port;
			_protocol = "tcp";
		}
		public bool IsConnected() {
			if(clientSocket == null) {
				return false;
			}	
			return clientSocket.Connected;
		}
		public bool isConnecting() {
			return _isConnecting;
		}
		public void Reconnect() {
			Connect();
		}
		public void Connect() {
			try{
				this._isConnecting = true;
				ProtocolType proto = ProtocolType.Udp;
				if(this._protocol.ToLower() == "tcp") {
					proto = ProtocolType.Tcp;
				}
				// The callback works on sock, the socket of this attempt, even if clientSocket is
				// replaced later.
				Socket sock = this.clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, proto);
				// The host must be an IP address string, because it is parsed rather than
				// resolved.
				IPAddress ipAdd = IPAddress.Parse(this._host);
				IPEndPoint remoteEndPoint = new IPEndPoint(ipAdd, this._port);
				
				this.clientSocket.BeginConnect(remoteEndPoint, new AsyncCallback( (IAsyncResult ar) => {
					//关键是检测连接是否成功
					if(!sock.Connected)
					{
						sock.Close();
						Notify(-102, "connect is failure!");
					}
					else
					{
						sock.EndConnect(ar);
						// The loop starts on a packet with nothing received, so the first read
						// asks for a header.
						this._socketPkt = new BaseSocket.SocketPacket ( sock, 0);
						if(this._socketPkt != null) {
							WaitForData(this._socketPkt);//开始监听接收的数据
						}

						this._isConnecting = false;
					}
				}), null);
			}catch(System.Net.Sockets.SocketException ex) {
				Notify(ex.ErrorCode, ex.Message);
			}
		}
		public void SendTextData(string message)
		{
			try {
				if(this.clientSocket == null || !this.clientSocket.Connected) {
					return;
				}
				if (message.Length > 0) {
					byte[] bytesOut = System.Text.Encoding.UTF8.GetBytes(message);
					if(bytesOut != null) {
						NetworkStream stream = new NetworkStream(this.clientSocket);
						// This prefix is written with BitConverter and no HostToNetworkOrder, so
						// it is in host byte order, unlike the protobuf frames.
						stream.Write (BitConverter.GetBytes((UInt32)bytesOut.Length), 0, 4);
						stream.Write (bytesOut, 0, bytesOut.Length);
						stream.Flush ();
					}
				}
			}catch(SocketException ex) {
				Notify (ex.ErrorCode, ex.Message);
				this.Close();
			}
		}
		
		public void SendTextMessage(string message) {
			try {
				if (message.Length > 0) {
					NetworkStream stream = new NetworkStream(this.clientSocket);
					StreamWriter writer = new StreamWriter(stream);
					writer.WriteLine(message);
					writer.Flush();
				}
			}
			catch(SocketException ex) {
				Notify (ex.ErrorCode, ex.Message);
				this.Close();
			}
		}
		//size:消息大小 		msgId:消息类型
		//消息结构:	size|msgId|Message
		public bool SendPBMessage(int msgId, MemoryStream data)
		{
			DALROVAN.Protocol.Message msg;
			 
			byte[] buffer;
			try {
				msg = new DALROVAN.Protocol.Message();
				msg.head = new Head();
				msg.head.version = 1;
				msg.head.sequence = _sequence++;
				msg.head.timestamp = 0;
				
				if(data != null) {
					msg.body = data.ToArray();
				}
				if(!this.clientSocket.Connected) {
					return false;
				}
				using(MemoryStream stream = new MemoryStream()) {
					if(msg != null) {
						using(MemoryStream msgStream = new MemoryStream()) {
							ProtoBuf.Serializer.Serialize(msgStream, msg);
							buffer = msgStream.GetBuffer();
							// The length counts only the serialized Message, not the 8 header
							// bytes; on a little-endian host a 300-byte Message is announced as
							// the bytes 00 00 01 2C, which matches what NetworkToHostOrder expects
							// on receipt.
							int length = IPAddress.HostToNetworkOrder((int)msgStream.Length);
							stream.Write (BitConverter.GetBytes((UInt32)length), 0, 4);//总长度
							stream.Write (BitConverter.GetBytes((UInt32)IPAddress.HostToNetworkOrder(msgId)), 0, 4);//消息ID
							msgStream.WriteTo(stream);
						}
					}

					//Begin send
					this.clientSocket.BeginSend(stream.GetBuffer(), 0, (int)stream.Length, System.Net.Sockets.SocketFlags.None,  new System.AsyncCallback( (IAsyncResult ar) => {
						SocketError errorCode = SocketError.Success;
						int result = this.clientSocket.EndSend(ar, out errorCode);
					}), null);
				}
				// true only means the send was started; the send itself completes in the callback.
				return true;
			}catch(SocketException ex) {
				Notify (ex.ErrorCode, ex.Message);
				this.Close();
			}
			return false;
		}
		//size:消息大小 		msgId:消息类型
		//消息结构:	size|msgId|Message
		public bool SendPBMessage(int msgId, object data)
		{
			DALROVAN.Protocol.Message msg;
			byte[] buffer;
			try {
				msg = new DALROVAN.Protocol.Message();
				if(data != null) {
					using(MemoryStream msgStream = new MemoryStream()) {
						// The object itself becomes the body, so data must be a
						// protobuf-serializable type; with null data the body stays unset.
						ProtoBuf.Serializer.Serialize<object>(msgStream, data);
						msg.body = msgStream.ToArray();
					}
				}
				msg.head = new Head();
				msg.head.version = 1;
				msg.head.sequence = _sequence++;
				msg.head.timestamp = 0;
				if(this.clientSocket.Connected) {
					using(MemoryStream stream = new MemoryStream()) {
						if(msg != null) {
							using(MemoryStream msgStream = new MemoryStream()) {
								ProtoBuf.Serializer.Serialize(msgStream, msg);
								buffer = msgStream.GetBuffer();
								int length = IPAddress.HostToNetworkOrder((int)msgStream.Length);
								stream.Write (BitConverter.GetBytes((UInt32)length), 0, 4);//总长度
								stream.Write (BitConverter.GetBytes((UInt32)IPAddress.HostToNetworkOrder(msgId)), 0, 4);//消息ID
								msgStream.WriteTo(stream);
							}
						}
						//Begin send
						this.clientSocket.BeginSend(stream.GetBuffer(), 0, (int)stream.Length, System.Net.Sockets.SocketFlags.None,  new System.AsyncCallback( (IAsyncResult ar) => {
							SocketError errorCode = SocketError.Success;
							int result = this.clientSocket.EndSend(ar, out errorCode);
						}), null);
					}
					return true;
				}
			}catch(SocketException ex) {
				Notify (ex.ErrorCode, ex.Message);
				this.Close();
			}
			return false;
		}
		public static Boolean PB_Deserialize<T>(System.IO.MemoryStream src, out T instance) {
			instance = default(T);
			try {
				// The bytes go through a Base64 round trip that returns the same bytes, which are
				// then read from a new stream; any exception gives false with instance left at its
				// default.
				string base64 = Convert.ToBase64String (src.ToArray ());
				byte[] bytes = Convert.FromBase64String (base64);
				MemoryStream stream  = new MemoryStream(bytes);
				instance = ProtoBuf.Serializer.Deserialize<T>(stream);
			}catch(Exception ex) {
				return false;
			}
			return true;
		}
		public static object PB_Deserialize(Type type, System.IO.MemoryStream src) {
			try {
				string base64 = Convert.ToBase64String (src.ToArray ());
				byte[] bytes = Convert.FromBase64String (base64);
				MemoryStream stream  = new MemoryStream(bytes);
				return ProtoBuf.Serializer.Deserialize(type, stream);
			}catch(Exception ex) {
				return null;
			}
		}
		public static Boolean PB_Serialize<T>(out System.IO.MemoryStream dst, T instance) {
			// dst is always a new stream, even when serialization fails and false is returned.
			dst =  new MemoryStream();
			try {
				ProtoBuf.Serializer.Serialize<T>(dst, instance);
			} catch(Exception ex) {
				return false;
			}
			return true;
		}
		private void WaitForData(BaseSocket.SocketPacket socketPkt) {
			try {
				//Callback used when data is received.
				if(this._clientCallBack == null) {
					this._clientCallBack = new AsyncCallback(OnDataReceived);
				}
				
				// Each read continues at the offset already filled, so a header or body that
				// arrives in pieces is assembled in place.
				int thisOffset = (int)socketPkt.Received;
				int thisSize = 0;
				
				if(socketPkt.DataLen == 0) {
					// With no body length known yet, only the rest of the header is requested;
					// after 3 header bytes, 5 more are asked for at offset 3.
					thisSize = this._msgHeadLen - (int)socketPkt.Received;
				} else {
					thisSize = (int)(socketPkt.DataLen - socketPkt.Received);
					// The buffer is replaced only at the start of a body, so no part already
					// received is lost.
					if(socketPkt.Received == 0 && thisSize > socketPkt.Buffer.Length) {
						socketPkt.Buffer = new byte[thisSize];
					}
				}
				
				socketPkt.CurrentSockect.BeginReceive(socketPkt.Buffer, thisOffset, thisSize,  SocketFlags.None, this._clientCallBack, socketPkt);
			}catch(SocketException ex) {
				Notify (ex.ErrorCode, ex.Message);
				this.Close();
			}
		}
		public void OnDataReceived(IAsyncResult asyn) {
			BaseSocket.SocketPacket socketPkt = (BaseSocket.SocketPacket)asyn.AsyncState;
			try {
				
				int thisRead = socketPkt.CurrentSockect.EndReceive(asyn);//返回length
				
				// A read of 0 bytes means the peer closed the connection; the socket is closed and
				// the loop ends without a notification.
				if (thisRead == 0) { // 关闭客户端连接
					socketPkt.CurrentSockect.Close();
					return;
				}
				socketPkt.Received += (UInt32)thisRead;
				
				if(socketPkt.DataLen == 0) {
					// The header is parsed only once all 8 bytes are in, and Received is reset so
					// the body overwrites the header from index 0.
					if(socketPkt.Received == this._msgHeadLen) {//recv size header
						int buffSize = BitConverter.ToInt32(socketPkt.Buffer, 0);
						socketPkt.DataLen = (UInt32)IPAddress.NetworkToHostOrder(buffSize);
						UInt32 buffMsgId = BitConverter.ToUInt32(socketPkt.Buffer, 4);
						socketPkt.MsgId = (UInt32)IPAddress.NetworkToHostOrder((Int32)buffMsgId);
						// A length above 65536 is set back to 0, so the next bytes are read as a
						// new header instead of a body.
						if(socketPkt.DataLen > 65536) {
							socketPkt.DataLen = 0;
						}
						socketPkt.Received = 0;
					}
				}
				else if(socketPkt.Received >= socketPkt.DataLen) {
					StringBuilder builder = new StringBuilder();
					for(Int32 i = 0; i < socketPkt.DataLen; i++) {
						builder.Append(socketPkt.Buffer[i]);
						builder.Append(" ");
					}

					DALROVAN.Protocol.Message msg = null;
					// Only the first DataLen bytes are decoded; if decoding fails, msg stays null
					// and is still passed to OnData.
					using(MemoryStream stream = new MemoryStream(socketPkt.Buffer, 0, (int)socketPkt.DataLen)) {
						PB_Deserialize<DALROVAN.Protocol.Message>(stream, out msg);
					}
					
					if(OnData!=null)
						OnData(this, new DataEventArgs(msg, socketPkt) );
					// With this state reset, the WaitForData call below asks for a new header.
					socketPkt.DataLen = 0;
					socketPkt.Received = 0;
					socketPkt.MsgId = 0;
				}
				
				// Keeps exactly one receive pending; the loop stops only when an exception or a
				// zero-byte read leaves this method early.
				WaitForData(socketPkt);
				
			}
			catch(ObjectDisposedException)
			{
				this.Close();
			}
			catch(SocketException se)
			{
				Notify (se.ErrorCode, se.Message);
				this.Close();
			}
		}
		public void Notify(int notify, string message) {
			if(OnNotify != null) {
				OnNotify(this, new NotifyEventArgs(notify, message));
			}
		}
		public void Close() {
			if(clientSocket != null) {
				// The socket and the callback are nulled, so IsConnected turns false and the next
				// receive loop creates a fresh callback.
				clientSocket.Close();
				clientSocket = null;
				this._clientCallBack = null;
			}
		}
		#region MessageQueue
		public void EnqueueMessage(int msgId, object data) {
			lock(this._msgQueue) {
				SocketMsgDef node = new SocketMsgDef();
				node.msgId = msgId;
				node.data = data;
				this._msgQueue.Enqueue(node);
			}
		}
		public SocketMsgDef DequeueMessage() {
			lock(this._msgQueue) {
				// Queue.Dequeue throws InvalidOperationException when the queue is empty.
				return this._msgQueue.Dequeue();
			}
		}
		public void Update() {
			// At most one queued message is sent per call, and only while connected; otherwise
			// messages wait in the queue.
			if(this._msgQueue.Count > 0 && this.clientSocket != null && this.clientSocket.Connected) {
				this._workingMsg = this.DequeueMessage();
				SendPBMessage(this._workingMsg.msgId, this._workingMsg.data);
			}
		}
		#endregion
	}
}
