/*
 * Holds the VIP level table and the player's VIP points. The table is parsed from a locally stored
 * JSON config and refreshed from the web service on first Instance access. The level, the current
 * table index and the per-level perks are all derived from the points. vipIndex changes only when
 * VipPoint is read or written, so the GetCurrentLevel getters return their defaults until then.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class VipLogic : MonoBehaviour {

	public const string VIP_FILE_NAME = "achvip";
	private static VipLogic _instance;
	private string _jsonData;
	private Dictionary<string, object> _jsonObj;
	private List<VipConfigItem> _allVipItems;

	private Dictionary<string, object> _vipJsonData;
	private Dictionary<string, object> _vipItemJson;
	public class VipConfigItem {
		public int level;
		public int exp;
		public float mul;
		public int dfs;
		public int fcb;
		public int evpr;
	}

	private int vipPoint = 499;
	private int vipLevel;
	private string version = "0";
	private int vipIndex = -1;

	public static VipLogic Instance {
		get
		{
			if (_instance == null)
			{
				_instance = (VipLogic)GameSingleton.GetInstance("VipLogic");
				_instance.UpdateVipConfig();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Rebuilds the table from scratch: every top-level key except "ver" maps to a set of items,
	/// each with level, exp, mul, dfs, fcb and evpr. Any parse error is only logged, leaving
	/// whatever items were added before it.
	/// </summary>
	public void Init() {
		if (_allVipItems == null) {
			_allVipItems = new List<VipConfigItem> ();
		}
		_allVipItems.Clear ();
		try {
			_jsonData = LocalStorageHelper.GetConf (VIP_FILE_NAME);
			_jsonObj = Json.Deserialize (_jsonData) as Dictionary<string, object>;
			
			foreach (var data in _jsonObj) {
				if (data.Key == "ver") {
					version = _jsonObj["ver"].ToString();
					continue;
				}
				_vipJsonData = _jsonObj [data.Key] as Dictionary<string, object>;
				foreach (var _vipData in _vipJsonData) {
					_vipItemJson = _vipJsonData [_vipData.Key] as Dictionary<string, object>;
					VipConfigItem itemVIP = new VipConfigItem();
					itemVIP.level = int.Parse(_vipItemJson["level"].ToString());
					itemVIP.exp = int.Parse(_vipItemJson["exp"].ToString());
					itemVIP.mul = float.Parse(_vipItemJson["mul"].ToString());
					itemVIP.dfs = int.Parse(_vipItemJson["dfs"].ToString());
					itemVIP.fcb = int.Parse(_vipItemJson["fcb"].ToString());
					itemVIP.evpr = int.Parse(_vipItemJson["evpr"].ToString());
					_allVipItems.Add (itemVIP);
				}
			}
		} catch (Exception et) {
			Debug.Log(et.Message);
		}
	}

	// Update VIP Config
	public void UpdateVipConfig() {
		Init ();
		// Sends the version read by Init; a non-empty data object in the reply is written to the
		// local file and parsed again, while "{}" leaves everything as is.
		WebServiceClient.Instance().UpdateVipConfig(version, delegate(bool isSucess, string result) {
			if(isSucess == true)
			{
				Dictionary<string, object> jsonObj = Json.Deserialize(result) as Dictionary<string, object>;
				string strData = Json.Serialize(jsonObj["data"]);
				if(!string.Equals(strData, "{}"))
				{
					LocalStorageHelper.UpdateConfToFile(VIP_FILE_NAME, Json.Serialize(jsonObj["data"]));
					Init();
				}
			}
		});
	}

	/// <summary>
	/// With no table or no level reached, each getter below returns a fixed default.
	/// </summary>
	public float GetCurrentLevelMul() {
		if (vipIndex >= 0 && _allVipItems != null) {
			return _allVipItems[vipIndex].mul;
		}
		return 1;
	}

	public int GetCurrentLevelExp() {
		if (vipIndex >= 0 && _allVipItems != null) {
			return _allVipItems[vipIndex].exp;
		}
		return 500;
	}

	public int GetCurrentLevelDailyFreeSpin() {
		if (vipIndex >= 0 && _allVipItems != null) {
			return _allVipItems[vipIndex].dfs;
		}
		return 0;
	}

	public int GetCurrentLevelCollectCoin() {
		if (vipIndex >= 0 && _allVipItems != null) {
			return _allVipItems[vipIndex].fcb;
		}
		return 1;
	}

	public int GetCurrentLevelMonthlyVipBonus() {
		if (vipIndex >= 0 && _allVipItems != null) {
			return _allVipItems[vipIndex].evpr;
		}
		return 1;
	}

	public int VipLevel {
		get {
			if (_allVipItems != null) {
				// Scans from the end for the last entry whose exp the points reach, which is the
				// highest level only if entries are in ascending exp order.
				for(int i = _allVipItems.Count - 1;i >=0;i--){
					if (vipPoint >= _allVipItems[i].exp) {
						return _allVipItems[i].level;
					}
				}
			}
			return 0;
		}
		set {
			vipLevel = value;
		}
	}

	public int VipPoint {
		get {
			UpdateVipIndex();
			return vipPoint;
		}
		set { 
			vipPoint = value;
			UpdateVipIndex();
		}
	}

	/// <summary>
	/// Example: exps 0, 500 and 1000 for levels 0, 1 and 2; 499 points give index 0, while 500
	/// points give index 1 and, on that change to a level above 0, an "ach_callback" broadcast. If
	/// no entry is reached, the index is set to -1.
	/// </summary>
	private void UpdateVipIndex() {
		if (_allVipItems != null) {
			for(int i = _allVipItems.Count - 1;i >=0;i--){
				if (vipPoint >= _allVipItems[i].exp) {
					vipIndex = i;
					if (vipLevel != _allVipItems[i].level) {
						vipLevel = _allVipItems[i].level;
						if (vipLevel > 0) {
							Messenger.Broadcast<int, long> ("ach_callback", 21, vipLevel);
						}
					}
					return;
				}
			}
		}
		vipIndex = -1;
	}
	
	public List<VipConfigItem> GetAllVipItemsList {
		get {
			return _allVipItems;
		}
	}
}
