/*
 * Carries an integer notify code and a message text for notification events, both set once in the
 * constructor and read-only afterward.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using DALROVAN.HitMillions.Net;
namespace DALROVAN.HitMillions.Net
{
    public class NotifyEventArgs : EventArgs
    {
        private int   _notify;
        private string _message;
        public NotifyEventArgs(int notify, string message)
        {
            _notify = notify;
            _message = message;
        }

        public int Notify
        {
            get { return _notify; }
        }
        public string Message
        {
            get { return _message; }
        }
    }
}
