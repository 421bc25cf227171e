/*
 * Routes incoming messages to handlers kept in a static table keyed by message id, and
 * deserializes protobuf bodies for those handlers. OnData looks up the id carried by the event and
 * passes the body bytes to the matching handler. OnNotify forwards a code and text to the single
 * _errorNotify delegate when one is set. ReadMessage wraps a byte range in a stream for
 * SocketClient.PB_Deserialize.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DALROVAN.HitMillions.Net;

public class ProtoHandler
{
    public delegate void ErrorNotify(int code, string msg);
    public static ProtoHandler.ErrorNotify _errorNotify;

    private static Dictionary<uint, System.Action<uint, byte[]>> _handlers = new Dictionary<uint, System.Action<uint, byte[]>>();

    /// <summary>
    /// The first registration wins: registering id 161 twice returns false the second time and
    /// leaves the original handler in place.
    /// </summary>
    public static bool RegisterHandler(uint msgId, System.Action<uint, byte[]> action)
    {
        if (_handlers.ContainsKey(msgId))
            return false;
        _handlers[msgId] = action;
        return true;
    }

    public static bool UnRegisterHandler(uint msgId)
    {
        if (!_handlers.ContainsKey(msgId))
            return false;

        _handlers.Remove(msgId);
        return true;
    }

    /// <summary>
    /// Ids with no registered handler are ignored, and an exception thrown by a handler is caught
    /// here and goes no further.
    /// </summary>
    public static void OnData(object sender, DataEventArgs dataEventArgs)
    {
        uint msgId = dataEventArgs.MsgId;
        System.Action<uint, byte[]> action;
        try
        {
            if (_handlers.ContainsKey(msgId))
            {
                action = _handlers[msgId];
                action(msgId, dataEventArgs.Data.body);
            }
        }
        catch (System.Exception e)
        {
        }
    }

    public static void OnNotify(object sender, NotifyEventArgs notifyEventArgs)
    {
        object[] parms = new object[] {
      notifyEventArgs.Notify,
      notifyEventArgs.Message
    };
        try
        {
            if (_errorNotify != null)
            {
                _errorNotify(notifyEventArgs.Notify, notifyEventArgs.Message);
            }
        }
        catch (System.Exception e)
        {
        }
    }


    public static T ReadMessage<T>(byte[] buffer, int offset = 0, int length = -1) where T : class
    {
        return ReadMessage(typeof(T), buffer, offset, length) as T;
    }

    public static object ReadMessage(System.Type type, byte[] buffer, int offset = 0, int length = -1)
    {
        // -1 stands for the rest of the buffer from offset, so a 20-byte body read with the defaults
        // is decoded from bytes 0 to 19.
        if (length == -1)
        {
            length = buffer.Length - offset;
        }

        object obj = null;
        using (MemoryStream stream = new MemoryStream(buffer, offset, length))
        {
            obj = SocketClient.PB_Deserialize(type, stream);
        }
        return obj;
    }
}
