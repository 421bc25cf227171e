using UnityEngine;
using System;

public static class URLs 
{

    public static string URL_PREFIX = "http://slot.gameserver.example";
	public const string CUR_VER = "3.0.1";
	public const string FACE_PATH = "/static/face/";
	public const string LOGIN_URL = "/api/user/login";
	public const string CONNECT_URL = "/api/user/connect";
	public const string LOBBY_URL = "/api/lobby";
	public const string VER_CHECK_URL = "/api/version/check";

	public const string SHOP_URL = "/api/shop";
	public const string UPDATECHIP_URL = "/api/user/update";
    public const string CLAIM_FREE_URL = "/api/chips/getfree";

	public const string SHOP_SPECIAL_URL = "/api/shop/special/";

	public const string PUSH_ID_URL = "/api/pushid";

	public const string PURCHASE_VERIFY_URL = "/api/shop/verify";
	public const string REPORT_URL = "/api/report";
	public const string POLLFBPAY_URL = "/api/shop/checkclaimfbpay";
	public const string UPLOAD_USER_DATA = "/api/user/logstat";
	
	public const string UPLOAD_USER_ACHIEVE = "/api/user/updach";
	public const string GET_USER_ACHIEVE = "/api/user/getach";
	public const string UPDATE_USER_ACHIEVE = "/api/achievement?clientVer=";

	public const string UPLOAD_USER_VIP_PTS = "/api/user/updvip";
	public const string GET_VIP_CFG = "/api/vipconf?clientVer=";

    public const string CHK_USER_INVITE_CODE = "/api/user/chkinv";

    public const string USER_DATA_URL = "/user/data";
    public const string IOS_IAP_NOTIFY_URL = "/iap/ios";

	public const string EXCHG_URL = "/user/exchg";
	public const string UPDATE_METRIC_URL = "/user/updtmtrc";

	public const string SET_NAME_URL = "/user/setnick";
	public const string UPLOAD_FACE_URL = "/user/upface";

	public const string NEW_PURCHASE_URL = "/iap/newpurchase";

	public const string TASK_PURCHASE_PAY_TEST = "/api/task_purchase_test_recharge/";
	public const string TASK_PURCHASE_CFG = "/api/task_purchase_cfg";
	public const string TASK_PURCHASE_PROGRESS = "/api/task_purchase_progress";
	public const string TASK_PURCHASE_RECV = "/api/task_purchase_recv";

    public const string SET_USER_PROFILE = "/api/user/setprofile";

	public const string WEEKLY_RANK_URL = "/api/weeklyRank?clientVer=";
	public const string VIP_POINTS_RANK_URL = "/api/vipPointsRank?clientVer=";
	public const string MONTHLY_RANK_URL = "/api/monthlyRank?clientVer=";
	public const string DAILY_RANK_URL = "/api/dailyWinRank?clientVer=";
	public const string DAILY7_CFG = "/api/daily7";

	public static string getFullURL(string part)
	{
		if(part.StartsWith("http://")){
			return part;
		}
		return URL_PREFIX +  part;
	}	

	public static string getFullFaceURL(string fileName)
	{
		if(fileName.StartsWith("http://")){
			return fileName;
		}
		if(fileName.StartsWith(URLs.FACE_PATH)){
			return URLs.getFullURL(fileName);
		}
		else{
			return URLs.getFullURL(URLs.FACE_PATH + fileName);
		}
	}

	public static string getGameAssetBundleURL(string gameId, int ver)
	{
		string path = null;
		#if UNITY_ANDROID
		path = "/static/gab_android/";
		#else
		path = "/static/gab/";
		#endif
		
		return URL_PREFIX + path + gameId + "_" + ver.ToString() + ".unity3d";
	}

	public static string getGameDataURL(string gameId, int ver)
	{
		return URL_PREFIX + "/static/gd/"+gameId+"_"+ver.ToString();
	}
}
