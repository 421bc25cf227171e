/*
 * Coroutines that send HTTP requests and wait up to a timeout, checking once per frame against
 * Time.time. Each reports through one callback that takes an error string, the response text and a
 * header or cookie dictionary; a null error means success. The form POST comes in two forms: one
 * built on HTTP.Request returns parsed cookies, and one built on Unity's WWW returns response
 * headers. The GET builds its query string with BuildHttpGetURL. Callers must run these with
 * StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HTTP;
using System.Text;
namespace DALROVAN.HitMillions
{
    public static class HttpHelper
    {        
        public static IEnumerator HttpPostTextEx(string url, Dictionary<string, string> paramDict, 
            Dictionary<string, string> reqHeaders, float timeout,Action<string, string, Dictionary<string, string>> callback)
        {
            HTTP.Request req = new HTTP.Request("POST", url);
            if (paramDict != null)
            {
                foreach (KeyValuePair<string,string> pair in paramDict)
                {
                    req.AddField(pair.Key, pair.Value);
                }
            }
            req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            if (reqHeaders != null)
            {
                foreach (KeyValuePair<string, string> pair in reqHeaders)
                {
                    req.AddHeader(pair.Key, pair.Value);
                }
            }
            req.Send();
            // The timeout is in Time.time seconds, which follow the game's time scale; with a
            // timeout of 10 started at 3.5, the loop gives up once Time.time reaches 13.5.
            float startTime = Time.time;
            while (!req.isDone && Time.time < startTime + timeout)
                yield return null;

            // Outcomes are checked in order: an unfinished request means a timeout, then a missing
            // response, then a non-200 status, which still passes the body text back.
            if (!req.isDone)
                callback("post timedout", null, null);
            else if (req.response == null)
            {
                if (req.exception != null)
                    Debug.LogWarning("httpException" + req.exception.Message);
                callback("null res", null, null);
            }
            else if (req.response.status != 200)
            {
                Debug.LogWarning("loginFetch status " + req.response.status + " : " + req.response.message +" text: "+req.response.Text);
                callback("bad status " + req.response.message, req.response.Text, null);
            }
            else
            {
                Dictionary<string, string> cookies = new Dictionary<string, string>();
                // Only the name=value part before the first semicolon of each Set-Cookie header is
                // kept: sid=abc; Path=/ gives sid mapped to abc, while a=b=c splits at the first
                // equals sign into a mapped to b=c; a repeated name keeps its last value.
                foreach (string header in req.response.GetHeaders("Set-Cookie"))
                {
                    var main = header.Split(';')[0].Trim();
                    var cookiePair = main.Split(new char[] { '=' }, 2);
                    if (cookiePair.Length != 2)
                        continue; //the server should give me 2 pair
                    cookies[cookiePair[0]] = cookiePair[1];
                }
                callback(null, req.response.Text,cookies);
            }
        }



        public static IEnumerator HttpPostText(string url, Dictionary<string, string> paramDict, Dictionary<string, string> reqHeaders, 
            float timeout,Action<string, string, Dictionary<string, string>> callback)
        {
            WWWForm form = new WWWForm();
            if (paramDict != null)
            {
                foreach (KeyValuePair<string, string> pair in paramDict)
                {
                    form.AddField(pair.Key, pair.Value);
                }
            }

            float startTime = Time.time;
            WWW w;
            if (reqHeaders == null)
                w = new WWW(url, form.data);
            else
                w = new WWW(url, form.data, reqHeaders);

            // Uses the same per-frame wait as the POST above; on error the body text is still
            // handed to the callback, and on success Unity's response header dictionary is passed.
            while (!w.isDone && Time.time < startTime + timeout)
                yield return null;
            if (!w.isDone)
                callback("timedout", null, null);
            else if (!string.IsNullOrEmpty(w.error))
                callback(w.error,w.text, null);
            else
                callback(null, w.text, w.responseHeaders);
            w.Dispose();

        }

        public static IEnumerator GetForText(string baseURL, Dictionary<string, string> paramDict,
            Dictionary<string, string> reqHeaders, float timeout, Action<string, string, Dictionary<string, string>> callback)
        {
            string fullURL = BuildHttpGetURL(baseURL, paramDict)  ;
            float startTime = Time.time;
            WWW w;
            if (reqHeaders == null)
                w = new WWW(fullURL);
            else
                w = new WWW(fullURL, null, reqHeaders);

            while (!w.isDone && Time.time < startTime + timeout)
                yield return null;
            if (!w.isDone)
                callback("timedout", null, null);
            else if (!string.IsNullOrEmpty(w.error))
                callback(w.error,null , null);
            else
                callback(null,w.text , w.responseHeaders);
            w.Dispose();
        }

        /// <summary>
        /// A null dictionary returns the base URL unchanged; otherwise a question mark follows the
        /// base, and each pair is appended in dictionary order as an ampersand, the key, an equals
        /// sign and the value, the value escaped so that it reaches the server as one value.
        /// </summary>
        public static string BuildHttpGetURL(string baseURL, Dictionary<string, string> paramDict)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(baseURL);
            if (paramDict != null)
            {
                builder.Append("?");
                foreach (KeyValuePair<string, string> pair in paramDict)
                {
                    builder.Append("&");
                    builder.Append(pair.Key);
                    builder.Append("=");
                    builder.Append(Uri.EscapeDataString(pair.Value));
                }
            }
            return builder.ToString();
        }
    }
}
