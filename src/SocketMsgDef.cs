/*
 * Pairs an integer message id with an untyped data payload for socket messages.
 */
using UnityEngine;

public class SocketMsgDef {
	
	public int msgId;
	public System.Object data;
}
