using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class WebServiceClient : MonoBehaviour
{
    public const float HTTP_TIMEOUT = 12f;
    public const float HTTP_BINARY_TIMEOUT = 600f;

    private Dictionary<string, List<Action<float>>> gabDownProgressFuncs = new Dictionary<string, List<Action<float>>>();
    private Dictionary<string, Action<string, byte[], Dictionary<string, string>>> gabDownFinishFuncs = new Dictionary<string, Action<string, byte[], Dictionary<string, string>>>();
    private Dictionary<string, bool> gabDownloading = new Dictionary<string, bool>();

    private static WebServiceClient _ins = null;
    public static bool isDownloading;

    public WebServiceClient()
    {
    }

    public static WebServiceClient Instance()
    {
        if (null != _ins)
        {
            return _ins;
        }

        _ins = (WebServiceClient)GameSingleton.GetInstance("WebServiceClient");
        return _ins;
    }

    IEnumerator PostForText_EX(string url,
    Dictionary<string, string> paramDict,
    Dictionary<string, string> reqHeaders,
    float timeout,
    Action<string, string, Dictionary<string, string>> callback)
    {
        HTTP.Request req = new HTTP.Request("POST", url);
        if(paramDict != null)
        {
            foreach(var pair in paramDict)
            {
                req.AddField(pair.Key, pair.Value);
            }
        }

        req.AddHeader("Content-Type", "application/x-www-form-urlencoded");
        req.Send();
        float startTime = Time.time;
        while (!req.isDone && Time.time < startTime + timeout)
            yield return null;
        if (!req.isDone)
            callback("timedout", null, null);
        else if (req.response == null)
        {
            if(req.exception != null)
                Debug.LogWarning("httpException" + req.exception.Message);
            callback("null res", null, null);
        }
        else if (req.response.status != 200)
        {
            Debug.LogWarning("loginFetch status " + req.response.status + " : " + req.response.message);
            Debug.LogWarning("loginFetch content " + req.response.Text);
            callback("bad status " + req.response.message, req.response.Text, null);
        }
        else
        {
            Dictionary<string, string> cookies = new Dictionary<string, string>();
            foreach (string rawNameValuePair in req.response.GetHeaders("Set-Cookie"))
            {
                string main = rawNameValuePair.Split(';')[0].Trim();
                string[] cookiePair = main.Split(new char[] { '=' }, 2);
                if (cookiePair.Length != 2)
                    continue;
                cookies[cookiePair[0]] = cookiePair[1];
            }

            callback(null, req.response.Text, cookies);
        }
    }
          
    IEnumerator PostBinaryForText(string url,
    byte[] body,
    Dictionary<string, string> reqHeaders,
    float timeout,
    Action<string, string, Dictionary<string, string>> callback)
    {
        float startTime = Time.time;
        WWW w = new WWW(url, body, reqHeaders);
        while (!w.isDone && Time.time < startTime + timeout)
            yield return null;
        if (!w.isDone)
            callback("timedout", null, null);
        else if (!string.IsNullOrEmpty(w.error))
            callback(w.error, null, null);
        else
            callback(null, w.text, w.responseHeaders);
        w.Dispose();
    }

    IEnumerator PostForText(string url,
        Dictionary<string, string> paramDict,
        Dictionary<string, string> reqHeaders,
        float timeout,
        Action<string, string, Dictionary<string, string>> callback)
    {
        WWWForm form = new WWWForm();
        if(paramDict != null)
        {
            foreach (var pair in paramDict)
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
        while (!w.isDone && Time.time < startTime + timeout) {
            yield return null;
        }

        if (!w.isDone)
            callback("timedout", null, null);
        else if (!string.IsNullOrEmpty(w.error))
            callback(w.error, null, null);
        else
            callback(null, w.text, w.responseHeaders);
        w.Dispose();
    }

    private string buildHTTPGetURL(string baseURL, Dictionary<string, string> paramDict)
    {
        StringBuilder httpGet = new StringBuilder();
        httpGet.Append(baseURL);
        if (paramDict != null)
        {
            httpGet.Append("?");
            foreach (var pair in paramDict)
            {
                httpGet.Append("&");
                httpGet.Append(pair.Key);
                httpGet.Append("=");
                httpGet.Append(pair.Value);
            }
        }
        return httpGet.ToString();
    }

    IEnumerator GetBinary(string baseURL,
    Dictionary<string, string> paramDict,
    Dictionary<string, string> reqHeaders,
    float timeout,
    Action<float> onProgress,
    Action<string, byte[], Dictionary<string, string>> onFinish)
    {
        string fullURL = buildHTTPGetURL(baseURL, paramDict);
        float startTime = Time.time;
        WWW w;
        if (reqHeaders == null)
            w = new WWW(fullURL);
        else
            w = new WWW(fullURL, null, reqHeaders);
        while (!w.isDone && Time.time < startTime + timeout)
        {
            onProgress(w.progress);
            yield return null;
        }
        if (!w.isDone)
            onFinish("timedout", null, null);
        else if (!string.IsNullOrEmpty(w.error))
            onFinish(w.error, null, null);
        else
            onFinish(null, w.bytes, w.responseHeaders);
        w.Dispose();
    }

    IEnumerator GetForText(string baseURL,
    Dictionary<string, string> paramDict,
    Dictionary<string, string> reqHeaders,
    float timeout,
    Action<string, string, Dictionary<string, string>> callback)
    {
        string fullURL = buildHTTPGetURL(baseURL, paramDict);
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
            callback(w.error, null, null);
        else
            callback(null, w.text, w.responseHeaders);
        w.Dispose();
    }

    //get downloading asset
    IEnumerator GetBinary_gab(string baseURL,
    Dictionary<string, string> paramDict,
    Dictionary<string, string> reqHeaders,
    float timeout,
    string gameId)
    {
        string fullURL = buildHTTPGetURL(baseURL, paramDict);
        float startTime = Time.time;
        WWW w;
        if (reqHeaders == null)
            w = new WWW(fullURL);
        else
            w = new WWW(fullURL, null, reqHeaders);

        float timeoutTmp = timeout;
        while (!w.isDone && Time.time < startTime + timeoutTmp && gabDownFinishFuncs.ContainsKey(gameId))
        {
            if (gabDownProgressFuncs.ContainsKey(gameId))
            {
                foreach (Action<float> onProgress in gabDownProgressFuncs[gameId])
                {
                    onProgress(w.progress);
                }
            }
                
            yield return null;
        }

        isDownloading = false;

        if (!gabDownFinishFuncs.ContainsKey(gameId)) // cancelled: DeleteGameFromQueue has finished it
            Debug.Log("gab download " + gameId + " cancelled");
        else if (!w.isDone)
        {
            try
            {
                Debug.LogError("gab download " + gameId + " (maybe timedout) wwwError :" + w.error);
                gabDownFinishFuncs[gameId]("timedout", null, null);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        else if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogError("gab download " + gameId + " wwwError :" + w.error);
            gabDownFinishFuncs[gameId](w.error, null, null);
        }
        else
            gabDownFinishFuncs[gameId](null, w.bytes, w.responseHeaders);

        if(w != null)
        {
            w.Dispose();
            w = null;
        }
    }

    public LobbyData parseLobbyData(string raw)
    {
        Dictionary<string, System.Object> jsonDict = null;
        try
        {
            jsonDict = Json.Deserialize(raw) as Dictionary<string, System.Object>;
        }
        catch(Exception ex)
        {
            Debug.LogError(ex.Message);
            return null;
        }

        if (jsonDict == null || !jsonDict.ContainsKey("code")) 
            return null;
        int? code = Utilities.parseIntFromJsonDict(jsonDict, "code");
        if (!code.HasValue || code.Value != 0)
            return null;

        jsonDict = jsonDict["data"] as Dictionary<string, System.Object>;
        LobbyData data = new LobbyData();
        if (jsonDict.ContainsKey("bg") && jsonDict["bg"] != null)
            data.bgURL = jsonDict["bg"] as string;

        if(!jsonDict.ContainsKey("free_chip_conf"))
        {
            Debug.LogError("not free chip conf in web lobby data");
            return null;
        }

        FreeChipsConf freeChipsConf = new FreeChipsConf();
        bool hasFree = true;
        var freeChipsDict = jsonDict["free_chip_conf"] as Dictionary<string, System.Object>;
        int? interval_min = Utilities.parseIntFromJsonDict(freeChipsDict, "interval_min");
        if (!interval_min.HasValue) hasFree = false;
        else freeChipsConf.intervalMin = interval_min.Value;
        int? amount = Utilities.parseIntFromJsonDict(freeChipsDict, "amount");
        if (!amount.HasValue) hasFree = false;
        else freeChipsConf.amount = amount.Value;
        if (hasFree) data.freeChipsConf = freeChipsConf;
        else
        {
            Debug.LogError("parse free chips conf from web lobby data failed");
            return null;
        }

        if(!jsonDict.ContainsKey("social_connect_conf"))
        {
            Debug.LogError("not social connect conf in web lobby data");
            return null;
        }

        SocialConnectConf connectConf = new SocialConnectConf();
        bool hasReward = true;
        var rewardDict = jsonDict["social_connect_conf"] as Dictionary<string, object>;
        int? connReward = Utilities.parseIntFromJsonDict(rewardDict, "reward");
        if (!connReward.HasValue) hasReward = false;
        else connectConf.reward = connReward.Value;
        if (hasReward) data.socialConnectConf = connectConf;
        else
        {
            Debug.LogError("parse social connect conf from web lobby data failed");
            return null;
        }

        data.items = new List<LobbyItemData>();
        var layoutList = jsonDict["layout"] as List<object>;
        if(layoutList != null)
        {
            Dictionary<string, System.Object> item;
            LobbyItemData itemData;
            foreach(var itemObj in layoutList)
            {
                item = (Dictionary<string, System.Object>) itemObj;
                if (!item.ContainsKey("id")) continue;
                itemData = new LobbyItemData();
                var itemId = item["id"] as string;
                if ("FB_CONNECT" == itemId) itemData.type = 1;
                else if("FREE_CHIPS" == itemId) itemData.type = 2;
                else if(itemId.StartsWith("s"))
                {
                    itemData.type = 3;
                    itemData.gameId = itemId;
                    int? value;

                    value = Utilities.parseIntFromJsonDict(item, "scene_version");
                    if (!value.HasValue) { continue; }
                    itemData.sceneVersion = value.Value;
                    value = Utilities.parseIntFromJsonDict(item, "data_version");
                    if (!value.HasValue) { continue; }
                    itemData.dataVersion = value.Value;
                    value = Utilities.parseIntFromJsonDict(item, "level");
                    if (!value.HasValue) { continue; }
                    itemData.unlockLevel = value.Value;
                    value = Utilities.parseIntFromJsonDict(item, "minBet");
                    if (!value.HasValue) { continue; }
                    itemData.minBet = value.Value;

                    if (item.ContainsKey("panel"))
                        itemData.panelURL = item["panel"] as string;
                    if (item.ContainsKey("downloadURL"))
                        itemData.downloadURL = item["downloadURL"] as string;
                    value = Utilities.parseIntFromJsonDict(item, "flag");
                    if (value.HasValue)
                        itemData.flag = value.Value;

                    value = Utilities.parseIntFromJsonDict(item, "jackpotPool");
                    if (value.HasValue)
                        itemData.jackpotPool = value.Value;
                }
                data.items.Add(itemData);
            }
        }

        if (jsonDict.ContainsKey("levelConfig"))
        {
            var levelConfigObj = jsonDict["levelConfig"] as List<System.Object>;
            if(levelConfigObj != null)
            {
                data.levelConfig = new List<List<Int64>>();
                List<Int64> singleLevelConfig;
                foreach(var elem in levelConfigObj)
                {
                    var levelList = (List<System.Object>)elem;
                    singleLevelConfig = new List<Int64>();
                    foreach (var config in levelList)
                        singleLevelConfig.Add((Int64)config);
                    data.levelConfig.Add(singleLevelConfig);
                }
            }
        }

        if (jsonDict.ContainsKey("shieldInfo"))
        {
            data.shieldInfoConf = new ShieldInfoConf();
            if (data.shieldInfoConf != null)
                data.shieldInfoConf.LoadFromJSONObj(jsonDict["shieldInfo"] as Dictionary<string, System.Object>);
        }

        if(jsonDict.ContainsKey("game_config"))
        {
            data.lobbyGameConf = new LobbyGameConf();
            if (data.lobbyGameConf != null)
                data.lobbyGameConf.LoadFromJSONObj(jsonDict["game_config"] as Dictionary<string, System.Object>);
        }

        if(jsonDict.ContainsKey("gifts_config"))
        {
            data.giftsConf = new GiftsConf();
            //parse and rebuild gifts config;
            if(data.giftsConf != null)
            {
                
                data.giftsConf.items = new List<GiftItemData>();
                var itemList = jsonDict["gifts_config"] as List<object>;
                foreach(Dictionary<string, System.Object> itemObj in itemList)
                {
                    if (!itemObj.ContainsKey("id")) continue;
                    if (!itemObj.ContainsKey("name")) continue;
                    var newItem = new GiftItemData();
                    newItem.name = itemObj["name"] as string;
                    int? value;
                    value = Utilities.parseIntFromJsonDict(itemObj, "id");
                    if (!value.HasValue) continue;
                    newItem.id = value.Value;
                    if (!itemObj.ContainsKey("sku")) continue;
                    newItem.sku = itemObj["sku"] as string;
                    if (itemObj.ContainsKey("tip"))
                        newItem.tip = itemObj["tip"] as string;
                    if (itemObj.ContainsKey("image"))
                        newItem.image = itemObj["image"] as string;
                    newItem.startTime = string.Empty;
                    if (itemObj.ContainsKey("startTime"))
                        newItem.startTime = itemObj["startTime"] as string;
                    newItem.endTime = string.Empty;
                    if (itemObj.ContainsKey("endTime"))
                        newItem.endTime = itemObj["endTime"] as string;
                    if(itemObj.ContainsKey("bonus"))
                    {
                        var bns = itemObj["bonus"] as List<System.Object>;
                        if(bns != null)
                        {
                            newItem.bonusList = Utilities.parseInt64List(bns);
                        }
                    }
                    
                    newItem.color = 4294902015L;
                    var clr = Utilities.parseInt64FromJsonDict(itemObj, "color");
                    if(clr.HasValue)
                        newItem.color = clr.Value;
                    newItem.maxBuy = 1;
                    var mb = Utilities.parseIntFromJsonDict(itemObj, "maxBuy");
                    if (mb.HasValue)
                        newItem.maxBuy = mb.Value;
                    newItem.debug = 0;
                    var dbg = Utilities.parseIntFromJsonDict(itemObj, "debug");
                    if (dbg.HasValue)
                        newItem.debug = dbg.Value;
                    newItem.icon = 0;
                    var ic = Utilities.parseIntFromJsonDict(itemObj, "icon");
                    if (ic.HasValue)
                        newItem.icon = ic.Value;
                    newItem.countDown = 0;
                    var cd = Utilities.parseIntFromJsonDict(itemObj, "countDown");
                    if (cd.HasValue)
                        newItem.countDown = cd.Value;
                    data.giftsConf.items.Add(newItem);
                }

            }
        }

        return data;
    }

    public void GetLobby(Action<LobbyData> callback)
    {
        string url = URLs.getFullURL("/api/lobby");
        Dictionary<string, string> param = new Dictionary<string, string> { { "ver", "3.0.1" } };

        StartCoroutine(GetForText(url, param, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err) || DataStoreAgent.Instance().ForcePostMode)
            {
                //live GET switch to POST
                Debug.LogWarning("Lobby Instead with POST!!");
                StartCoroutine(PostForText(url, param, null, HTTP_TIMEOUT, delegate (string err2, string text2, Dictionary<string, string> resHeader2)
                {
                    if (!string.IsNullOrEmpty(err2))
                    {
                        Debug.LogError("post get lobby post err->" + err2);
                        callback(null);
                    }
                    else
                    {
                        LobbyData data = parseLobbyData(text2);
                        callback(data);
                    }
                }));
                
            }
            else
            {
                LobbyData data = parseLobbyData(text);
                callback(data);
            }
        }));
    }

    public void GetGameData(string gameId, int ver, Action<byte[]> onFinish)
    {
        string url = URLs.getGameDataURL(gameId, ver);
        StartCoroutine(GetBinary(url, null, null,
        HTTP_BINARY_TIMEOUT,
            delegate (float p) { },
            delegate (string err, byte[] content, Dictionary<string, string> resHeaders)
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.LogError("get game data err");
                    onFinish(null);
                }
                else if (content == null)
                {
                    Debug.LogError("got game data null");
                    onFinish(null);
                }
                else
                    onFinish(content);
            }));
    }

    public string isDownloadingGab()
    {
        foreach(var pair in this.gabDownloading)
        {
            return pair.Key;
        }
        return null;
    }

    public bool IsDownloadingGAB(string gameId)
    {
        if (gabDownloading.ContainsKey(gameId))
            return true;
        return false;
    }

    public void DeleteGameFromQueue(string gameId)
    {
        if (gabDownFinishFuncs.ContainsKey(gameId))
            gabDownFinishFuncs[gameId]("cancel", null, null);
    }

    public void GetGameAssetBundle(string gameId, int ver, string url, List<Action<float>>listOnProgress, Action<byte[]> onFinish)
    {
        string fullURL = (url != null) ? url : URLs.getGameAssetBundleURL(gameId, ver);

        gabDownFinishFuncs[gameId] = delegate (string err, byte[] content, Dictionary<string, string> resHeaders)
        {
            this.gabDownloading.Remove(gameId);
            this.gabDownFinishFuncs.Remove(gameId);
            if (err == "cancel") // the tile has reset itself (LobbyItemSlot.OnDoubleClick)
                return;
            if (!string.IsNullOrEmpty(err))
            {
                foreach (var onProgress in listOnProgress)
                    onProgress(0);
                onFinish(null);
            }
            else if (content == null)
            {
                foreach (var onProgress in listOnProgress)
                    onProgress(0);
                Debug.LogError("got gab null");
                onFinish(null);
            }
            else
            {
                foreach (var onProgress in listOnProgress)
                    onProgress(1.0f);
                onFinish(content);
            }
        };

        this.gabDownProgressFuncs[gameId] = listOnProgress;

        isDownloading = true;
        if (!this.gabDownloading.ContainsKey(gameId))
        {
            StartCoroutine(GetBinary_gab(fullURL, null, null,
            HTTP_BINARY_TIMEOUT, gameId));

            this.gabDownloading[gameId] = true;
        }
    }

    public static bool parseAPIResult(string json, out int retcode, out string message, out object dataObj)
    {
        retcode = -1;
        message = null;
        dataObj = null;
        var jsonDict = Json.Deserialize(json) as Dictionary<string, System.Object>;
        if (jsonDict == null) return false;
        var code = Utilities.parseIntFromJsonDict(jsonDict, "code");
        if (!code.HasValue)
            return false;
        retcode = code.Value;
        if (retcode != 0)
        {
            if (jsonDict.ContainsKey("message")) message = jsonDict["message"] as string;
            return true;
        }

        if(jsonDict.ContainsKey("data"))
            dataObj = jsonDict["data"];
        return true;
    }

    public class VersionCheckRes
    {
        public bool needPrompt;//no need, no have
        //if need below
        public string newVer;
        public string prompt;
        public bool isForce;
        public string uri;
    }

    VersionCheckRes parseVerCheckResFromHTTPResponse(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        if(retcode != 0)
        {
            Debug.LogError("vercheck failed code " + retcode + " msg " + errMessage);
            return null;
        }

        var data = retObj as Dictionary<string, System.Object>;
        if(data == null)
        {
            var ret = new VersionCheckRes();
            ret.needPrompt = false;
            return ret;
        }

        if (!data.ContainsKey("newVer")) return null;
        var newVer = data["newVer"] as string;
        if (!data.ContainsKey("prompt")) return null;
        var prompt = data["prompt"] as string;
        var forceNull = Utilities.parseBoolFromJsonDict(data, "force");
        if (!forceNull.HasValue) return null;
        if (!data.ContainsKey("uri")) return null;
        var uri = data["uri"] as string;

        var ret1 = new VersionCheckRes();
        ret1.needPrompt = true;
        ret1.newVer = newVer;
        ret1.prompt = prompt;
        ret1.isForce = forceNull.Value;
        ret1.uri = uri;
        return ret1;
    }

    public void VersionCheck(Action<VersionCheckRes> callback)
    {
        string deviceType;
        string channelId;
        string platformId;
        string currentVer;

        deviceType = "demo";
        channelId = "0"
            ;
        platformId = "0";
        
        currentVer = "3.0.1";

#if UNITY_EDITOR
        if (AppConfig.DEFAULT.BUILD_TO_WEBPLAYER)
        {
            deviceType = "webplayer";
        }
        else
        {
            deviceType = "backup";
        }
#elif UNITY_IPHONE
        deviceType = "backup";
#else
        deviceType = "android";
        channelId = Utilities.getAndroidMetaData("channel_id");
        platformId = Utilities.getAndroidMetaData("platform_id");
#endif

        string url = URLs.getFullURL("/api/version/check");
        var param = new Dictionary<string, string>();
        param["deviceType"] = deviceType;
        param["channelId"] = channelId;
        param["platformId"] = platformId;
        param["currentVer"] = currentVer;

        StartCoroutine(PostForText(url, param, null, HTTP_TIMEOUT, delegate (string err, string content, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("check ver POST err " + err + " text " + content);
                callback(null);
            }
            else if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("got null res check version");
                callback(null);
            }
            else
            {
                var ret = parseVerCheckResFromHTTPResponse(content);
                callback(ret);
            }
        }));
    }

    public class LoginRes
    {
        public int retcode = 0;
        public string errMessage = null;
        public string uid = null;
        public string skey = null;
        public UserData userData = null;
        public int? loginStreakDay = null;
        public bool isNewUser = false;
        public int vipPoints = 0;
    }

    LoginRes parseLoginResFromHTTPResponse(string json, Dictionary<string, string> headers)
    {
        var ret = new LoginRes();
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        ret.retcode = retcode;
        if (retcode != 0)
        {
            Debug.LogError("login failed code " + retcode + " msg " + errMessage);
            ret.errMessage = errMessage;
            return ret;
        }

        ret.userData = new UserData();

        if (headers == null) return null;
        if (!headers.ContainsKey("uid") || !headers.ContainsKey("skey"))
            return null;
        ret.uid = headers["uid"];
        ret.skey = headers["skey"];
        ret.userData.id = ret.uid;

        var jsonDict = retObj as Dictionary<string, System.Object>;
        if (jsonDict == null)
        {
            Debug.LogError("login data null");
            return null;
        }

        if(jsonDict.ContainsKey("achievements"))
        {
            var achies = jsonDict ["achievements"] as List<System.Object>;
            GameAchievement.Instance.InitUserAchieves(achies);
        }

        if(jsonDict.ContainsKey("vipPoints"))
            ret.vipPoints = Int32.Parse (jsonDict["vipPoints"].ToString());
        else
            ret.vipPoints = 0;

        VipLogic.Instance.VipPoint = ret.vipPoints;

        if(jsonDict.ContainsKey("inbox"))
        {
			var gifts = jsonDict ["inbox"] as List<System.Object>;
            MessageManager.Instance()._listMessageData = gifts;

            if (gifts != null)
                MessageManager.Instance().ProcessDALROVANMessage(gifts, true);
        }

        if (jsonDict.ContainsKey("inviteCode"))
            DataStoreAgent.Instance().inviteCode = jsonDict["inviteCode"].ToString();

        if (jsonDict.ContainsKey("inviteBy"))
            DataStoreAgent.Instance().inviteBy = jsonDict["inviteBy"].ToString();
        
        int inviteByTmp = 0;
        int.TryParse(DataStoreAgent.Instance().inviteBy, out inviteByTmp);
        if (inviteByTmp <= 1000)
            DataStoreAgent.Instance().inviteBy = MessageManager.Instance().GetInvititionCode();

        if (jsonDict.ContainsKey("shortId"))
            ret.userData.shortId = jsonDict["shortId"].ToString();

        int? chips = Utilities.parseIntFromJsonDict(jsonDict, "chips");
        if (!chips.HasValue)
        {
            Debug.LogError("no chips in login");
            return null;
        }
        ret.userData.chips = chips.Value;

        int? exp = Utilities.parseIntFromJsonDict(jsonDict, "exp");
        if (!exp.HasValue)
        {
            Debug.LogError("no exp in login");
            return null;
        }
        ret.userData.exp = exp.Value;

        if (!jsonDict.ContainsKey("lastClaimFreeTime"))
        {
            Debug.LogError("no claim time in login");
            return null;
        }
        try
        {
            ret.userData.lastClaimFreeTime = DateTime.Parse(jsonDict["lastClaimFreeTime"] as string);
        }
        catch (Exception ex)
        {
            Debug.LogError("parse failed :claim time in login " + ex.Message);
            return null;
        }
        if (jsonDict.ContainsKey("shieldTime") && jsonDict["shieldTime"] != null)
        {
            try
            {
                ret.userData.shieldTime = DateTime.Parse(jsonDict["shieldTime"] as string);
            }
            catch (Exception ex)
            {
                Debug.LogError("parse failed: shieldtime in login " + ex.Message);
            }
        }

        if (jsonDict.ContainsKey("extraConf"))
            ret.userData.extraConf = jsonDict["extraConf"] as Dictionary<string, System.Object>;

        ret.loginStreakDay = Utilities.parseIntFromJsonDict(jsonDict, "loginStreakDay");

        bool? newUser = Utilities.parseBoolFromJsonDict(jsonDict, "isNewUser");
        if(newUser.HasValue && newUser.Value)
        {
            ret.isNewUser = true;
        }

        if (jsonDict.ContainsKey("name"))
            DataStoreAgent.Instance().name = jsonDict["name"].ToString();

        if (jsonDict.ContainsKey("gender"))
            DataStoreAgent.Instance().gender = jsonDict["gender"].ToString();

        if (jsonDict.ContainsKey("age"))
        {
            int? ageTmp = Utilities.parseIntFromJsonDict(jsonDict, "age");
            if(ageTmp.HasValue)
                DataStoreAgent.Instance().userAge = ageTmp.Value;
        }

        if (jsonDict.ContainsKey("picID"))
        {
            int? idTmp = Utilities.parseIntFromJsonDict(jsonDict, "picID");
            if(idTmp.HasValue)
                DataStoreAgent.Instance().userPicID = idTmp.Value;
        }
        return ret;
    }

    public void Login(string fbId, string fbToken, bool isHuman, Action<LoginRes> callback)
    {
        string deviceType;
        string deviceId;
        string deviceModel;
        string deviceName;

        deviceType = "demo";
        deviceId = SystemInfo.deviceUniqueIdentifier;
        deviceModel = SystemInfo.deviceModel;
        deviceName = deviceModel;

#if UNITY_EDITOR
        if (AppConfig.DEFAULT.BUILD_TO_WEBPLAYER)
        {
            deviceType = "webplayer";
        }
        else
        {
            deviceType = "backup";
        }
#elif UNITY_IPHONE
        deviceType = "backup";
#else
        deviceType = "android";
#endif

        var param = new Dictionary<string, string>();
        if (isHuman) param["isHuman"] = "1";
        var tz = TimeZone.CurrentTimeZone;
        var tzInterval = tz.GetUtcOffset(DateTime.Now);
        param["ver"] = "3.0.1";
        param["deviceType"] = deviceType;
        param["deviceId"] = deviceId;
        param["deviceModel"] = deviceModel;
        param["deviceName"] = deviceName;
        param["utcOffset"] = tzInterval.ToString();
        if (!string.IsNullOrEmpty(fbId) && !string.IsNullOrEmpty(fbToken))
        {
            param["fbId"] = fbId;
            param["fbToken"] = fbToken;
        }

        var url = URLs.getFullURL("/api/user/login");
        Debug.Log("deviceId : " + deviceId + " url: " + url);

        StartCoroutine(PostForText_EX(url, param, null, HTTP_TIMEOUT, delegate (string err, string content, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("login POST err " + err + " " + content);
                callback(parseLoginResFromHTTPResponse(content, resHeader));
            }
            else if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("got null res login");
                callback(null);
            }
            else
            {
                var ret = parseLoginResFromHTTPResponse(content, resHeader);

                callback(ret);
            }
        }));
    }

    ShopData processShopData(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        if(retcode != 0)
        {
            Debug.LogError("shop data failed code " + retcode + " msg " + errMessage);
            return null;
        }

        var data = retObj as Dictionary<string, System.Object>;
        if(data == null)
        {
            Debug.LogError("shop data null");
            return null;
        }

        var ret = new ShopData();
        if (!ret.LoadFromJSONObj(data)) return null;
        return ret;
    }

    //for chips, exp

    public class UpdateChipExpResStatus
    {
        public const int FAILED = -1;
        public const int SUCC = 0;
    }

    public class UpdateChipExpRes
    {
        public int status;
        public long newChip;
        public long newExp;
    }

    public class ClaimFreeResult
    {
        public bool succ;
        public long newChips;
    }

    UpdateChipExpRes parseUpdateResFromHTTPResponse(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        if(retcode != 0)
        {
            Debug.LogError("update chips data failed code " + retcode + " msg " + errMessage);
            return null;
        }

        if(retObj == null)
        {
            Debug.LogError("no data in update result");
            return null;
        }

        var ret = new UpdateChipExpRes();
        ret.status = UpdateChipExpResStatus.SUCC;
        var dat = retObj as Dictionary<string, System.Object>;
        var chipN = Utilities.parseInt64FromJsonDict(dat, "chips");
        if (chipN.HasValue)
            ret.newChip = chipN.Value;
        else
        {
            Debug.LogError("parse chip from update res failed " + json);
            return null;
        }
        var expN = Utilities.parseInt64FromJsonDict(dat, "exp");
        if (expN.HasValue)
            ret.newExp = expN.Value;
        else
        {
            Debug.LogError("parse exp from update res failed " + json);
            return null;
        }
        return ret;
    }
    
    string encUpdateData(string plain, string key)
    {
        byte[] bufPlain = Utilities.GetUTF8Buffer(plain);
        byte[] bufkey = Utilities.GetUTF8Buffer(key);
        byte[] encbuf = new byte[bufPlain.Length];
        for(int i = 0; i < bufPlain.Length; ++i)
        {
            if(key.Length == 0)
            {
                Debug.LogError("encUpdateData key is empty!");
                return string.Empty;
            }
            encbuf[i] = (byte)((int)bufPlain[i] ^ (int)bufkey[i % bufkey.Length]);
        }

        return BitConverter.ToString(encbuf).Replace("-", string.Empty).ToLower();
    }

    public void UpdateChipExp(string uid, string skey, string plain, Action<UpdateChipExpRes> callback)
    {
        if (uid == string.Empty || skey == string.Empty)
        {
            callback(null);
            return;
        }

        var url = URLs.getFullURL("/api/user/update");
        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + uid + "; skey=" + skey);
        var formSent = encUpdateData(plain, skey);
        var param = new Dictionary<string, string> { {"data", formSent }};

        StartCoroutine(PostForText(url, param, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
                callback(null);
            else
            {
                var ret = parseUpdateResFromHTTPResponse(text);
                callback(ret);
            }
        }));
    }

    public void FetchShop(Action<ShopData> callback)
    {
        string url = URLs.getFullURL("/api/shop");
        StartCoroutine(GetForText(url, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("get shop err " + err);
                callback(null);
            }
            else
            {
                var ret = processShopData(text);
                callback(ret);
            }
        }));
    }

    //deprecated
    public void FetchMessage(Action<MessageData> callback)
    {
    }

    ClaimFreeResult parseClaimResFromHTTPResponse(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        if(retcode != 0)
        {
            Debug.LogError("claim free data failed code " + retcode + " msg " + errMessage);
            return null;
        }

        if(retObj == null)
        {
            Debug.LogError("no data in claim result");
            return null;
        }

        var ret = new ClaimFreeResult();
        ret.succ = true;
        var dat = retObj as Dictionary<string, System.Object>;
        var chipN = Utilities.parseInt64FromJsonDict(dat, "chips");
        if (chipN.HasValue)
            ret.newChips = chipN.Value;
        else
        {
            Debug.LogError("parse chip from claim res failed " + json);
            return null;
        }
        return ret;
    }

    public void ClaimFree(string uid, string skey, Action<ClaimFreeResult> callback)
    {
        string url = URLs.getFullURL("/api/chips/getfree");
        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + uid + "; skey=" + skey);
        var param = new Dictionary<string, string> { { "k", "v" } };

        StartCoroutine(PostForText(url, param, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("claim free err " + err);
                callback(null);
            }
            else
            {
                var ret = parseClaimResFromHTTPResponse(text);
                callback(ret);
            }
        }));
    }


    public class ConnectResult
    {
        public int retcode;
        public string message;
    }

    ConnectResult parseConnectResFromHTTPResponse(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        var ret = new ConnectResult();
        ret.retcode = retcode;
        if (retcode != 0)
        {
            Debug.LogError("connect fb failed code " + retcode + " msg " + errMessage);
            ret.message = errMessage;
            return ret;
        }
        return ret;
    }

    public void ConnectSocial(string uid, string skey, string fbId, string fbToken, Action<ConnectResult> callback)
    {
        string url = URLs.getFullURL("/api/user/connect");
        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + uid + "; skey=" + skey);
        var param = new Dictionary<string, string> {
            { "fbId", fbId },
            { "fbToken", fbToken}
        };
        
        StartCoroutine(PostForText(url, param, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("connectsocial err " + err);
                if (text == null)
                {
                    callback(null);
                }
                else
                {
                    Debug.LogError("connectsocial err content " + text);
                    ConnectResult ret = parseConnectResFromHTTPResponse(text);
                    callback(ret);
                }
            }
            else
            {
                ConnectResult ret = parseConnectResFromHTTPResponse(text);
                callback(ret);
            }
        }));
    }

    public class GetPromoRes
    {
        public int retcode;
        public PromoItemData item;
    }

    GetPromoRes parsePromoItemDataFromHTTPRes(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj))
            return null;
        var ret = new GetPromoRes();
        if(retcode != 0)
        {
            Debug.LogError("promo item data failed code " + retcode + " msg " + errMessage);
            ret.retcode = retcode;
            return ret;
        }

        var jsonDict = retObj as Dictionary<string, System.Object>;
        if(jsonDict == null)
        {
            Debug.LogError("promo data null");
            return ret;
        }

        var promoData = new PromoItemData();
        if (!promoData.LoadFromJSONObj(jsonDict)) return ret;
        ret.item = promoData;
        return ret;
    }

    public void GetPromo(string reason, string uid, string skey, Action<GetPromoRes> callback)
    {
        string url = URLs.getFullURL("/api/shop/special/") + reason;
        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + uid + "; skey=" + skey);
        
        StartCoroutine(GetForText(url, null, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("get promo err " + err + " text: " + text);
                callback(null);
            }
            else
            {
                var ret = parsePromoItemDataFromHTTPRes(text);
                callback(ret);
            }
        }));
    }

    public void SendPayVerifyAndroid(string uid, string purchaseData, string signature, Action<bool> callback)
    {
        string url = URLs.getFullURL("/api/shop/verify");
        var param = new Dictionary<string, string> { 
            { "signature", signature },
            { "purchase", purchaseData },
            { "type", "2" },
            { "uid", uid }
        };

        StartCoroutine(PostForText(url, param, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("send pay verify err " + err);
                callback(false);
            }
            else
                callback(isPayVerifySucceeded(text));
        }));
    }

    public void SendPayVerifyIOS(string uid, string recipet, Action<bool> callback)
    {
        string url = URLs.getFullURL("/api/shop/verify");
        var param = new Dictionary<string, string> { 
            { "signature", string.Empty },
            { "purchase", recipet },
            { "type", "1" },
            { "uid", uid }
        };
        
        StartCoroutine(PostForText(url, param, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if(!string.IsNullOrEmpty(err))
            {
                Debug.LogError("send pay verify err " + err);
                callback(false);
            }
            else
                callback(isPayVerifySucceeded(text));
        }));
    }

    private bool isPayVerifySucceeded(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (string.IsNullOrEmpty(json) || !parseAPIResult(json, out retcode, out errMessage, out retObj))
        {
            Debug.LogError("pay verify result parse failed");
            return false;
        }
        if (retcode != 0)
        {
            Debug.LogError("pay verify failed code " + retcode + " msg " + errMessage);
            return false;
        }
        return true;
    }

    public void SendReport(string type, string data, Action<bool> callback)
    {
        string url = URLs.getFullURL("/api/report");
        var param = new Dictionary<string, string> {
            { "type", type },
            { "data", data }
        };

        StartCoroutine(PostForText(url, param, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("send report err " + err);
                callback(false);
            }
            else
                callback(true);
        }));
    }

    class FBPayClaimResult
    {
        public int result;
    }
    FBPayClaimResult parseFBPayClaimResult(string json)
    {
        int retcode;
        string errMessage;
        System.Object retObj;
        if (!parseAPIResult(json, out retcode, out errMessage, out retObj)) return null;
        if (retcode != 0)
        {
            Debug.LogError("claim fbpay data failed code " + retcode + " msg " + errMessage);
            return null;
        }

        if (retObj == null)
        {
            Debug.LogError("no data in claim result");
            return null;
        }

        var ret = new FBPayClaimResult();
        ret.result = 0;
        var dat = retObj as Dictionary<string, System.Object>;
        var resN = Utilities.parseIntFromJsonDict(dat, "result");
        if (resN.HasValue)
            ret.result = resN.Value;
        else
        {
            Debug.LogError("parse result from claim fbpay res failed " + json);
            return null;
        }
        return ret;
    }

    //callback(-100) --> Failed
    //callback(-200) --> retcode failed
    public void ClaimFBPayStatus(string uid, string skey, long payId, Action<int> callback)
    {
        string url = URLs.getFullURL("/api/shop/checkclaimfbpay") + "/" + payId;
        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + uid + "; skey=" + skey);

        StartCoroutine(GetForText(url, null, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogWarning("claim fb pay err" + err);
                callback(-100);
            }
            else
            {
                var ret = parseFBPayClaimResult(text);
                if (ret == null)
                {
                    Debug.LogWarning("claim fb pay result parse null");
                    callback(-200);
                }
                else
                    callback(ret.result);
            }
        }));
    }

	public void SendUserAnalysisToServer(string paraStrs)
	{
		Dictionary<string,string> postinfo = new Dictionary<string, string>();
		postinfo.Clear();
		postinfo.Add("data",paraStrs);
		WebServiceClient.Instance().UploadUserData(postinfo,delegate(bool succ) {
		});

	}

    public void UploadUserData(Dictionary<string, string> reqParams, Action<bool> callback)
    {
        var url = URLs.getFullURL("/api/user/logstat");
        var userId = DataStoreAgent.Instance().Uid;
        var userSkey = DataStoreAgent.Instance().Skey;

        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + userId + "; skey=" + userSkey);

        StartCoroutine(PostForText(url, reqParams, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogWarning("UploadUserData err " + err);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }));
    }

    public void UpdateAchieve(string ver, Action<bool, string> callback)
    {
        var url = URLs.getFullURL("/api/achievement?clientVer=");
        url = url + ver;
        StartCoroutine(GetForText(url, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("UpdateAchieve err " + err);
                callback(false, err);
            }
            else
            {
                callback(true, text);
            }
        }));
    }

    public void UploadUserAchievement(Dictionary<string, string> reqParams, Action<bool> callback)
    {
        var url = URLs.getFullURL("/api/user/updach");
        var userId = DataStoreAgent.Instance().Uid;
        var userSkey = DataStoreAgent.Instance().Skey;

        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + userId + "; skey=" + userSkey);
        
        StartCoroutine(PostForText(url, reqParams, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("UploadUserAchievement err " + err);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }));
    }

    public void UploadUserVipPts(int vipPts, Action<bool> callback)
    {
        var reqParams = new Dictionary<string, string>();
        reqParams.Add("pts", vipPts.ToString());
        var url = URLs.getFullURL("/api/user/updvip");
        var userId = DataStoreAgent.Instance().Uid;
        var userSkey = DataStoreAgent.Instance().Skey;

        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + userId + "; skey=" + userSkey);
        
        StartCoroutine(PostForText(url, reqParams, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("UploadUserVipPts err " + err);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }));
    }

    public void UpdateVipConfig(string ver, Action<bool, string> callback)
    {
        var url = URLs.getFullURL("/api/vipconf?clientVer=");
        url = url + ver;
        StartCoroutine(GetForText(url, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("UpdateVipConfig err " + err);
                callback(false, err);
            }
            else
            {
                callback(true, text);
            }
        }));
    }

	public void CheckInviteCode(Dictionary<string, string> reqParams, Action<bool> callback)
	{
		var url = URLs.getFullURL("/api/user/chkinv");
		var userId = DataStoreAgent.Instance().Uid;
		var userSkey = DataStoreAgent.Instance().Skey;
		
		var headers = new Dictionary<string, string>();
		headers.Add("Cookie", "uid=" + userId + "; skey=" + userSkey);
		StartCoroutine(PostForText(url, reqParams, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
		                                   {
			if (!string.IsNullOrEmpty(err))
			{
				Debug.LogError("send report err " + err);
				callback(false);
			}
			else
				callback(true);
		}));

	}
    /// <summary>
    /// Gets the purchase cfg.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetPurchaseCfg(Action<bool, string> callback)
	{
		var url = URLs.getFullURL("/api/task_purchase_cfg");
		
		StartCoroutine(GetForText(url, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
		                          {
			if (!string.IsNullOrEmpty(err))
			{
				Debug.LogError("get lobby err " + err);
				callback(false, err);
			}
			else
			{
				callback(true, text);
			}
		}));
	
	}

    public void PostHttpRequest(Dictionary<string, string> reqParams, string strUrl, Action<bool, string> callback)
    {
        var url = URLs.getFullURL(strUrl);
        var userId = DataStoreAgent.Instance().Uid;
        var userSkey = DataStoreAgent.Instance().Skey;

        var headers = new Dictionary<string, string>();
        headers.Add("Cookie", "uid=" + userId + "; skey=" + userSkey);

        StartCoroutine(PostForText(url, reqParams, headers, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError("get lobby err " + err);
                callback(false, err);
            }
            else
            {
                callback(true, text);
            }
        }));

    }

    /// <summary>
    /// Gets the daily7 config.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetDaily7Config(Action<bool, string> callback)
	{
		var url = URLs.getFullURL("/api/daily7");
		StartCoroutine(GetForText(url, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
		                          {
			if (!string.IsNullOrEmpty(err))
			{
				Debug.LogError("GetDaily7Config err " + err);
				callback(false, err);
			}
			else
			{
				callback(true, text);
			}
		}));
	}

    /// <summary>
    /// Gets the rank data by URL.
    /// </summary>
    /// <param name="ver">Ver.</param>
    /// <param name="url">URL.</param>
    /// <param name="callback">Callback.</param>
    public void GetRankDataByUrl(string ver, string url, Action<bool, string> callback)
    {
        var fullURL = url + ver;
        StartCoroutine(GetForText(fullURL, null, null, HTTP_TIMEOUT, delegate (string err, string text, Dictionary<string, string> resHeader)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogWarning("GetRankDataByUrl err: " + err);
                callback(false, err);
            }
            else
            {
                var jsonDict = Json.Deserialize(text) as Dictionary<string, System.Object>;
                if (jsonDict == null) { callback(false, text); return; }
                var ret = Json.Serialize(jsonDict["data"]);
                if (!string.Equals (ret, "{}"))
                    callback(true, ret);
                else
                    callback(true, null);
            }
        }));

    }

    /// <summary>
    /// Sets the user profile.
    /// </summary>
    /// <param name="picID">Pic I.</param>
    /// <param name="name">Name.</param>
    /// <param name="age">Age.</param>
    /// <param name="gender">Gender.</param>
    /// <param name="callback">Callback</param>
    public void SetUserProfile(int picID, string name, string age, string gender, Action<bool> callback)
    {
        var data = new Dictionary<string, string>();
        data.Add("picID", picID.ToString());
        data.Add("userName", name);
        data.Add("age", age);
        data.Add("gender", gender);

        PostHttpRequest(data, "/api/user/setprofile", delegate (bool isSucess , string result) 
            {
                Debug.Log("SetUserProfile succ: " + isSucess + " result: " + result);

                if (isSucess)
                {
                    var jsonDict = Json.Deserialize(result) as Dictionary<string, System.Object>;
                    var ret = Json.Serialize(jsonDict["code"]);
                    if (!string.Equals (ret, "{}"))
                    {
                        callback(string.Equals (ret, "0"));
                    }
                }
                
            });
    }
}
