/*
 * Holds a sales promotion's tier configuration and the user's progress on each tier, and answers
 * the UI's questions about them. The configuration is read from a local file, refreshed from the
 * web service and parsed into per-tier payment thresholds and per-day coin bonuses. Progress comes
 * from a server request and is kept as one status record per tier. The progress getters index that
 * list by the same tab index as the configuration. Update keeps polling for progress every few
 * seconds until a sync succeeds. Claims and local payments then change the stored statuses in
 * place.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class SalesPromotionLogic : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance, created on first access.
    /// </summary>
    private static SalesPromotionLogic _inst;

    /// <summary>
    /// Tier config keyed by the tier's position in the config list, so keys run 0..n-1.
    /// </summary>
    private Dictionary<int, SalesPromotionItem> _salesPromotItemDict = new Dictionary<int, SalesPromotionItem>();

    /// <summary>
    /// One entry per tier in server order; every getter indexes it by tab index without a range
    /// check except GetFinishedItemCount.
    /// </summary>
    private List<SalesPromotionDailyStatus> _dailyStatus = new List<SalesPromotionDailyStatus>();

    public class SalesPromotionItem
    {
        public float cond_accu;
        public int[] coins; //bonus
    }

    public class SalesPromotionDailyStatus
    {
        /// <summary>
        /// cnt_idx is the day slot currently accumulating payments; cnt_accu is the amount paid
        /// toward it; finishedItemCnt counts slots with status FINISHED.
        /// </summary>
        public int cnt_idx;
        public float cnt_accu;
        public float cond_accu;
        public int finishedItemCnt;
        public SalesPromotionItemStatus[] dailyStatus;
    }

    public class SalesPromotionItemStatus
    {
        public int index;
        public int status;   // 0 未完成 1 已完成(未领取）  2 已领取
    }

    public class TaskItem
    {
        public int class_idx;
        public int day_idx;
    }

    /// <summary>
    /// Values 0..2 match the server's status integers; WAITTING (3) is produced only by
    /// GetItemStatus.
    /// </summary>
    public enum STATUS
    {
        UNFINISHED, FINISHED, CLAIMED, WAITTING
    }

    public static string _InfoStr = "A total of  [5aff00]{0} [-]days prepaid [2af2ff]${1}[-][fff22a]/[-][5aff00]${2}[-]";
    public static float tmp = 1.99f;
    
    /// <summary>
    /// The created object survives scene loads, which keeps Update polling across scenes.
    /// </summary>
    public static SalesPromotionLogic Instance
    {
        get
        {
            if (_inst == null)
            {
                var go = new GameObject("SalesPromotionLogic");
                _inst = go.AddComponent<SalesPromotionLogic>();
                GameObject.DontDestroyOnLoad(go);
            }
            return _inst;
        }
    }

    /// <summary>
    /// Seconds between progress polls in Update.
    /// </summary>
    private const int SYNC_TIME = 3;


    public const string SALES7_FILE_NAME = "sales7";

    /// <summary>
    /// Each tier's cond_accu, reallocated for every list-valued key in the config.
    /// </summary>
    public static float[] _dollorCost;
    public static string  _startTime;
    public static string  _lastPayTime;
    public static string  _endTime;
    private static int _promotionDay = -1;


    /// <summary>
    /// True after a progress sync succeeded; Update retries while it is false.
    /// </summary>
    private bool isSyncSucess = false;
    private float _startSyncTime = 0;

    /// <summary>
    /// Clears and rebuilds the tier dictionary from the stored file; on a parse failure the error
    /// is logged and the dictionary may be left empty, so IsInitSalesCfg reports false.
    /// </summary>
    public void InitSalesCfg()
    {
        if (_salesPromotItemDict == null)
        {
            _salesPromotItemDict = new Dictionary<int, SalesPromotionItem>();
        }
        _salesPromotItemDict.Clear();

        try
        {
            string  json = LocalStorageHelper.GetConf(SALES7_FILE_NAME);
            ParsePurchaseCfgJson(json);
        }
        catch (System.Exception e)
        {

            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Example: a tier list holding one tier
    /// {"cond_accu":"4.99","day":[{"bonus":"100"},{"bonus":"200"}]} yields dict[0] = {4.99, [100,
    /// 200]} and _dollorCost = [4.99].
    /// </summary>
    private void ParsePurchaseCfgJson(string json)
    {
        try
        {
            var items = Json.Deserialize(json) as Dictionary<string, object>;
            foreach (var item in items)
            {
                if (item.Key == "starttime")
                {
                    _startTime = items["starttime"].ToString();
                    _promotionDay = Utilities.GetDayDelta(_startTime, System.DateTime.Now.ToString());
                    continue;
                }
                
                if (item.Key == "endtime")
                {
                    _endTime = items["endtime"].ToString();
                    continue;
                }

                // Every key other than the two time strings is read as the tier list.
                var list = items[item.Key] as List<object>;
                _dollorCost = new float[list.Count];
                for(int i = 0; i < list.Count; ++i)
                {
                    var o = list[i] as Dictionary<string, object>;
                    string cond_accu = o["cond_accu"].ToString();
                    var days = o["day"] as List<object>;
                    SalesPromotionItem itemInfo = new SalesPromotionItem();
                    itemInfo.cond_accu = float.Parse(cond_accu);
                    _dollorCost[i] =  itemInfo.cond_accu;
                    itemInfo.coins = new int[days.Count];
                    for (int j = 0; j < days.Count; ++j)
                    {
                        var day = days[j] as Dictionary<string, object>;
                        itemInfo.coins[j] =  int.Parse(day["bonus"].ToString());
                    }

                    _salesPromotItemDict.Add(i, itemInfo);
                }
            }


            
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Expects a list of tiers, each with cnt_idx, cnt_accu, cond_accu and a "day" list of {idx,
    /// st}; an empty list keeps the previous progress because the clear only happens when data
    /// arrives.
    /// </summary>
    public void ParseUserPurchaseProgress(string json)
    {
        try
        {
            List<object> list = Json.Deserialize(json) as List<object>;
            if (list.Count != 0)
            {
                _dailyStatus.Clear();
            }
            for (int i = 0; i < list.Count; ++i)
            {
                var n = new SalesPromotionDailyStatus();
                var o = list[i] as Dictionary<string, object>;
                n.cnt_idx = int.Parse(o["cnt_idx"].ToString());
                n.cnt_accu = float.Parse(o["cnt_accu"].ToString());
                n.cond_accu = float.Parse(o["cond_accu"].ToString());
                var days = o["day"] as List<object>;
                n.dailyStatus = new SalesPromotionItemStatus[days.Count];
                for (int j = 0; j < days.Count; ++j)
                {
                    var day = days[j] as Dictionary<string, object>;
                    SalesPromotionItemStatus daySta = new SalesPromotionItemStatus();
                    daySta.index = int.Parse(day["idx"].ToString());
                    daySta.status = int.Parse(day["st"].ToString());

                    // Only FINISHED slots count, so the count is rewards earned but not yet
                    // claimed.
                    if (daySta.status == (int)SalesPromotionLogic.STATUS.FINISHED)
                    {
                        n.finishedItemCnt += 1;
                    }
                    n.dailyStatus[j] = daySta;
                }
                _dailyStatus.Add(n);
            }

            if (_dailyStatus.Count != 0)
                isSyncSucess = true;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Expects {"bonus": n}; parse errors are not caught here and reach the web callback.
    /// </summary>
    private int GetClaimRewardCoins( string json)
    {
        var items = Json.Deserialize(json) as Dictionary<string, object>;
        string bonus = items["bonus"].ToString();
        return int.Parse(bonus);
    }

    /// <summary>
    /// 获取礼包配置
    /// </summary>
    public void GetPurchaseCfg(System.Action<bool> callback)
    {
        // The cached config is loaded first and reported at once if present; the callback can fire
        // again after a successful refresh, and with no cache and a failed request it never fires.
        InitSalesCfg();
        if (IsInitSalesCfg())
        {
            callback(true);
        }

        WebServiceClient.Instance().GetPurchaseCfg((isSucess, result) =>
        {
            if (isSucess)
            {
                var items = Json.Deserialize(result) as Dictionary<string, object>;
                // Data serialized as "{}" means nothing new, so the cached file is left unchanged.
                if(!string.Equals(Json.Serialize(items["data"]), "{}"))
                {
                    LocalStorageHelper.UpdateConfToFile(SALES7_FILE_NAME, Json.Serialize(items["data"]));
                    InitSalesCfg();
                    callback(isSucess);
                }
            }
        });
    }

    public int GetSalesItemBonusCoins(int _tabIndex, int _dayIndex)
    {
        SalesPromotionItem item = new SalesPromotionItem();
        // The object created above is replaced by TryGetValue; unknown tabs give 0, while a day
        // index beyond the coin array throws.
        if(_salesPromotItemDict.TryGetValue(_tabIndex, out item))
        {
            return item.coins[_dayIndex];
        }
        return 0;
    }

    public int GetFinishedItemCount(int _tabIndex)
    {
        try
        {
            // An out-of-range tab is logged and yields 0.
            SalesPromotionDailyStatus a = _dailyStatus[_tabIndex];
            return a.finishedItemCnt;
        }
        catch (System.Exception e)
        {
        	UnityEngine.Debug.LogException(e);
            UnityEngine.Debug.LogError(e.Message);
        }
        return 0;
    }


    // accu
    public float GetItemProgress(int _tabIndex, int _dayIndex)
    {
        // Example with cnt_idx 2, cnt_accu 1.5, cond_accu 4.99: an unfinished day 2 gives 1.5, an
        // unfinished day 3 gives 0, a claimed day 1 gives 4.99 (a full bar).
        SalesPromotionDailyStatus daily  = _dailyStatus[_tabIndex];
        SalesPromotionItemStatus s = daily.dailyStatus[_dayIndex];
        if (s.status == (int)SalesPromotionLogic.STATUS.UNFINISHED)
        {
            if(daily.cnt_idx >= _dayIndex)
            {
                return daily.cnt_accu;
            }
            return 0;
        }
        return daily.cond_accu;
    }
    
    public float GetItemFinishCondition(int _tabIndex)
    {
     
        // The result comes from the progress record, but this lookup still requires _tabIndex to
        // be within the config tiers, or it throws.
        float maxdolloy = _dollorCost[_tabIndex];
        SalesPromotionDailyStatus daily  = _dailyStatus[_tabIndex];
        return daily.cond_accu;
            
    }

    /// <summary>
    /// Posts task_ids as a one-element JSON array, e.g. [{"class_idx":1,"day_idx":3}]; the callback
    /// runs only when the reply carries a bonus above zero.
    /// </summary>
    public void UpdateCliamItem(int tabIndex, int dayIndex, System.Action<int> callback)
    {
        int cIndex = tabIndex;
        int dIndex = dayIndex;
        Dictionary<string, int> item = new Dictionary<string, int>();
        item.Add("class_idx", cIndex);
        item.Add("day_idx", dIndex);

        List<Dictionary<string, int>> coninList = new List<Dictionary<string, int>>();
        coninList.Add(item);

        Dictionary<string, string> conregeDic = new Dictionary<string, string>();
        conregeDic["task_ids"] = Json.Serialize(coninList);
        string abcd = conregeDic["task_ids"].ToString();
        
        WebServiceClient.Instance().PostHttpRequest(conregeDic, "/api/task_purchase_recv", (isSucess, result) =>
        {
            Debug.Log("UpdateCliamItem isSucess" + isSucess + " result" + result);
            if (isSucess)
            {
                var items = Json.Deserialize(result) as Dictionary<string, object>;
                if (!string.Equals(Json.Serialize(items["data"]), "{}"))
                {
                    int bonus = GetClaimRewardCoins(Json.Serialize(items["data"]));
                    if (bonus > 0)
                    {
                        // Only the slot's status changes; finishedItemCnt keeps its value until
                        // UpdateFinishedItemCount runs.
                        SetItemStatus(tabIndex, dayIndex, (int)SalesPromotionLogic.STATUS.CLAIMED);
                        callback(bonus);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Unfinished slots other than the current cnt_idx are reported as WAITTING. Example with
    /// cnt_idx 2: unfinished day 2 gives 0, unfinished day 4 gives 3, and a claimed day 1 stays 2.
    /// </summary>
    public int GetItemStatus(int _tabIndex, int _dayIndex)
    {
        SalesPromotionDailyStatus _daily_status  = _dailyStatus[_tabIndex];
        int res = _daily_status.dailyStatus[_dayIndex].status;

        int curIdx = _daily_status.cnt_idx;
        if (res == (int)SalesPromotionLogic.STATUS.UNFINISHED)
        {
            if(_dayIndex == curIdx)
            {return (int)SalesPromotionLogic.STATUS.UNFINISHED;}
            return (int)SalesPromotionLogic.STATUS.WAITTING;
        }
        return _daily_status.dailyStatus[_dayIndex].status;
    }

    public int GetPromotionDay()
    {
        System.DateTime dateTime = System.DateTime.Now;
        System.DateTime starTime = System.DateTime.Parse(_startTime);
       // Compares calendar dates only and counts from 1: the start day itself gives 1 and the next
       // day gives 2 whatever the hours; a null or unparsable _startTime throws.
       return (dateTime.Date - starTime.Date).Days + 1;
    }

    private void SetItemStatus(int _tabIndex, int _dayIndex, int status)
    {
        SalesPromotionDailyStatus p_dailyStatus = _dailyStatus[_tabIndex];
        p_dailyStatus.dailyStatus[_dayIndex].status = status;
    }
    /// <summary>
    /// Adds the payment to every tier and marks that tier's current slot FINISHED once its total
    /// reaches the threshold. For example, 3.00 + 1.99 against 4.99 completes it. cnt_idx and
    /// cnt_accu are not advanced or reset here; only a server sync replaces them.
    /// </summary>
    public void SetUserPaymentStatus(float money)
    {
        for(int i = 0; i < _dailyStatus.Count; ++i)
        {
            SalesPromotionDailyStatus daily = _dailyStatus[i];
            daily.cnt_accu += money;
            if(daily.cnt_accu >= daily.cond_accu)
            {
                daily.dailyStatus[daily.cnt_idx].status = 1;
                UpdateFinishedItemCount(i);
            }
        }
    }

    /// <summary>
    /// CLAIMED slots are not counted, so claiming lowers the count after a recount.
    /// </summary>
    public void UpdateFinishedItemCount(int _tabIndex)
    {
        SalesPromotionDailyStatus _daily_status  = _dailyStatus[_tabIndex];
        SalesPromotionItemStatus[] status = _daily_status.dailyStatus;
        int cnt = 0;
        for (int i = 0; i < status.Length;++i )
        {
            if(status[i].status == (int)SalesPromotionLogic.STATUS.FINISHED)
            {
                cnt++;
            }
        }
        _daily_status.finishedItemCnt = cnt;
    }

    public void GetUserProgress(string uid, System.Action<bool> callback)
    {
       

        // Restarting the timer makes Update wait another SYNC_TIME before polling again.
        _startSyncTime = Time.time;
        Dictionary<string, string> conregeDic = new Dictionary<string, string>();
        conregeDic.Add("uid", uid);
        WebServiceClient.Instance().PostHttpRequest( conregeDic,"/api/task_purchase_progress",(isSucess, result) =>
        {
            if (isSucess)
            {
                var items = Json.Deserialize(result) as Dictionary<string, object>;
                if (!string.Equals(Json.Serialize(items["data"]), "{}"))
                {
                    Debug.Log("GetUserProgress succ: " + isSucess + " ParseUserPurchaseProgress: ");
                    ParseUserPurchaseProgress(Json.Serialize(items["data"]));
                    callback(isSucess);
                }
               
            }
            // Runs after the callback and overrides the flag set while parsing, so it ends equal
            // to the request's success even when the data was "{}".
            SetProgressSyncFlag(isSucess);
        });
    }


    public bool GetSalesPromotionStatus()
    {
        
        // True only with config loaded, both times present and start <= now < end in local time;
        // unparsable times throw.
        if (!IsInitSalesCfg()) return false;
        if (_endTime == null || _startTime == null) return false;

        System.DateTime dateTime = System.DateTime.Now;
        System.DateTime starTime = System.DateTime.Parse(_startTime);
        System.DateTime endTime = System.DateTime.Parse(_endTime);

        if (System.DateTime.Compare(dateTime, starTime) >= 0 && System.DateTime.Compare(dateTime, endTime) < 0)
        {
            return true;
        }

        return false;
    } 


    public bool IsUserProgressInit()
    {
        if(_dailyStatus.Count == 0)
        {
            return false;
        }
        return true;
    }

    public bool IsInitSalesCfg()
    {
        if(_salesPromotItemDict.Count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the sync-success flag itself.
    /// </summary>
    public bool IsNeedSyncData()
    {
        return isSyncSucess;
    }

    public void SetProgressSyncFlag(bool value)
    {
        isSyncSucess = value;
    }


    // Update is called once per frame
    void Update()
    {
        // Polls only while no sync has succeeded; once one succeeds, polling stops until
        // SetProgressSyncFlag(false) is called.
        if (Time.time > _startSyncTime + SYNC_TIME)
        {
            _startSyncTime = Time.time;
            if (!isSyncSucess)
            {
                string uid = DataStoreAgent.Instance().Uid;
                GetUserProgress (uid, (isSucess) =>
                {
                    isSyncSucess = isSucess;
                    if (isSucess) SalesPromotionUI.Instance.SetDirtyValue(true);
                });
            }
        }
    }
}
