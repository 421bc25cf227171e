/*
 * Each start-up step runs as the callback of the one before, so it starts only after the previous
 * one has answered. A failure stops the chain in Fail, which shows the message and a retry button
 * that reloads this scene. The progress bar moves through 10%, 30%, 60% and 100% as the steps
 * finish. _isNewUser carries the login's flag into GetLobby, where it decides whether the
 * free-spin count is passed on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// the first scene: kept objects, server setting, version check, login, socket, lobby data, then the Lobby scene
public class LoadingSceneCtrl : MonoBehaviour
{
    public UI2DSprite _progress = null;
    public UILabel _progressLabel = null;
    public GameObject _retry = null;

    bool _isNewUser;

    void Start()
    {
        DataStoreAgent.Instance();
        // The monitor is made only once: after a retry ExceptionMon.main is already set, so a
        // second one isn't added.
        if (ExceptionMon.main == null)
            new GameObject("ExceptionMon").AddComponent<ExceptionMon>().SetupExceptionHandling();
        MessengerHelper helper = MessengerHelper.main;
        DALROVANSocialKitFacebook.Inst().Init(ok => { });

        // The address is read from Config/server only while it is unset, so a retry keeps it; the
        // JSON must hold the host, port and web keys, or the indexer throws KeyNotFoundException.
        if (HitMillionsCasinoSDK._serverIP == null)
        {
            var conf = MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("Config/server").text) as Dictionary<string, object>;
            HitMillionsCasinoSDK._serverIP = conf["host"] as string;
            // Convert.ToInt32 is used because MiniJSON returns numbers as long or double, which a
            // direct cast from object would reject.
            HitMillionsCasinoSDK._port = Convert.ToInt32(conf["port"]);
            URLs.URL_PREFIX = conf["web"] as string;
        }
        SetProgress(0.1f);

        WebServiceClient.Instance().VersionCheck((WebServiceClient.VersionCheckRes ver) =>
        {
            if (ver == null)
            {
                Fail("Version check failed");
                return;
            }
            // A forced update shows the dialog and stops here; an optional one shows it and
            // carries on loading.
            if (ver.needPrompt)
            {
                Utilities.BringVersionCheckDlg(ver.newVer, ver.prompt, ver.isForce, ver.uri);
                if (ver.isForce) return;
            }
            SetProgress(0.3f);
            // The VIP config is cached first, then the purchase config, then Login runs; each
            // Cache calls next whether or not its fetch worked.
            Cache(VipLogic.VIP_FILE_NAME, cb => WebServiceClient.Instance().UpdateVipConfig("0", cb),
                () => Cache(SalesPromotionLogic.SALES7_FILE_NAME, WebServiceClient.Instance().GetPurchaseCfg, Login));
        });
    }

    // VipLogic and SalesPromotionLogic read their cached config before they fetch it: the first start fetches and caches it first
    void Cache(string file, Action<Action<bool, string>> fetch, Action next)
    {
        // Any cached copy, however old, skips the fetch.
        if (LocalStorageHelper.GetConf(file) != null)
        {
            next();
            return;
        }
        fetch((bool ok, string text) =>
        {
            var res = ok ? MiniJSON.Json.Deserialize(text) as Dictionary<string, object> : null;
            // Only the data member is stored, re-serialized. A failed fetch, a reply that isn't an
            // object or an empty data object leaves "{}", and then nothing is written, so the next
            // start tries again.
            string data = res != null && res.ContainsKey("data") ? MiniJSON.Json.Serialize(res["data"]) : "{}";
            if (data != "{}")
                LocalStorageHelper.UpdateConfToFile(file, data);
            next();
        });
    }

    void Login()
    {
        string fbId = null, fbToken = null;
        // The last Facebook login is reused only when the stored flag is 1; a missing flag counts
        // as 0, and login goes ahead with a null id and token.
        if (LocalStorageHelper.GetMiscIntConf("last_user_use_fb").GetValueOrDefault() == 1)
        {
            fbId = LocalStorageHelper.GetMiscStringConf("last_user_fbid");
            fbToken = LocalStorageHelper.GetMiscStringConf("last_user_fbtoken");
        }
        WebServiceClient.Instance().Login(fbId, fbToken, true, (WebServiceClient.LoginRes res) =>
        {
            // A null reply or a nonzero retcode fails, and errMessage is shown when it is present.
            if (res == null || res.retcode != 0)
            {
                Fail(res == null || res.errMessage == null ? "Login failed" : res.errMessage);
                return;
            }
            DataStoreAgent ds = DataStoreAgent.Instance();
            ds.Uid = res.uid;
            ds.Skey = res.skey;
            ds.LoginStreakDay = res.loginStreakDay;
            ds.shortID = res.userData.shortId;
            ds.UpdateUserData(res.userData);
            ds.ClearCurUserCachedData();
            _isNewUser = res.isNewUser;
            if (_isNewUser)
                LocalStorageHelper.UpdateMiscIntConf("new_user_coins", (int)res.userData.chips);

            HitMillionsCasinoSDK.InitUserInfo(res.uid, res.skey, ds.inviteCode, ds.inviteBy, res.loginStreakDay.GetValueOrDefault());
            // Init runs only while _isInitSocket is false, so a retry that gets here again skips
            // it but still calls SendVerifyReq.
            if (!HitMillionsCasinoSDK._isInitSocket)
                HitMillionsCasinoSDK.Init();
            HitMillionsCasinoSDK.SendVerifyReq();
            SetProgress(0.6f);
            GetLobby();
        });
    }

    void GetLobby()
    {
        WebServiceClient.Instance().GetLobby((LobbyData ld) =>
        {
            if (ld == null)
            {
                Fail("Lobby loading failed");
                return;
            }
            DataStoreAgent.Instance().UpdateLobbyData(ld);
            if (_isNewUser)
                DataStoreAgent.Instance().SetInterSceneParamInt("new_user_free_cnt", ld.lobbyGameConf.newUserFreeSpin);
            // GameManager.Instance is read before the level check. GameManager.Initialize fills
            // DataManager's delegates, and with initLevelConfig null LevelDataList comes back
            // empty and the check below fails.
            DALROVAN.Data.GameManager manager = DALROVAN.Data.GameManager.Instance;
            // The table is also empty when initLevelConfig returns false, because LevelDataList
            // then clears its rows.
            if (DALROVAN.Data.DataManager.Instance.LevelDataList.Count == 0)
            {
                Fail("No level table");
                return;
            }
            SetProgress(1f);
            // Shop and promotion data load in the background with callbacks that ignore the
            // result; only fetchPromo's callback moves on, loading Lobby whatever ok is.
            PurchaseManager.Instance().GetShopDataWithPrice((ShopData shop) => { });
            SalesPromotionLogic.Instance.GetPurchaseCfg((bool ok) => { });
            DataStoreAgent.Instance().fetchPromo("login", (bool ok) => Application.LoadLevel("Lobby"));
        });
    }

    void SetProgress(float value)
    {
        _progress.fillAmount = value;
        // The {0:0%} format multiplies by 100, so 0.3f shows as 30%.
        _progressLabel.text = string.Format("{0:0%}", value);
    }

    void Fail(string msg)
    {
        Debug.LogError("loading: " + msg);
        _progressLabel.text = msg;
        _retry.SetActive(true);
    }

    public void OnRetry()
    {
        // Reloading the scene runs Start again; the checks on ExceptionMon and on the server IP
        // keep those set-ups from repeating.
        Application.LoadLevel("Loading");
    }
}
