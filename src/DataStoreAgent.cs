/*
 * Acts as the app-wide store of user state: chips, experience, an extra-conf key/value map, promo
 * and lobby configs, cached pictures and game asset bundles, all persisted through
 * LocalStorageHelper and reached through the static Instance accessor. Chip and experience changes
 * are written to local user data at once and appended as delta lines to a "chip_exp" log, while
 * every extra-conf change appends a full JSON snapshot to an "extra_conf" log.
 * FlushLocalLogToServer folds those logs into one "merged" line, sends it, and adopts the chip and
 * experience totals the server returns. Update drives periodic flushes and drains a per-game
 * bundle download queue one entry at a time, and OnApplicationPause flushes on backgrounding and
 * may reload the Loading scene after a long pause. Scene loading is guarded against re-entry by a
 * flag that is cleared once the level load is issued or no bundle is found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using MiniJSON;

public partial class DataStoreAgent : MonoBehaviour {
	const string SEQ_PLACEHOLDER = "<SEQ>";
	/// <summary>
	/// Gift id looked up in the lobby gift list by GetNoviceGiftDataIfAvailable.
	/// </summary>
	const int NOVICE_GIFT_ID = 10001;
	/// <summary>
	/// Cached singleton, filled lazily by Instance.
	/// </summary>
	static DataStoreAgent _ins;

	/// <summary>
	/// Loaded bundles keyed as gameId_ver by getGameAssetBundleKey; because
	/// GetCachedGameAssetBundle unloads every entry before loading a new one, it holds at most one
	/// bundle after each load.
	/// </summary>
	Dictionary<string, AssetBundle> loadedAssetBundle;

	/// <summary>
	/// Seconds between automatic flushes from Update, measured with Time.time against
	/// lastFlushLogTime, which FlushLocalLogToServer stamps when it starts.
	/// </summary>
	const float FLUSH_LOG_INTERVAL = 300f;
	const float FLUSH_VERIFY_LOG_INTERVAL = 10f;
	float lastFlushLogTime;
	float lastFlushVerifyLogTime = 0;

	/// <summary>
	/// True from the start of FlushLocalLogToServer until its callback chain finishes; it blocks
	/// the Update and pause flushes and makes a long-pause resume defer its reload to
	/// needReloadAfterFlushDone.
	/// </summary>
	private bool flushingLogToServer;

	/// <summary>
	/// Int values passed between scenes; stays null until the first SetInterSceneParamInt.
	/// </summary>
	Dictionary<string, int> _interSceneParams;

	/// <summary>
	/// UTC time the app last went to background, compared on resume against reloadIntervalS.
	/// </summary>
	DateTime? pausedAt = null;
	/// <summary>
	/// Set when a long-pause reload comes in during a flush; every completion path of
	/// FlushLocalLogToServer checks it, clears it and calls reloadGame.
	/// </summary>
	bool needReloadAfterFlushDone;

	/// <summary>
	/// One hour in seconds; a resume after a longer pause reloads the game.
	/// </summary>
	const float reloadIntervalS = 3600f;

	public string Uid;
	public string Skey;
	public string inviteCode;
	public string inviteBy;
	public string shortID;
	public int? LoginStreakDay;
	public long userCoins;
	public long userExp;
	/// <summary>
	/// Declared with new so it hides the inherited Object.name instead of renaming the component's
	/// GameObject.
	/// </summary>
	public new string name;
	public string gender;
	public int userAge;
	public int userPicID;
	public bool ForcePostMode;

	public List<int> _daily7Bonus = new List<int>();

	/// <summary>
	/// Creates the bundle dictionary before any lookup uses it and marks this run as the first load
	/// of the launch; reloadGame later clears that flag.
	/// </summary>
	void Awake () {
		loadedAssetBundle = new Dictionary<string, AssetBundle> ();
		IsFirstLoadInLaunch = true;
	}

	void OnDestroy () {
		HitMillionsCasinoSDK.OnDestroy ();
	}

	/// <summary>
	/// Clears the first-load flag before returning to the Loading scene, so code reading
	/// IsFirstLoadInLaunch can tell a reload from the launch.
	/// </summary>
	void reloadGame () {
		DataStoreAgent.Instance().IsFirstLoadInLaunch = false;
        Application.LoadLevel("Loading");
	}

	/// <summary>
	/// Pausing (st true) flushes logs and schedules the coin collect reminder; resuming (st false)
	/// reloads when the pause lasted longer than reloadIntervalS.
	/// </summary>
	void OnApplicationPause (bool st) {
		if (st) {
			pausedAt = DateTime.UtcNow;
			//if enter background, try to flush log to server
			if (Uid != null && !flushingLogToServer && "loading" != Application.loadedLevelName && Application.loadedLevelName != "Loading") {
				FlushLocalLogToServer (getUserChip (), getUserExp (), (bool succ, long? newChips, long? newExp) => {});
			}
			//register reminder
			long secEnd = 1800;
			UIRoot uiRoot = FindObjectOfType<UIRoot> ();
			if (uiRoot != null) {
				Transform timeCollection = uiRoot.transform.FindChild ("topUI/btnCollection");

				if (timeCollection != null) {
					GameObject collectBtnObject = timeCollection.gameObject;
					LobbyItemCollect lstScript = collectBtnObject.GetComponent<LobbyItemCollect> ();
					// Delay is the seconds left until the collect button's EndTime; an EndTime 90
					// seconds away gives 90.
					secEnd = (long)(lstScript.EndTime - DateTime.UtcNow).TotalSeconds;
				}
			}
			// An EndTime already passed gives a negative delay, replaced by 60 seconds so the
			// reminder is still scheduled ahead.
			if (secEnd < 0)
				secEnd = 60;
			LocalPushNotification.SendDailyRepeatingNotification (LocalPushNotification.COLLECT_COINS_ID, secEnd, LocalPushNotification.COLLECT_COINS);
		} else {
			var now = DateTime.UtcNow;
			if ( pausedAt != null ) {
				// A pause of 3660 seconds exceeds 3600 and triggers a reload; 3500 seconds does
				// nothing.
				if ( (now - pausedAt.Value).TotalSeconds > reloadIntervalS ) {
					//reload the Loading vc directly.
					//wait to flush local chip exp confirmlog till exit
					if (!flushingLogToServer) {
						reloadGame();
					} else {
						needReloadAfterFlushDone = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the cached instance, otherwise asks GameSingleton for the "DataStoreAgent" object
	/// and caches whatever it returns.
	/// </summary>
	public static DataStoreAgent Instance() {
		if (null != _ins)
			return _ins;

		_ins = (DataStoreAgent) GameSingleton.GetInstance ("DataStoreAgent");
		return _ins;
	}

	public bool CachePicture(string key, Texture2D pic) {
		// Stores the texture as PNG bytes under key and returns the storage helper's success flag.
		return LocalStorageHelper.UpdateCache (key, pic.EncodeToPNG());
	}

	/// <summary>
	/// Returns null when nothing is cached under key or the bytes fail to decode as an image.
	/// </summary>
	public Texture2D GetCachedPicture(string key) {
		byte[] resource = LocalStorageHelper.GetCache (key);
		if (resource == null)
			return null;

		// The 4x4 size is only a starting size; LoadImage resizes the texture to the decoded
		// image.
		Texture2D tex = new Texture2D (4, 4);
		if (!tex.LoadImage (resource)) {
			Debug.LogError ("load texture from cache failed " + key);
			return null;
		}

		return tex;
	}

	/// <summary>
	/// Jackpot model ticked from Update every frame.
	/// </summary>
	public JackpotModel _jackpotModelInst = new JackpotModel ();

	/// <summary>
	/// Each frame ticks the jackpot model and the SDK, starts the periodic flush when due, and
	/// starts the next queued bundle download when the web client isn't downloading.
	/// </summary>
	void Update () {
		_jackpotModelInst.Update ();
		HitMillionsCasinoSDK.Update ();

		//every 5 min
		if (Uid != null && !flushingLogToServer && Application.loadedLevelName != "loading" && Time.time > lastFlushLogTime + FLUSH_LOG_INTERVAL) {
			FlushLocalLogToServer (getUserChip (), getUserExp (), (bool succ, long? newChips, long? newExp) => {});
		}

		/// start gab processing
		if (gabToDownload.Count > 0 && !WebServiceClient.isDownloading) {
			// The head of the queue becomes the active context _ctx, which
			// FetchAndCacheRemoteAssetBundle may extend with more callbacks while it downloads.
			_ctx = gabToDownload [0];
			gabToDownload.RemoveAt (0);
			// Every remaining entry whose game id differs from the active one gets progress -1 on
			// each of its progress callbacks.
			for (int i=1; i<gabToDownload.Count; i++)
				if (gabToDownload[i].gameId != _ctx.gameId) { // error ctx, need cancel callback
					foreach (var cb in gabToDownload[i].listOnProgress)
						cb (-1);
				}
			processGabDownload (_ctx);
			// Progress 0 tells every waiting caller that the download has begun.
			foreach (var cb in _ctx.listOnProgress)
				cb (0);                 //zero progress
		}
	}

	/// <summary>
	/// generic user data conf
	/// </summary>

	private T GetConf<T>(string storeKey) where T : IJSONObj, new() {
		string localInfo = LocalStorageHelper.GetConf (storeKey);

		//1. if no local conf, return null
		if (localInfo != null) {
            // If the stored text isn't a JSON object, dict is null and LoadFromJSONObj receives
            // null.
            Dictionary<string, object> dict = Json.Deserialize(localInfo) as Dictionary<string, object>;
			T data = new T ();
			if (data.LoadFromJSONObj (dict))
				return data;
		}
		return default(T);
	}

	/// <summary>
	/// Serializes through ToJSONObj and overwrites the stored text under storeKey.
	/// </summary>
	private void UpdateConf<T>(T data, string storeKey) where T: IJSONObj, new() {
		string localUserInfo = Json.Serialize (data.ToJSONObj ());
		LocalStorageHelper.UpdateConf (storeKey, localUserInfo);
	}

	/// <summary>
	/// Runs action after delay seconds through a coroutine owned by this component.
	/// </summary>
	public void GlobalDelayAction(float delay, Action action) {
		StartCoroutine(Utilities.DelayAction(delay, action));
	}

	/// <summary>
	/// Guards against overlapping promo requests; cleared in the response callback.
	/// </summary>
	bool fetchingPromo = false;

	/// <summary>
	/// A call while a request is pending fails at once with false. On success the promo is stored
	/// with its expiry in UTC; without onFinish the result is left in hasPendingPromo for
	/// CheckPromoData to report.
	/// </summary>
	public void fetchPromo(String reason, Action<bool> onFinish = null) {
		if (fetchingPromo) {
			if (onFinish != null)
				onFinish (false);
			return;
		}
		fetchingPromo = true;
		WebServiceClient.Instance ().GetPromo (reason, Instance().Uid, Instance().Skey, (WebServiceClient.GetPromoRes promoRes) => {
			fetchingPromo = false;
			if (promoRes != null && promoRes.retcode == 0 && promoRes.item != null) {
				// Stored in UTC so CheckPromoData can compare it with DateTime.UtcNow.
				promoRes.item.expireTime = promoRes.item.expireTime.ToUniversalTime();
				Instance().UpdatePromoData (promoRes.item);
				if (onFinish == null)
					hasPendingPromo = true;
				else 
					onFinish(true);
			} else {
				if(onFinish != null)
					onFinish(false);
			}
		});
	}

	/// <summary>
	/// Reads the use count from extra conf key "activity_gift_&lt;id&gt;"; a missing, zero or
	/// negative value counts as 0.
	/// </summary>
	public int GetGiftUsedCnt(int id) {
		int cnt = 0;
		int? gg = GetUserExtraConf("activity_gift_"+id);
		if (gg.HasValue && gg.Value > 0)
			cnt = gg.Value;
		return cnt;
	}

	/// <summary>
	/// The novice gift, when available, takes priority over the promo and the promo path isn't
	/// reached; either modal is skipped if already showing. The gift modal opens only after its
	/// background picture has been fetched.
	/// </summary>
	public void ShowPromo (string from) {
		GiftItemData noviceGift = Instance().GetNoviceGiftDataIfAvailable ();
		if (noviceGift != null) {
			if (GiftModalLogic.Inst ().IsShowing ())
				return;
			Instance ().FetchPictureWithCache (noviceGift.image, (Texture2D tex) => {
				if (tex == null) {
					Debug.LogError ("fetch bg pic err");
					return;
				}

				GiftModalLogic.Inst().SetBgImage(tex);
				GiftModalLogic.Inst().Show(noviceGift, ()=>{
				});
			});
			return;
		}

		var promo = Instance().GetPromoData ();
		// Nothing stored under "prm" means no promo to show.
		if (promo == null)
			return;

		//for iab item
		if (PromoModalLogic.Instance ().IsShowing ())
			return;

		PromoModalLogic.Instance ().SetData (promo);
		PromoModalLogic.Instance ().Show (() => {
			//nothing to do
		});

        // Logged only on the promo path, after its modal is shown.
        DALROVANAnalyticsKitBase.Instace().LogEvent("open_promo", new Dictionary<string, string>() { { "from", from } });
	}

	/// <summary>
	/// Gets the novice gift data. 
	/// return null if no novice gift available now. 
	/// next available novice gift maybe immediately ready
	/// (since user can accumulate play time before come into the first slot machine entry.)
	/// </summary>
	/// <returns>The novice gift data.</returns>
	public GiftItemData GetNoviceGiftDataIfAvailable() {
		return GetAvailGift (NOVICE_GIFT_ID);
	}

	/// <summary>
	/// Returns the first gift with giftId whose use count is below maxBuy, or null when lobby data,
	/// its gift config or its item list is missing. With maxBuy 1 and activity_gift_10001 at 1, the
	/// gift is skipped and null is returned.
	/// </summary>
	public GiftItemData GetAvailGift(int giftId) {
		var ld = GetLobbyData ();
		if (ld == null)
			return null;

		var giftsConf = ld.giftsConf;
		if (giftsConf == null)
			return null;

		var items = giftsConf.items;
		if (items == null)
			return null;

		foreach (var gift in items) {
			if (gift == null)
				continue;
			if (gift.id != giftId)
				continue;
			
			int ginvk = GetGiftUsedCnt (gift.id);
			if (ginvk >= gift.maxBuy)
				continue;

			return gift;
		}

		return null;
	}

	/// <summary>
	/// when new promo is ready, any reason can pop the modal.
	/// and promo can now be checked by any slot machine,
	/// 1. when there is no promo, fetch
	/// 2. when local cached promo is expired, fetch
	/// </summary>
	bool hasPendingPromo = false;

	/// <summary>
	/// PROMPT for a promo fetched without a callback (reported once), PENDING while a fetch runs or
	/// after starting one because the stored promo is missing or expired, NOTHING when a valid
	/// promo is stored.
	/// </summary>
	public CheckPromoResult CheckPromoData(String reason) {
		if (hasPendingPromo) {
			hasPendingPromo = false;
			return CheckPromoResult.PROMPT;
		}

		if (fetchingPromo)
			return CheckPromoResult.PENDING;

		var promo = GetPromoData ();
		if (promo == null) {
			fetchPromo (reason);
			return CheckPromoResult.PENDING;
		}

		var nowP = DateTime.UtcNow;
		// Expired when expiry minus now is negative; an expiry 5 seconds ago gives -5.
		if ((promo.expireTime.ToUniversalTime () - nowP).TotalSeconds < 0) {
			fetchPromo (reason);
			return CheckPromoResult.PENDING;
		}

		return CheckPromoResult.NOTHING;
	}

	/// <summary>
	/// Parallel arrays: index i of each describes one built-in promo item in GetPromoItemsData, so
	/// they must keep equal lengths.
	/// </summary>
	readonly string []ids = new string[] {
		"2001", "2002", "2003"
	};
	readonly string[] skuIds = { "coin0", "coin1", "coin2" };
	readonly int[] addChips = { 100000, 200000, 300000 };
	readonly string[] freePercents = { "500%", "400%", "300%" };
	readonly int lifeTimeLimit = 3; 
	/// <summary>
	/// 0.1 hours is 6 minutes.
	/// </summary>
	readonly float expireHours = 0.1f;
	public List<PromoItemData> promoItems = null;

	/// <summary>
	/// Promo, lobby and user data live under the storage keys "prm", "lb" and "usr".
	/// </summary>
	public PromoItemData GetPromoData() {
		return GetConf<PromoItemData> ("prm");
	}

	public LobbyData GetLobbyData() {
		return GetConf<LobbyData>("lb");
	}

	public UserData GetLocalUserData () {
		return GetConf<UserData> ("usr");
	}

	public void UpdatePromoData(PromoItemData promo) {
		UpdateConf<PromoItemData> (promo, "prm");
	}

	public void ClearPromoData () {
		LocalStorageHelper.PurgeConf ("prm");
	}

	public void UpdateLobbyData(LobbyData ld) {
		UpdateConf<LobbyData> (ld, "lb");
	}

	public void UpdateUserData (UserData ud) {
		UpdateConf<UserData> (ud, "usr");
	}

	/// <summary>
	/// chip business, 
	/// no matter where the request is made, always update the local user data, chip updated immediately
	/// if necessary, upload to the server
	/// we keep two independent log files for chip and format respectively, and a merge file from the above two.
	/// after request is done, remove the local chip/exp confirmLog files. note, 
	/// for app launch. read first the merged log, then, as a push confirmation mechanism, send local configuration file chip/exp confirmLog.
	///</summary>
	long? curChipCached = null;
	/// <summary>
	/// In-memory copies of user data fields; a null value or a false IsCached flag makes the next
	/// getter reread local user data, and ClearCurUserCachedData resets them.
	/// </summary>
	long? curExpCached = null;
	bool shieldTimeIsCached = false;
	DateTime? shieldTimeCached = null;
	bool userExtraConfIsCached = false;
	Dictionary<string, object> userExtraConfCached = null;
	/// <summary>
	/// Reads chips from local user data only on the first call after a reset.
	/// </summary>
	public long getUserChip () {
		if (curChipCached == null) {
			UserData ud = GetLocalUserData();
			curChipCached = ud.chips;
		}
		return curChipCached.Value;
	}

	/// <summary>
	/// Called with the new chip total when a flush's second send returns chips that differ from its
	/// first reply.
	/// </summary>
	List<Action<long>> resetChipHandlers = new List<Action<long>>();

	public void RegisterChipResetHandler(Action<long> handler) {
		resetChipHandlers.Add (handler);
	}

	public void UnregisterChipResetHandler(Action<long> handler) {
		resetChipHandlers.Remove (handler);
	}

	/// <summary>
	/// Overwrites chips locally without appending to chip_exp, so the value isn't sent to the
	/// server as a delta; used to adopt server totals.
	/// </summary>
	public void SetUserChip (long newV, bool insertLog=false) {
		UserData ud = GetLocalUserData();
		ud.chips = newV;
		curChipCached = ud.chips;
		UpdateUserData (ud);
	}

	/// <summary>
	/// Applies delta locally, clamping at 0: 50 chips and delta -80 store 0. With insertLog the
	/// line "delta;0" is appended to chip_exp with the full delta, here "-80;0".
	/// </summary>
	public void modifyUserChip (long delta, bool insertLog=true) {
		UserData ud = GetLocalUserData();
		if (ud.chips + delta < 0) {
			Debug.LogWarning("user has chip:" + ud.chips + " delta: " + delta);
			ud.chips = 0;
		} else
			ud.chips += delta;
		curChipCached = ud.chips;
		UpdateUserData(ud);

		if (insertLog) {
			string outStr = delta.ToString() + ";0";
			if (!LocalStorageHelper.appendLog ("chip_exp", outStr.ToString()))
				Debug.LogError ("append chip log failed!");
		}
	}

	/// <summary>
	/// user exp business, similar to the chip business
	///</summary>

	public long getUserExp () {
		if (curExpCached == null) {
			UserData ud = GetLocalUserData();
			curExpCached = ud.exp;
		}
		return curExpCached.Value;
	}

	/// <summary>
	/// Like SetUserChip, writes no log line.
	/// </summary>
	public void setUserExp (long newValue) {
		UserData ud = GetLocalUserData();
		ud.exp = newValue;
		curExpCached = ud.exp;
		UpdateUserData(ud);
	}

	//only calc diff
	public void incUserExp (long delta) {
		UserData ud = GetLocalUserData();

		if (ud.exp + delta < 0) {
			Debug.LogWarning("user has exp:" + ud.exp + " delta: " + delta);
			ud.exp = 0;
		}
		else
			ud.exp += delta;
		curExpCached = ud.exp;
		UpdateUserData(ud);
		string outStr = "0" + ";" + delta.ToString ();
		if (!LocalStorageHelper.appendLog ("chip_exp", outStr.ToString()))
			Debug.LogError ("append exp log failed!");
	}

	/// <summary>
	/// just a cache. no chips update on local/server at this time.
	/// </summary>
	/// <param name="dt">Dt.</param>

	public void SetUserLastClaimTime (DateTime dt) {
		UserData ud = GetLocalUserData ();

		ud.lastClaimFreeTime = dt;
		UpdateUserData (ud);
	}

	/// <summary>
	/// Read once and cached; later changes to stored user data aren't seen until
	/// ClearCurUserCachedData.
	/// </summary>
	public DateTime? GetUserShieldTime () {
		if (!shieldTimeIsCached) {
			var ud = GetLocalUserData ();
			shieldTimeCached = ud.shieldTime;
			shieldTimeIsCached = true;
		}
		return shieldTimeCached;

	}

	/// <summary>
	/// Loads the extra-conf map into userExtraConfCached once; returns null when the map is absent
	/// and leaves key lookup and parsing to Utilities.parseIntFromJsonDict.
	/// </summary>
	public int? GetUserExtraConf (string key) {
		if (!userExtraConfIsCached) {
			var ud = GetLocalUserData ();

			userExtraConfCached = ud.extraConf;
			userExtraConfIsCached = true;
		}
		if (userExtraConfCached == null)
			return null;

		return Utilities.parseIntFromJsonDict (userExtraConfCached, key);
	}

	public long? GetUserExtraConfLong (string key) {
		if (!userExtraConfIsCached) {
			var ud = GetLocalUserData ();

			userExtraConfCached = ud.extraConf;
			userExtraConfIsCached = true;
		}
		if (userExtraConfCached == null)
			return null;
		return Utilities.parseInt64FromJsonDict (userExtraConfCached, key);
	}

	/// <summary>
	/// Each setter rewrites user data, points the cache at the same dictionary and appends the
	/// whole map as one JSON line to extra_conf; buildMergedLogAndFlushToServer sends only the last
	/// non-empty line, which is why whole snapshots are logged.
	/// </summary>
	public void SetUserExtraConfLong (string key, long value) {
		UserData ud = GetLocalUserData();
		if (ud.extraConf == null)
			ud.extraConf = new Dictionary<string, object>();
		ud.extraConf[key] = value;
		userExtraConfCached = ud.extraConf;
		userExtraConfIsCached = true;

		UpdateUserData (ud);
		string outStr = Json.Serialize(userExtraConfCached);
		if (!LocalStorageHelper.appendLog ("extra_conf", outStr))
			Debug.LogError ("write log extra conf failed");
	}

	public void SetUserExtraConf (string key, int value) {
		UserData ud = GetLocalUserData();
		if (ud.extraConf == null)
			ud.extraConf = new Dictionary<string, object>();
		ud.extraConf[key] = value;
		userExtraConfCached = ud.extraConf;
		userExtraConfIsCached = true;

		UpdateUserData (ud);
		string outStr = Json.Serialize(userExtraConfCached);
		if (!LocalStorageHelper.appendLog ("extra_conf", outStr))
			Debug.LogError ("write log extra conf failed");
	}

	public string GetUserExtraConfString (string key) {
		if (!userExtraConfIsCached) {
			var ud = GetLocalUserData ();

			userExtraConfCached = ud.extraConf;
			userExtraConfIsCached = true;
		}
		if (userExtraConfCached == null)
			return null;
		// Uses the stored value's ToString, so a number comes back as its text form.
		if (userExtraConfCached.ContainsKey (key))
			return userExtraConfCached [key].ToString ();
		return null;
	}

	public void SetUserExtraConfString (string key, string value) {
		UserData ud = GetLocalUserData();
		if (ud.extraConf == null)
			ud.extraConf = new Dictionary<string, object>();
		ud.extraConf[key] = value;
		userExtraConfCached = ud.extraConf;
		userExtraConfIsCached = true;

		UpdateUserData(ud);
		string outStr = Json.Serialize(userExtraConfCached);
		Debug.Log ("write extra conf " + outStr);
		if (!LocalStorageHelper.appendLog ("extra_conf", outStr))
			Debug.LogError ("write log extra conf failed");
	}

	/// <summary>
	/// With no map there is nothing to remove and no line is logged.
	/// </summary>
	public void UnsetUserExtraConf (string key) {
		UserData ud = GetLocalUserData();
		if (ud.extraConf == null)
			return;
		ud.extraConf.Remove (key);
		userExtraConfCached = ud.extraConf;
		userExtraConfIsCached = true;

		UpdateUserData (ud);
		string outStr = Json.Serialize(userExtraConfCached);
		Debug.Log ("write extra conf " + outStr);
		if (!LocalStorageHelper.appendLog ("extra_conf", outStr))
			Debug.LogError ("write log extra conf failed");
	}


	/// <summary>
	/// Keys are collected first and removed afterwards, because removing while enumerating the
	/// dictionary would throw. With send false the local data changes without a log line, so the
	/// server sees it only in a later snapshot.
	/// </summary>
	public void UnSetUserExtraConfWithPrefix (string prefix, bool send=true) {
		UserData ud = GetLocalUserData();
		if (ud.extraConf == null)
			return;

		var deleteKeys = new List<string> ();
		foreach (var pair in ud.extraConf) {
			if (!pair.Key.StartsWith (prefix))
				continue;
			deleteKeys.Add (pair.Key);
		}
		foreach (var deleteKey in deleteKeys)
			ud.extraConf.Remove (deleteKey);

		userExtraConfCached = ud.extraConf;
		userExtraConfIsCached = true;

		UpdateUserData (ud);

		if (send) {
			string outStr = Json.Serialize(userExtraConfCached);
			Debug.Log ("write extra conf " + outStr);
			if (!LocalStorageHelper.appendLog ("extra_conf", outStr))
				Debug.LogError ("write log extra conf failed");
		}
	}

	/// <summary>
	/// create default lobby data for the >= SC version 1.0.9 user
	/// since there is no lobby config file for this users.
	/// and the lower version app does have the local lobby configration file
	/// user can download(directly just after install the app of version 1.0.9) the config file from the server
	/// as a consequence, the local lobby configration file can avoid deleted.
	/// Prefer to use default conf named "lb" in BundleSource Resources/Text
	/// However, create this function only for upgrade code.
	/// </summary>
	/// <returns>The default lobby item data.</returns>
	private List<LobbyItemData> GetDefaultLobbyItemData () {
		// Four slot entries s1 to s4 of type 3 with unlock level i and min bet i*100, so s3 gets
		// level 3 and bet 300, then one type 1 and one type 2 entry.
		List<LobbyItemData> items = new List<LobbyItemData> ();
		for (int i=1; i<=4; i++)
			items.Add (new LobbyItemData { type = 3, gameId = "s" + i, unlockLevel = i, minBet = i * 100 });

		items.Add (new LobbyItemData { type = 1 });
		items.Add (new LobbyItemData { type = 2 });
		return items;
	}

	/// <summary>
	/// Builds the bundle from memory across frames; the callback gets the request's bundle, null
	/// when creation fails.
	/// </summary>
	IEnumerator createAssetBundleFromBuff (byte[] buff, Action<AssetBundle> callback) {
		AssetBundleCreateRequest abCreateReq = AssetBundle.LoadFromMemoryAsync (buff);
		yield return abCreateReq;

		callback (abCreateReq.assetBundle);
	}

	/// <summary>
	/// s1 and s3 need no bundle; LoadScene and GetGameAssetBundle rely on this.
	/// </summary>
	public bool IsBuiltinGame (string gameId) {
		if (gameId == "s1" || gameId == "s3") return true;
		else return false;
	}

	/// <summary>
	/// "s5" with ver 2 gives "s5_2".
	/// </summary>
	string getGameAssetBundleKey (string gameId, int ver) {
		return gameId + "_" + ver;
	}

	public void DisposeGameAssetBundle () {
		foreach (var gab in loadedAssetBundle.Keys) {
			// Unload(true) also destroys objects already loaded from the bundle.
			loadedAssetBundle[gab].Unload(true);
		}
		loadedAssetBundle.Clear ();
	}

	/// <summary>
	/// Returns the loaded bundle for this exact version; otherwise unloads all loaded bundles,
	/// reads the file from disk and loads it asynchronously, caching it on success. The callback
	/// gets null when no file exists.
	/// </summary>
	public void GetCachedGameAssetBundle(string gameId, int ver, Action<AssetBundle> callback) {
		string gabKey = getGameAssetBundleKey (gameId, ver);
		if (loadedAssetBundle.ContainsKey (gabKey)) {
			callback (loadedAssetBundle [gabKey]);
			return;
		}

		DisposeGameAssetBundle ();
		//dispose prev version of bundle first, to avoid duplicated asset issue

		//else, fetch from disk, and update loaded dict for future use
		byte[] res = LocalStorageHelper.GetGameAssetBundle (gameId, ver);
		if (res == null) {
			callback (null);
			return;
		}

		StartCoroutine (createAssetBundleFromBuff (res, (AssetBundle ab) => {
			if (null != ab)
				loadedAssetBundle [gabKey] = ab;
			
			callback (ab);
		}));
	}

	public bool IsGameAssetBundleCached(string gameId, int ver) {
		return LocalStorageHelper.GameAssetBundleFileExist (gameId, ver);
	}

	//downloading queue
	List<GabDownloadContext> gabToDownload = new List<GabDownloadContext>();

	/// <summary>
	/// Keeps one queue entry per game: a request for a game already queued only adds its callbacks
	/// to that entry.
	/// </summary>
	void addGabDownloadCtxToQueue(GabDownloadContext ctx) {
		for (int i = 0; i < gabToDownload.Count; i++) 
		if (gabToDownload [i].gameId == ctx.gameId) {
			gabToDownload [i].AddItem (ctx);
			return;
		}

		gabToDownload.Add (ctx);
	}

	/// <summary>
	/// Removes the first entry for gameId, dropping its callbacks without calling them.
	/// </summary>
	public void DelGabDownloadCtxFromQueue (string gameId) {
		for (int i = 0; i < gabToDownload.Count; i++) 
			if (gabToDownload [i].gameId == gameId) {
				gabToDownload.Remove (gabToDownload[i]);
				return;
			}
	}

	public bool IsInDownloadQueue (string gameId) {
		for (int i = 0; i < gabToDownload.Count; i++) 
			if (gabToDownload [i].gameId == gameId) {
				return true;
			}
		return false;
	}

	partial class GabDownloadContext {
		public string gameId;
		public int ver;
		public string downloadURL;
		public Action<float> onProgress;
		public Action<bool> callback;
		public List<Action<float>> listOnProgress = new List<Action<float>>();
		public List<Action<bool>> listCallBack = new List<Action<bool>>();
		public void AddItem(GabDownloadContext ctx) {
			listOnProgress.AddRange (ctx.listOnProgress);
			listCallBack.AddRange (ctx.listCallBack);
		}
	}

	GabDownloadContext _ctx;

	/// <summary>
	/// A null result calls each completion callback with false, catching exceptions per callback so
	/// one failure doesn't skip the rest; a result is saved under gameId and ver before each
	/// callback gets true. An exception while starting the request is only logged.
	/// </summary>
	private void processGabDownload(GabDownloadContext ctx) {
		try {
			WebServiceClient.Instance().GetGameAssetBundle(
				ctx.gameId, 
				ctx.ver, 
				ctx.downloadURL, 
				ctx.listOnProgress,
				(byte[] res) => {
				if (res == null) {
					foreach (var callback in ctx.listCallBack) {
						try {
							callback (false);
						} catch (Exception ex) {
							Debug.LogError (ex.Message);
						}
					}
					return;
				}
				// save res to local disk slot.ver
				LocalStorageHelper.UpdateGameAssetBundle (ctx.gameId, ctx.ver, res);

				foreach (var callback in ctx.listCallBack)
					callback (true);
			});    
		} catch (Exception ex) {
			Debug.LogError (ex.Message);
		}
	}
	
	/// no matter success, callback after this step.
	/// <param name="gameId">Game identifier.</param>
	/// <param name="downloadURL">Download UR.</param>
	/// <param name="callback">Callback.</param>
	public void FetchAndCacheRemoteAssetBundle(string gameId, int ver, string downloadURL, Action<float> onProgress, Action<bool> callback) {
		try {
			GabDownloadContext ctx = new GabDownloadContext ();
			ctx.gameId = gameId;
			ctx.ver = ver;
			ctx.downloadURL = downloadURL;
			ctx.onProgress = onProgress;
			ctx.callback = callback;
			ctx.listOnProgress.Add (onProgress);
			ctx.listCallBack.Add (callback);

			if (WebServiceClient.Instance().isDownloadingGab() == gameId) { // in processing, just add callback
				if (ctx.gameId == gameId) {
					_ctx.AddItem (ctx);
					processGabDownload (_ctx);
				} else
					processGabDownload (ctx);
			} else {
				addGabDownloadCtxToQueue (ctx);
			}

		} catch (Exception ex) {
			Debug.LogError (ex.Message);
		}
	}
		
	/// <summary>
	/// The version comes from the lobby item with the matching gameId, the last match winning, else
	/// 1. Built-in games, missing lobby data and missing bundle files all give null.
	/// </summary>
	public void GetGameAssetBundle (string gameId, Action<AssetBundle> callback) {
		int ver = 1;
		LobbyData ld = GetLobbyData ();

		if (ld == null) {
			Debug.LogError ("dont have lobby data");
				callback (null);
			return;
		}

		// Requires ld.items to be non-null.
		foreach (LobbyItemData d in ld.items) {
			if (d.gameId != gameId)
				continue;
			ver = d.sceneVersion;
		}

		if (IsBuiltinGame (gameId)) {
			callback (null);
			return;
		}

		GetCachedGameAssetBundle (gameId, ver, (AssetBundle cachedBundle) => {
			if (null == cachedBundle) {
				callback (null);
			} else {
				callback (cachedBundle);
			}
		});
	}

	/// <returns><c>null</c>, if was not available or failure during fetch.</returns>
	public byte[] GetGameData (string gameId) {
		int ver = 1;
		LobbyData ld = GetLobbyData ();
		if (ld == null) {
			Debug.LogError ("dont have lobby data");
			return null;
		}

		foreach (LobbyItemData d in ld.items) {
			if (d.gameId != gameId)
				continue;
			ver = d.dataVersion;
		}

		return GetCachedGameData(gameId, ver);
	}

	public byte[] GetCachedGameData(string gameId, int ver) {
		return LocalStorageHelper.GetGameData (gameId, ver);
	}

	public bool IsGameDataCached(string gameId, int ver) {
		return LocalStorageHelper.GameDataFileExist (gameId, ver);
	}

	/// <summary>
	/// Downloads, saves under gameId and ver, and returns the bytes; on failure the callback gets
	/// null and nothing is saved.
	/// </summary>
	public void FetchAndCacheRemoteGameData(string gameId, int ver, Action<byte[]> callback) {
		WebServiceClient.Instance().GetGameData (gameId, ver, (byte[] webRes) => {
			if (webRes == null) {
				callback (null);
				return ;
			}

			byte[] res = webRes;
			LocalStorageHelper.UpdateGameData (gameId, ver, res);
            
			callback (res);
		});
	}

	IEnumerator FetchAndCachePic (string url, Action<Texture2D> callback) {
		// The MD5 of the URL gives a fixed-length cache key; a cache hit returns without any
		// network request.
		string key = Utilities.MD5SUM (url);
		//Get cached pic
		Texture2D cachedTex = GetCachedPicture (key);
		if (null != cachedTex) {
			callback (cachedTex);
			yield break;
		}   

		// Start a download of the given URL
		WWW w = new WWW (url);

		// Wait until the download is done
		yield return w;

		if (!String.IsNullOrEmpty (w.error)) {
			Debug.LogError (w.error);
			callback (null);
			yield break;
		}

		Texture2D tex = w.texture;
		// A failed cache write is only logged; the caller still gets the downloaded texture.
		bool cacheSucc = CachePicture (key, tex);
		if (!cacheSucc) {
			Debug.LogError ("update cache err for key " + key);
		}
		callback (tex);
	}

	public void FetchPictureWithCache(string url, Action<Texture2D> callback) {
		StartCoroutine (FetchAndCachePic(url, (Texture2D remoteTex) => {
			if (remoteTex == null) {
				callback (null);
				return;
			}

			callback (remoteTex);
		}));
	}

	/// <summary>
	/// Sums every chip_exp delta line: "100;0", "-30;0" and "0;5" give chip 70 and exp 5. Lines
	/// with fewer than two fields or unparsable numbers are skipped. From extra_conf only the last
	/// non-empty line is kept.
	/// </summary>
	void buildMergedLogAndFlushToServer(long reportChip, long reportExp, Action<bool, long?, long?> callback) {
        //build merged line
        long mergedChip = 0;
        long mergedExp = 0;
        List<string> lines = LocalStorageHelper.readLog("chip_exp");
        if (lines != null) {
            foreach (string line in lines) {
                string[] fields = line.Split(new char[] { ';' });
                if (fields.Length < 2)
                    continue;
                long deltaChip;
                long deltaExp;
                if (!Int64.TryParse(fields[0], out deltaChip)) {
                    Debug.LogError("parse int64 from chip log failed " + line);
                    continue;
                }
                if (!Int64.TryParse(fields[1], out deltaExp)) {
                    Debug.LogError("parse int64 from exp log failed " + line);
                    continue;
                }
                mergedChip += deltaChip;
                mergedExp += deltaExp;
            }
        }

        string mergedJson = null;
        lines = LocalStorageHelper.readLog("extra_conf");
        if (lines != null) {
            for (int i = lines.Count-1; i >= 0; i--) {
                if (lines[i].Length < 1) {
                    continue;
                }
                mergedJson = lines[i];
                break;
            }
        }

        DateTime now = DateTime.UtcNow;
        // The sequence is the UTC time as yyyyMMddHHmmss plus a random suffix from
        // Utilities.getRandSeqNo.
        string seq = now.ToString("yyyyMMddHHmmss");
        seq += Utilities.getRandSeqNo();

        // Line format is mergedChip;seq;reportChip;mergedExp, with the extra-conf JSON appended as
        // a fifth field when present.
        string mergedLogLine = mergedChip.ToString() + ";" + 
            seq + ";" + reportChip.ToString() + ";" + 
            mergedExp.ToString();
        if (mergedJson != null)
            mergedLogLine = mergedLogLine + ";" + mergedJson;

        // The merged file is overwritten only when there is something to send; the source logs are
        // purged either way, so after this point the merged line is the only record kept for a
        // retry.
        if (mergedExp != 0 || mergedChip != 0 || mergedJson != null)
            LocalStorageHelper.overrideLog("merged", mergedLogLine);

        LocalStorageHelper.purgeLog("chip_exp");
        LocalStorageHelper.purgeLog("extra_conf");

        // With nothing to send, reports success with null totals and makes no request.
        if (mergedExp == 0 && mergedChip == 0 && mergedJson == null) {
            callback(true, null, null);
            return;
        }
        //send to server
        WebServiceClient.Instance().UpdateChipExp(Uid, Skey, mergedLogLine, (WebServiceClient.UpdateChipExpRes updateResult) => {
            // No response or status -1 counts as failure; the merged line stays for
            // FlushLocalLogToServer to resend first next time.
            if (updateResult == null || updateResult.status == -1) {
                callback(false, null, null );
                return;
            }

            // Status 0 means the server applied the line: it is popped from the merged file and
            // the server's totals are passed on.
            if (updateResult.status == 0) {
                LocalStorageHelper.popLog("merged");
                callback(true, updateResult.newChip, updateResult.newExp);
                return;

            }

            Debug.LogError(" bad type of updatechipexpresstatus");
            callback(false, null, null);
        });
    }

	/// <summary>
	/// True while a verify request is in flight.
	/// </summary>
	bool flushingVeirfyLog;

	/// <summary>
	/// Sends only the oldest verify entry per call; a malformed entry is dropped, and a valid one
	/// is popped only after a successful send, so failures are retried on later calls.
	/// </summary>
	public void TryFlushLocalVerifyLogToServer () {
		if (flushingVeirfyLog)
			return;
		lastFlushVerifyLogTime = Time.time;
		List<string> verifyLogs = LocalStorageHelper.readLog ("verify");
		if (verifyLogs == null || verifyLogs.Count == 0)
			return;

		string paydata, signature;
		if (!PurchaseManager.parsePayData (verifyLogs [0], out paydata, out signature)) {
			Debug.LogError ("drop bad paydata " + verifyLogs [0]);
			LocalStorageHelper.popLog ("verify");
			return;
		}

		flushingVeirfyLog = true;
		WebServiceClient.Instance ().SendPayVerifyAndroid (Uid, paydata, signature, (bool succ) => {
			flushingVeirfyLog = false;
			if (succ) {
				LocalStorageHelper.popLog ("verify");
			}
		});
	}

    /// <summary>
    /// True when any merged line has at least three fields, any chip_exp line has at least two, or
    /// any extra_conf line is non-empty.
    /// </summary>
    public bool needFlushLocalLogToServer () {
        // check merged log first
        List<string> lines = LocalStorageHelper.readLog("merged");
        if (lines != null) {
            foreach (string itm in lines) {
                string[] fields = itm.Split(new char[] { ';' });
                if (fields.Length < 3)
                    continue;

                return true;
            }
        }

        // check chip log second
        lines = LocalStorageHelper.readLog("chip_exp");
        if (lines != null) {
            foreach (string itm in lines) {
                string[] fields = itm.Split(new char[] { ';' });
                if (fields.Length < 2)
                    continue;
                return true;
            }
        }

        lines = LocalStorageHelper.readLog("extra_conf");
        if (lines != null) {
            for (int i = lines.Count-1; i >= 0; i--) {
                if (lines[i].Length < 1) {
                    continue;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If the merged file holds an earlier line with at least three fields, that line is sent
    /// first; on success the server totals are adopted and then the current logs are merged and
    /// sent with the server's chips as reportChip. Otherwise only the merge and send run. Every
    /// path clears flushingLogToServer, calls callback, then runs a deferred reload.
    /// </summary>
    public void FlushLocalLogToServer(long reportChip, long reportExp, Action<bool, long?, long?> callback)
    {
        // A call during a flush returns without calling its callback.
        if (flushingLogToServer)
        {
            Debug.Log("flushing log to server is undergoing!!");
            return;
        }
        flushingLogToServer = true;
        // Stamped at the start, so Update waits a full interval even after a failed flush.
        lastFlushLogTime = Time.time;
        //pop the first line in merged file, if necessary
        List<string> mergedFileLines = LocalStorageHelper.readLog("merged");
        string firstLine = null;
        if (mergedFileLines != null)
        {
            foreach (string s in mergedFileLines)
            {
                string[] fields = s.Split(new char[] { ';' });
                if (fields.Length < 3)
                    continue;

                firstLine = s;
                break;
            }
        }
        if (firstLine != null)
        {
            WebServiceClient.Instance().UpdateChipExp(Uid, Skey, firstLine, (WebServiceClient.UpdateChipExpRes mergedLineUpdateRes) =>
            {
                if (mergedLineUpdateRes == null || mergedLineUpdateRes.status == -1)
                {
                    flushingLogToServer = false;
                    callback(false, null, null);
                    if (needReloadAfterFlushDone)
                    {
                        needReloadAfterFlushDone = false;
                        reloadGame();
                    }
                    return;
                }
                if (mergedLineUpdateRes.status == 0)
                {
                    // Adopted before the new merge, so local totals match a server that has
                    // already applied the earlier line.
                    SetUserChip(mergedLineUpdateRes.newChip);
                    setUserExp(mergedLineUpdateRes.newExp);
                    bool needInvokeResetHandlers = false;
                    buildMergedLogAndFlushToServer(mergedLineUpdateRes.newChip, mergedLineUpdateRes.newExp, (bool freshSucc, long? freshNewChip, long? freshNewExp) =>
                    {
                        // Handlers fire when the second send returns chips different from the
                        // first reply: first 5000 and second 5200 give handlers 5200.
                        needInvokeResetHandlers = freshNewChip != null && (freshNewChip.Value != mergedLineUpdateRes.newChip || freshNewChip == null);
                        // Null totals, from an empty merge or a failed send, keep the values from
                        // the first reply.
                        if (freshNewChip != null && freshNewExp != null)
                        {
                            SetUserChip(freshNewChip.Value);
                            setUserExp(freshNewExp.Value);
                        }
                        if (needInvokeResetHandlers && resetChipHandlers != null)
                        {
                            foreach (var handler in resetChipHandlers)
                            {
                                if (handler == null)
                                    continue;
                                handler(freshNewChip.Value);
                            }
                        }
                        flushingLogToServer = false;
                        callback(freshSucc, freshNewChip, freshNewExp);
                        if (needReloadAfterFlushDone)
                        {
                            needReloadAfterFlushDone = false;
                            reloadGame();
                        }
                    });
                    return;
                }
                Debug.LogError("bad type of updateChipExpResStatus");
                flushingLogToServer = false;
                callback(false, null, null);
                if (needReloadAfterFlushDone)
                {
                    needReloadAfterFlushDone = false;
                    reloadGame();
                }
            });
            return;
        }
        // request the server to merge, we may want to fetch newest chip/exp with the result
        buildMergedLogAndFlushToServer(reportChip, reportExp, (bool succ, long? newChips, long? newExp) =>
        {
            // Totals are adopted only when both are returned.
            if (newChips != null && newExp != null)
            {
                SetUserChip(newChips.Value);
                setUserExp(newExp.Value);
            }
            flushingLogToServer = false;
            callback(succ, newChips, newExp);
            if (needReloadAfterFlushDone)
            {
                needReloadAfterFlushDone = false;
                reloadGame();
            }
        });
	}
    /// <summary>
    /// Resends the exception JSON saved by ReportException and clears it only after a successful
    /// send.
    /// </summary>
    public void TryFlushLocalException () {
		string exDicJson = LocalStorageHelper.GetMiscStringConf ("exception");
		if (exDicJson == null)
			return;
		WebServiceClient.Instance ().SendReport ("exception", exDicJson, (bool succ) => {
			if (succ)
				LocalStorageHelper.ClearMiscStringConf ("exception");
			else 
				Debug.LogWarning ("report ex failed");
		});
	}

	/// global exception hook.
	public void ReportException (Dictionary<string, object> exDict) {
		if (exDict == null)
			return;

		string exDicJson = null;
		try {
			exDicJson = Json.Serialize (exDict);
		} catch (Exception ex) {
			Debug.LogError ("exDict ser err");
			Debug.LogException (ex);
			return;
		}

		WebServiceClient.Instance ().SendReport ("exception", exDicJson, (bool succ) => {
			if (succ)
				Debug.Log ("report exception succ");
			else {
				Debug.LogWarning ("report ex failed");
				LocalStorageHelper.UpdateMiscStringConf ("exception", exDicJson);
			}
		});
	}

	/// <summary>
	/// Makes the getters reread local user data on their next call.
	/// </summary>
	public void ClearCurUserCachedData () {
		curChipCached = null;
		curExpCached = null;
		shieldTimeIsCached = false;
		userExtraConfIsCached = false;
	}

	public Texture2D _head;

	/// <summary>
	/// Loaded from picture cache key "head" on first use; stays null while nothing is cached.
	/// </summary>
	public Texture2D getMyHead () {
		if (_head == null) {
			_head = GetCachedPicture ("head");
		}
		return _head;
	}

	public void UpdateMyHead (Texture2D tex) {
		_head = tex;
		CachePicture ("head", tex);
	}

	/// <summary>
	/// Null when the key was never set or has been cleared.
	/// </summary>
	public int? GetInterSceneParamInt (string key) {
		if (_interSceneParams == null || !_interSceneParams.ContainsKey (key))
			return null;
		return _interSceneParams [key];
	}
	public void SetInterSceneParamInt (string key, int value) {
		if (_interSceneParams == null) {
			_interSceneParams = new Dictionary<string, int> ();
		}
		_interSceneParams [key] = value;
	}

	public void ClearInterSceneParamInt (string key) {
		if (_interSceneParams == null || !_interSceneParams.ContainsKey (key))
			return;
		_interSceneParams.Remove (key);
	}

	public int InGameNoviceGiftPopupCnt {
		get; set;
	}
	public bool IsFirstLoadInLaunch {
		get; set;
	}

    void OnApplicationQuit()
    {
        Umeng.Analytics.EventEnd("game_end");
    }

	bool isLoading = false;

	/// <summary>
	/// isLoading blocks overlapping loads and is cleared for ids GetLevelName doesn't know. The
	/// game is marked played under misc int conf gameId and the init, data and join requests go out
	/// before the scene loads. A downloadable game needs a cached bundle, otherwise the flag is
	/// cleared and no scene loads.
	/// </summary>
	public void LoadScene (string gameId, int scale) {
		if (isLoading)
			return;
		isLoading = true;

        var slotMachineIdName = GetLevelName(gameId);

		if (slotMachineIdName == null) {
			isLoading = false;
			return;
		}

		/// mark slot machine as played.
		LocalStorageHelper.UpdateMiscIntConf (gameId, 1);

		// send to hit millions server.
		HitMillionsCasinoSDK.SendInitGameReq ("slot", gameId);
		
		SlotProtoHandler.SendGetDataReq (gameId);
		SlotProtoHandler.SendJoinTableReq (gameId);

		try {
			if (null != MessengerHelper.main)
				Messenger.Cleanup ();
			SoundManager.Inst.Reset ();

			if (Instance ().IsBuiltinGame (gameId))
				StartCoroutine (LoadSceneAsync (slotMachineIdName));
			else
				Instance ().GetGameAssetBundle (gameId, (AssetBundle bundle) => {
					if (bundle != null) {
						StartCoroutine (LoadSceneAsync (slotMachineIdName));
					} else {
						isLoading = false;
					}
				});
		} catch (Exception ex) {
			Debug.LogError (ex.Message);
		}
	}

	/// <summary>
	/// Waits at least 1.2 seconds of game time before LoadLevel, then clears isLoading.
	/// </summary>
	IEnumerator LoadSceneAsync (string sceneName) {
		float startTime = Time.time;
		while (Time.time - startTime < 1.2f) {
			yield return null;
		}
		Application.LoadLevel (sceneName);
		isLoading = false;
		yield return null;
	}

    /// <summary>
    /// "s7" gives 7; ids not starting with "s" or with a non-numeric rest, including "s" alone,
    /// give -1.
    /// </summary>
    public static int getLevelByGameId(string gameId)
    {
        if (!gameId.StartsWith("s"))
            return -1;
        string levelStr = gameId.Substring(1);
        int level = 0;
        if (!int.TryParse(levelStr, out level))
            return -1;
        return level;
    }

    /// main slot sprite for poprol
    public static string getMainSpriteName(string slotId, bool isBig=false)
    {
        if (slotId == null)
            return string.Empty;

        int lvl = getLevelByGameId(slotId);
        if (lvl < 0)
            return null;

        if (lvl < 1 || lvl > 11)
            return null;
        return lvl.ToString("D3") + (isBig?"_d":"_x");
    }

    /// <summary>
    /// Maps s1 to s10 to scene names and anything else to null, which LoadScene treats as an
    /// unknown game.
    /// </summary>
    public static string GetLevelName(string slotMachineId)
    {
        if (slotMachineId == "s1")
            return "FruitFiesta";
        else if (slotMachineId == "s2")
            return "LuckyVegas";
        else if (slotMachineId == "s3")
            return "Pirate";
        else if (slotMachineId == "s4")
            return "CandyMagic";
        else if (slotMachineId == "s5")
            return "ForestAdventure";
        else if (slotMachineId == "s6")
            return "Classic7";
        else if (slotMachineId == "s7")
            return "MythsOfGreece";
        else if (slotMachineId == "s8")
            return "Diamond";
        else if (slotMachineId == "s9")
            return "Witch";
        else if (slotMachineId == "s10")
            return "IceFire";

        return null;
    }

    /// <summary>
    /// Download URL of the first lobby item matching slotId, or null; requires stored lobby data
    /// with an item list.
    /// </summary>
    public static string GetSlotURL(string slotId)
    {
        var lobbyData = Instance().GetLobbyData();
        var itms = lobbyData.items;

        for (var i=0; i<itms.Count; i++)
        {
            var itm = itms[i];
            if (string.Equals(slotId, itm.gameId))
                return itm.downloadURL;
        }

        return null;
    }

    /// <summary>
    /// The items are built once from the parallel arrays. Their shared expiry comes from misc conf
    /// "PROMO_EXP_TIME", stored on the first call as local now plus 6 minutes, so later calls keep
    /// that fixed time; it is written with ToString and read back with DateTime.Parse.
    /// </summary>
    public List<PromoItemData> GetPromoItemsData () {
        if (promoItems == null) {
            promoItems = new List<PromoItemData> ();
            for (int index = 0; index < ids.Length; index++) {
                PromoItemData item = new PromoItemData ();
                item.id = ids [index];
                item.skuId = skuIds [index];
                item.addChip = addChips [index];
                item.freePercent = freePercents [index];
                item.lifeTimeLimit = lifeTimeLimit;
                item.expireTime = DateTime.Now.AddHours (expireHours);    //just init 

                promoItems.Add (item);
            }
        }


        DateTime time = DateTime.Now.AddHours (expireHours);
        string expTimeStr = LocalStorageHelper.GetMiscStringConf ("PROMO_EXP_TIME");
        if (string.IsNullOrEmpty (expTimeStr))
            LocalStorageHelper.UpdateMiscStringConf ("PROMO_EXP_TIME", time.ToString ());
        else
            time = DateTime.Parse (expTimeStr);
        
        for (int index = 0; index < promoItems.Count; index++)
            promoItems [index].expireTime = time;
    
        return promoItems;
    }


    /// <summary>
    /// Prefers the cached head picture; otherwise loads the built-in picture for userPicID from
    /// Resources. With no cached head and an id of 0 or less, the texture is left unchanged.
    /// </summary>
    public void UpdateUserPic(UITexture myHead, int userPicID)
    {
        if (Instance().getMyHead() != null)
            myHead.mainTexture = Instance().getMyHead();
        else if(userPicID > 0) 
        {
            string imagePath = "Lobby/PersonInfo/" + StoreKeys.prefixBuiltInPic + userPicID;
            myHead.mainTexture = Resources.Load(imagePath) as Texture2D;
        }
    }

    /// <summary>
    /// Keeps a comma-separated list in extra conf "played_slot" and appends the id only if absent:
    /// "s1,s3" plus "s2" becomes "s1,s3,s2". Each append logs an extra_conf snapshot.
    /// </summary>
    private void SetPlayedSlots(string slotId)
    {
        string playedSlotStr = DataStoreAgent.Instance().GetUserExtraConfString("played_slot");
        if (playedSlotStr == null)
        {
            SetUserExtraConfString("played_slot", slotId);
        }
        else
        {
            string[] idsSlot = playedSlotStr.Split(new char[] { ',' });
            foreach (string itm in idsSlot) {
                if (string.Equals(itm, slotId))
                    return;
            }

            SetUserExtraConfString("played_slot", playedSlotStr + "," + slotId);
        }
    }
}
