/*
 * A Unity MonoBehaviour singleton that wraps the Facebook Unity SDK for login and logout, the
 * player's name and profile picture, the invitable-friends list, feed sharing and app-request
 * invitations. Most results come back through callbacks: 0 for success and -1 for error or cancel,
 * or null where an object is expected. Login and Logout called before the SDK is initialized are
 * queued in pendingOperationsBeforeInitFinished and replayed when Init's completion callback runs.
 * The name, picture and friends list are cached in fields after their first successful fetch.
 * Awake must run before Login, Logout or Init, because it creates the queue and sets Locale.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;

public class DALROVANSocialKitFacebook : MonoBehaviour
{
    private const string INVITE_TITLE = "Send invitation to friends";
    private const string INVITE_CONTENT = "Play Together!";
    /// <summary>
    /// Set by Awake, or filled by Inst through GameSingleton when it is still null.
    /// </summary>
    private static DALROVANSocialKitFacebook _ins;
    /// <summary>
    /// Created in Awake and replaced with a fresh list by the Init completion callback once the
    /// queued actions have been taken out.
    /// </summary>
    private List<Action> pendingOperationsBeforeInitFinished;
    //cache
    private string myName;
    /// <summary>
    /// Holds only a non-null texture, so a failed download is retried on the next GetMyPicture
    /// call.
    /// </summary>
    private UnityEngine.Texture2D myHeadTex;
    public List<DALROVANSocialKitPlayerProfile> myInvitableFriends;
    public Dictionary<string, UnityEngine.Texture2D> myInvitableFriendHead = new Dictionary<string, UnityEngine.Texture2D>();
    /// <summary>
    /// Used both as the limit in the invitable-friends query and as maxRecipients in
    /// InteractiveInvite.
    /// </summary>
    private int MAX_FRINED_FETCHED = 100;

    public static DALROVANSocialKitFacebook Inst()
    {
        if (null != _ins) return _ins;
        _ins = (DALROVANSocialKitFacebook)GameSingleton.GetInstance("DALROVANSocialKitFacebook");
        return _ins;
    }

    /// <summary>
    /// Added as "&amp;locale=" to the name and friends queries, and left out when null or empty;
    /// Awake sets it to zh_CN.
    /// </summary>
    public string Locale
    {
        get;
        set;
    }

    public bool hasLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public void Login(Action<int> cb)
    {
        // Before initialization, a closure that calls Login again with the same callback is
        // queued, and Init runs it once the SDK is ready.
        if (!FB.IsInitialized)
        {
            pendingOperationsBeforeInitFinished.Add(() => Login(cb));
            return ;
        }
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");

        //http://developers.facebook.com/docs/reference/login/#permissions
        FB.LogInWithReadPermissions(permissions, delegate(ILoginResult result)
        {
            // An error is checked first; a result with no error that still leaves the player
            // logged out counts as a cancel, and both cases report -1.
            if (null != result.Error)
            {
                UnityEngine.Debug.LogError("Error Response: " + result.Error);
                cb(-1);
            }
            else if (!FB.IsLoggedIn)
            {
                UnityEngine.Debug.LogWarning("Login cancelled by Player");
                cb(-1);
            }
            else cb(0);
        });
    }

    public void Logout()
    {
        if (!FB.IsInitialized)
        {
            pendingOperationsBeforeInitFinished.Add(() => Logout());
            return;
        }
        FB.LogOut();
    }

    public void GetMyName(Action<string> cb)
    {
        // Fails at once with null and sends no request when there is no session.
        if (!FB.IsLoggedIn)
        {
            cb(null);
            return;
        }
        if (null != myName)
        {
            cb(myName);
            return;
        }
        // With Locale set to zh_CN, the request path becomes "/me?fields=id,name&locale=zh_CN".
        string url = "/me?fields=id,name";
        if (!string.IsNullOrEmpty(Locale))
            url += "&locale=" + Locale;
        FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                UnityEngine.Debug.LogError("api fetch profile err " + result.Error);
                cb(null);
            }
            else
            {
                UnityEngine.Debug.Log("got raw profile " + result.RawResult);
                Dictionary<string, string> dResult = FBUtil.DeserializeJSONProfile(result.RawResult);
                // The name is cached only on success, so after an error myName stays null and the
                // next call asks the API again.
                myName = dResult["name"];
                cb(myName);
            }
        });
    }

    /// <summary>
    /// Coroutine that downloads the image at url and reports the texture, or null if the download
    /// failed.
    /// </summary>
    private IEnumerator fetchPic(string url, Action<Texture2D> cb)
    {
        WWW w = new WWW(url);
        yield return w;
        if(!string.IsNullOrEmpty(w.error))
        {
            UnityEngine.Debug.LogError("fetch pic at " + url + " failed " + w.error);
            cb(null);
        }
        else cb(w.texture);
    }

    /// <summary>
    /// Two stages: a Graph API call resolves the user's picture URL, then fetchPic downloads the
    /// image from that URL.
    /// </summary>
    private void picFetch(string userId, Action<Texture2D> cb)
    {
        string url = FBUtil.GetPictureURL(userId);
        FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
         {
             if (!string.IsNullOrEmpty(result.Error))
             {
                 UnityEngine.Debug.LogError("fetchUrl api call for " + userId + " failed " + result.Error);
                 cb(null);
                 return;
             }
             string PictureUrl = FBUtil.DeserializePictureURLString(result.RawResult);
             // StartCoroutine runs on this MonoBehaviour, so the download depends on this
             // component staying active.
             StartCoroutine(fetchPic(PictureUrl, cb));
         });
    }

    public void GetMyPicture(Action<Texture2D> cb)
    {
        if (!FB.IsLoggedIn)
        {
            cb(null);
            return;
        }
        if (null != myHeadTex)
        {
            cb(myHeadTex);
            return ;
        }
        // Uses the current access token's user id, which is present once FB.IsLoggedIn has passed
        // above.
        picFetch(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, delegate(Texture2D tex)
        {
            if (null != tex) myHeadTex = tex;
            cb(tex);
        });
    }

    void LogQueryCallback(IResult response)
    {

    }

    /// <summary>
    /// Sends the token in the query string; the response goes to LogQueryCallback, whose body does
    /// nothing with it.
    /// </summary>
    public void GetUserRequst()
    {
        string url = "/me/apprequests?access_token=" + Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        UnityEngine.Debug.Log("GetUserRequst /me/apprequests");
        FB.API(url, HttpMethod.GET, LogQueryCallback);
    }

    /// <summary>
    /// Every parameter is optional; cb may be null, and each call to it is guarded.
    /// </summary>
    public void Feed(string link = "", string title = "", string desc = "", string caption = "", object extraArgs = null, Action<bool> cb = null)
    {
        if (!FB.IsLoggedIn)
        {
            if (null != cb) cb(false);
            return ;
        }
        // Only an exactly empty link is replaced, here with the app's games page built from
        // FB.AppId.
        if (link == string.Empty) link = "https://www.facebook.com/games/?app_id=" + FB.AppId;
        FB.FeedShare(
            toId: string.Empty,
            link: new Uri(link),
            linkName: title,
            linkCaption: caption,
            linkDescription: desc,
            picture: null,
            mediaSource: "",
            callback: delegate(IShareResult result)
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    UnityEngine.Debug.LogError("fb.feed err " + result.Error);
                    if (null != cb) cb(false);
                    return;
                }
                UnityEngine.Debug.Log("feed api res " + result.RawResult);
                string fId = FBUtil.DeserializeJSONFeedId(result.RawResult);
                // Reports success only when the share response holds a non-empty feed id.
                if (null != cb) cb(!string.IsNullOrEmpty(fId));
            });
    }

    public void GetMyInvitableFriends(Action<List<DALROVANSocialKitPlayerProfile>> cb)
    {
        if (!FB.IsLoggedIn)
        {
            cb(null);
            return;
        }
        if (null != myInvitableFriends)
        {
            // The caller gets a copy, so changes to the returned list do not touch the cache.
            cb(new List<DALROVANSocialKitPlayerProfile>(myInvitableFriends));
            return;
        }
        // With the limit at 100 and Locale zh_CN this becomes
        // "/me?fields=invitable_friends.limit(100).fields(name,id,picture)&locale=zh_CN".
        string url = "/me?fields=invitable_friends.limit(" + MAX_FRINED_FETCHED.ToString() + ").fields(name,id,picture)";
        if(!string.IsNullOrEmpty(Locale))
            url += "&locale=" + Locale;
        FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
         {
             if (!string.IsNullOrEmpty(result.Error))
             {
                 UnityEngine.Debug.LogError("fetch friend profile err " + result.Error);
                 cb(null);
             }
             else
             {
                 UnityEngine.Debug.Log("friend raw data " + result.RawResult);
                 myInvitableFriends = FBUtil.DeserializeJSONFriends(result.RawResult);
                 cb(new List<DALROVANSocialKitPlayerProfile>(myInvitableFriends));
             }
         });
    }

    /// <summary>
    /// Sends a request to exactly the given tokens, and maxRecipients equals their count; unlike
    /// Login it neither checks nor waits for initialization.
    /// </summary>
    public void SendInvitation(List<string> inviteTokens, Action<int> cb)
    {
        //invite friends from any country
        FB.AppRequest(
           message: INVITE_CONTENT,
           to: inviteTokens.ToArray(),
           excludeIds: null,
           maxRecipients: inviteTokens.Count,
           data: string.Empty,
           title: INVITE_TITLE,
           callback: delegate(IAppRequestResult result)
           {
               if (!string.IsNullOrEmpty(result.Error))
               {
                   UnityEngine.Debug.LogError("send invitation err " + result.Error);
                   cb(-1);
               }
               else
               {
                   UnityEngine.Debug.Log("send invitation raw res " + result.RawResult);
                   cb(0);
               }
           }
        );
    }

    public void InteractiveInvite(Action<int> cb)
    {
        List<object> filter = new List<object>();
        // With to set to null, the player picks recipients in the SDK dialog, which this filter
        // limits to people who do not use the app.
        filter.Add("app_non_users");
        FB.AppRequest(
           message: INVITE_CONTENT,
           to: null,
           filters: filter,
           excludeIds: null,
           maxRecipients: MAX_FRINED_FETCHED,
           data: string.Empty,
           title: INVITE_TITLE,
           callback: delegate(IAppRequestResult result)
           {
               if (!string.IsNullOrEmpty(result.Error))
               {
                   UnityEngine.Debug.LogError("send invitation err " + result.Error);
                   cb(-1);
               }
               else
               {
                   var data = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                   var cancelled = Utilities.parseBoolFromJsonDict(data, "cancelled");
                   // Only an explicit cancelled=true counts as a cancel; a missing or false flag
                   // is treated as a real invitation.
                   if(null != cancelled && true == cancelled.Value)
                   {
                       //user cancel
                       cb(-1);
                       return ;
                   }
                   //actually invited
                   int? maxProfitLOsTime = LocalStorageHelper.GetMiscIntConf("max_invite_times");
                   int? inviteSpins = LocalStorageHelper.GetMiscIntConf("per_invite_spins");
                   // max_invite_times is the remaining rewarded-invite quota: 0 means success with
                   // no reward, and null means no cap is stored.
                   if(null != maxProfitLOsTime && 0 == maxProfitLOsTime.Value)
                   {
                       cb(0);
                       return ;
                   }
                   var toIds = FBUtil.DeserializeRequestToID(result.RawResult);

                   // Each invited id is worth 200 chips, up to the remaining quota.
                   int real = toIds.Count;
                   int recordTime = 5;
                   int coinsAdd = 0;
                   // Example: quota 3 and 5 invited gives recordTime 0 and 600 chips; quota 10 and
                   // 4 invited gives recordTime 6 and 800 chips.
                   if(null != maxProfitLOsTime && real > maxProfitLOsTime.Value)
                   {
                       recordTime = 0;
                       coinsAdd = maxProfitLOsTime.GetValueOrDefault() * 200;
                   }
                   else
                   {
                       // When the quota is null, GetValueOrDefault gives 0, so recordTime goes
                       // negative, but it is never stored because the update below is skipped.
                       recordTime = maxProfitLOsTime.GetValueOrDefault() - real;
                       coinsAdd = real * 200;
                   }
                   if(null != maxProfitLOsTime)
                       LocalStorageHelper.UpdateMiscIntConf("max_invite_times", recordTime);
                   // The chip change is applied even when coinsAdd is 0, while the server sync
                   // happens only for a positive amount.
                   DataStoreAgent.Instance().modifyUserChip(coinsAdd, true);
                   if(coinsAdd > 0)
                       LobbyManager.Instance().SendPurchasedCoins();

                   // Broadcasts the full number invited, not the count capped by the quota.
                   Messenger.Broadcast<int, long>("ach_callback", 0, real);

                   cb(0);
               }
           });
    }

    public void Init(Action<bool> cb)
    {
        // The caller's cb(true) runs before the queued operations are replayed.
        FB.Init(() =>
        {
            cb(true);
            // The queue is swapped for a new list before the loop, so the list being iterated
            // cannot change while the replayed actions run.
            List<Action> pending = pendingOperationsBeforeInitFinished;
            pendingOperationsBeforeInitFinished = new List<Action>();
            foreach (Action op in pending) op();
        });
    }

    public bool hasInited()
    {
        return FB.IsInitialized;
    }

    public string getAccessToken()
    {
        // Returns null when there is no current token, such as before login.
        if (null != Facebook.Unity.AccessToken.CurrentAccessToken)
            return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        return null;
    }

    public string GetMyUid()
    {
        if (null != Facebook.Unity.AccessToken.CurrentAccessToken)
            return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
        return null;
    }

    protected void Awake()
    {
        // Each Awake replaces the singleton reference with this instance.
        _ins = this;
        this.Locale = "zh_CN";
        pendingOperationsBeforeInitFinished = new List<Action>();
    }
}
