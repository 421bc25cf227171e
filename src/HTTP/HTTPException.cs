/*
 * Defines an exception type in the HTTP namespace that carries only a message string.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace HTTP
{
    public class HTTPException : Exception
    {
        public HTTPException(string message)
          : base(message)
        {
        }
    }
}
