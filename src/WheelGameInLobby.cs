/*
 * Controls the lobby bonus wheel. OnSpin charges the base cost plus the chosen add-on cost, locks
 * the buttons and starts the wheel. When the END_WHEEL_GAME message arrives with the landed bet,
 * OnEndBonusWheel adds the add-on percentage and the VIP multiple, credits the coins, animates the
 * totals and unlocks the buttons. The message listeners are added in Awake and removed in
 * OnReturnLobby. Three StringBuilders collect costs and bets, which are sent when the player
 * returns to the lobby or the app is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
public class WheelGameInLobby : MonoBehaviour {
	/// <summary>
	/// The VIP multiple of the base win, indexed by VipLevel minus 1; level 0 receives no VIP
	/// bonus.
	/// </summary>
	private int[] _vipBonus = new int[]{1,2,3,4,5};
	/// <summary>
	/// The add-on bonus as a percentage of the base win, indexed by _addiIndex; index 0 adds
	/// nothing.
	/// </summary>
	private int[] _addiBonus = new int[]{0,30,50,100,150,200};
	/// <summary>
	/// The extra spin cost for each add-on index, paired with _addiBonus.
	/// </summary>
	private int[] _addiBonusCost = new int[]{0,200,400,1000,1500,2000};

	//转轮花费
	private int _spinCost = 500;

	//资源
	public UILabel winsLabel; //基础奖励
	public UILabel additionalCoinsLabel; //额外奖励
	public UILabel vipBonusLabel; //VIP奖励

	public UILabel resultLabel;//结果

	public UILabel _btnLabel;//转轮按钮上的文字
	public UILabel _myCoinLabel;//用户金币数
	public UILabel _myExpLabel;//用户等级
	public UILabel spinCostLabel;//转轮花费

	private int dailyBonusBet; //下注
	private string initText = "?";
	private Dictionary<string,AudioClip> soundData = new Dictionary<string, AudioClip>();
	public UIButton[] addiBtns; //加注按钮列表
	public GameObject[] vipLevelBGs; //Vip信息提示框 Vip图标列表
	public GameObject[] vipGOs; //Vip图标列表

	#region cos相机语言版本用
	/// <summary>
	/// 相机组
	/// </summary>
	public GameObject cameraGO;
	/// <summary>
	/// UI 界面
	/// </summary>
	public GameObject uiGO;
	/// <summary>
	/// 大喇叭
	/// </summary>
	public GameObject bigCheer;
	/// <summary>
	/// 金币最终去的位置
	/// </summary>
	public GameObject coinEndPos;
	/// <summary>
	/// 用户等级经验
	/// </summary>
	public GameObject _experience;
	/// <summary>
	/// VIP详情
	/// </summary>
	public GameObject vipDetailInfo;
	/// <summary>
	/// 转轮父节点
	/// </summary>
	public GameObject _wheelRootGO;
	/// <summary>
	/// UI平滑位移
	/// </summary>
	private TweenPosition uiTweenPos;
	/// <summary>
	/// Camera平滑位移
	/// </summary>
	private TweenPosition cameraTweenPos;
	#endregion

	#region i点语言版本
	/// <summary>
	/// 旋转按钮
	/// </summary>
	[SerializeField] public UIButton btnSpin;
	/// <summary>
	/// 退出按钮
	/// </summary>
	[SerializeField] public UIButton btnBack;
	#endregion
	void Awake(){
		// Both listeners are removed only in OnReturnLobby.
		Messenger.AddListener<int>("END_WHEEL_GAME",OnEndBonusWheel);
		//添加播放声音接口
		Messenger.AddListener<string>("GAME_MSG_PLAY_WHEEL_GAME_SOUND",PlayWheelGameSound);
	}
	
	void Start(){
		spinCostLabel.text = _spinCost.ToString("#,##0");
		// _lastCoin tracks the displayed balance, and each win is added to it.
		_lastCoin = DataStoreAgent.Instance().getUserChip();
		_myCoinLabel.text = _lastCoin.ToString("#,##0");
		//初始化用户信息
		InitUserInfo();
	
		//初始化声音
		InitSound();
		#region 用户轨迹分析
		sbUserData.Append("WheelGameInLobby");
		sbUserData.Append("  vipLevel ");
		sbUserData.Append(VipLogic.Instance.VipLevel);
		sbBet.Append("WheelBet");
		sbBet.Append(" ");
		sbCost.Append("WheelCost");
		sbCost.Append(" ");
		#endregion
	}

	/// <summary>
	/// 初始化声音
	/// </summary>
	private void InitSound(){
		string path = "Sounds/Common/";
		string soundName1 = "AppeareCoin";
		string soundName2 = "EndFlyCoin";

		AudioClip soundObj1 = Resources.Load(path+soundName1) as AudioClip;
		soundData.Add(soundName1,soundObj1);
		AudioClip soundObj2 = Resources.Load(path+soundName2) as AudioClip;
		soundData.Add(soundName2,soundObj2);
	}
	/// <summary>
	/// 初始化用户信息
	/// </summary>
	private void InitUserInfo(){
		// vipGOs is indexed by VipLevel directly, so it needs one entry per level starting at 0.
		vipGOs[VipLogic.Instance.VipLevel].SetActive(true);
		//经验最大值和最小值
		DALROVAN.Data.GameManager manager = DALROVAN.Data.GameManager.Instance;
		long exp = DALROVAN.Data.DataManager.Instance.GetUserExp();
		List<long> levelArr = DALROVAN.Data.DataManager.Instance.GetLevelData(exp);
		// When no level data exists, the level label, experience bar and avatar are all left
		// unset.
		if (levelArr == null) {
			return;
		}
		
		if(_myExpLabel != null){
			_myExpLabel.text = levelArr[0].ToString();
		}
		
		//更新用户经验
		var uiSprite = _experience.GetComponent<UISprite>();
		if(uiSprite){
			// Level 1 counts from 0 experience; higher levels count from the previous level's
			// threshold.
			if ((int)levelArr[0] == 1) {
				tmpLevelExp = 0;
			} else {
				tmpLevelExp = DALROVAN.Data.DataManager.Instance.GetLevelExp((int)levelArr[0]-1);
			}
			_newLevelExp = DALROVAN.Data.DataManager.Instance.GetLevelExp((int)levelArr[0]);
			
			float exp3 = _newLevelExp-tmpLevelExp;
		
			float exp2 = exp-tmpLevelExp;
			// For example, with a previous threshold of 1000, a level threshold of 3000 and 2000
			// experience, the fill is 0.5.
			uiSprite.fillAmount = exp2*1.0F/exp3;	
		}
				
			UITexture uiTexture = _experience.transform.parent.gameObject.GetComponent<UITexture>();
				DataStoreAgent.Instance().UpdateUserPic(uiTexture,DataStoreAgent.Instance().userPicID);
				
	}

	
	private long _lastCoin;
	private int _newLevelExp;
	private int tmpLevelExp;
	private int addiBonus;
	private int lastCoinTmp;
	private int vipBonus;
	private int bonus;
	/// <summary>
	/// For example, with bet 1000, add-on index 2 and VIP level 2: add-on 50*1000/100 = 500, VIP
	/// 2*1000 = 2000, total 3500. The multiply happens before the divide by 100 to keep integer
	/// precision.
	/// </summary>
	private void OnEndBonusWheel(int bet){
		#region 用户轨迹分析使用
		sbBet.Append(bet);
		sbBet.Append(" ");
		#endregion
		//基础奖励
		long base1 = bet;
		winsLabel.text = base1.ToString();
		//额外奖励
		addiBonus = (_addiBonus[_addiIndex] * (int)base1 / 100);

		//VIP奖励
		if(VipLogic.Instance.VipLevel > 0){
			vipBonus = _vipBonus[VipLogic.Instance.VipLevel - 1] * (int)base1;
		}
		//每日转轮奖励
		bonus = (int)base1 + addiBonus + vipBonus;
		//更新UI
		lastCoinTmp = (int)_lastCoin;
		// lastCoinTmp keeps the balance from before the win, so the flying coins count up from it.
		_lastCoin += bonus;
		//每日转轮的收入
		Umeng.GA.Bonus(bonus,Umeng.GA.BonusSource.Source2);
		DataStoreAgent.Instance().modifyUserChip(bonus);
		
		StartCoroutine(DelayAction(0.3F,()=>additionalCoinsLabel.text = addiBonus.ToString()));

		// Reset to zero so that TweenWin counts the result label up from 0.
		tweenWinBase = 0;
		StartCoroutine(DelayAction(0.5F,()=>TweenWin(bonus,EaseType.EaseOutQuad)));
		StartCoroutine(DelayAction(0.9F,()=>{
			Transform firstNode = GameObject.Find("effectCamera/startPos").transform;
			Transform endNode = GameObject.Find("effectCamera/CoinImage").transform;
			// Both end points are looked up by scene path under effectCamera.
			FlyCoinsEffect.Instance().FlyChipsTo(lastCoinTmp, firstNode, endNode, _myCoinLabel,5);
		}));
		StartCoroutine(DelayAction(0.9F,()=>{
			// The add-on choice applies to one spin only and returns to 0 after each result.
			_addiIndex = 0;
			btnBack.isEnabled = true;
			btnSpin.isEnabled = true;
			SetAddiBtnsStatus(true);
		}));
	}
	public void OnFinish(){
		_myCoinLabel.transform.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// 查看VIP详情
	/// </summary>
	public void OnShowVipDetail(){
		if(!vipDetailInfo.activeInHierarchy){
			for(int i=0;i<vipLevelBGs.Length;i++){
				vipLevelBGs[i].SetActive(false);
			}
			if(VipLogic.Instance.VipLevel>0){
				vipLevelBGs[VipLogic.Instance.VipLevel-1].SetActive(true);
			}
			vipDetailInfo.SetActive(true);
		}else{
				vipDetailInfo.SetActive(false);
		}
	}
	//购买VIP
	public void BuyVIPClick(){
		// Opening the shop again while it is already showing is ignored.
		if (ShopCtrl.Instance().IsShowing())
			return;
		_wheelRootGO.SetActive(false);
		ShopCtrl.Instance().Show(()=>{
			_wheelRootGO.SetActive(true);
		},"wheel");
	}

	#region i点语言版本相应逻辑
	/// <summary>
	/// 开始转轮
	/// </summary>
	public void OnSpin(){
		winsLabel.text = initText;
		additionalCoinsLabel.text = initText;
		resultLabel.text = "$";
		//总花费
		int cost = _spinCost + _addiBonusCost[_addiIndex];
		long userCoin = DataStoreAgent.Instance().getUserChip();
		long spinNum = userCoin - cost;
		// With too few coins nothing is charged and the wheel does not start, but the labels above
		// have already been reset.
		if(spinNum >= 0){
			sbCost.Append(cost);
			sbCost.Append(" ");
			DataStoreAgent.Instance().modifyUserChip(-cost);
			_myCoinLabel.text = spinNum.ToString("#,##0");
			//开始转
			btnBack.isEnabled = false;
			btnSpin.isEnabled = false;
			SetAddiBtnsStatus(false);
			WheelGameDrag.Inst.InitWheel();
		}
	}

	/// <summary>
	/// 加注
	/// </summary>
	public void OnSetAdditionalBonus(GameObject go){
		int index = 0;
		// Add-on buttons are named by their index; a non-numeric name is ignored.
		if(int.TryParse(go.name,out index)){
			if(index < _addiBonusCost.Length){
				_addiIndex = index;

				// Choosing an add-on spins at once instead of only selecting it.
				OnSpin();
			}else{
				// An out-of-range index falls back to 0 without spinning.
				_addiIndex = 0;
			}
		}
	}
	//按钮是否可以用
	void SetAddiBtnsStatus(bool st){
		for (int i = 0; i < addiBtns.Length; i++) {
			addiBtns[i].isEnabled = st;
		}
	}
	
	/// <summary>
	/// 返回大厅
	/// </summary>
	public void OnReturnLobby(){
		#region 用户轨迹分析数据
		// The builders are never cleared, so each send carries everything gathered since Start.
		sbUserData.Append(sbCost.ToString());
		sbUserData.Append(" ");
		sbUserData.Append(sbBet.ToString());
		WebServiceClient.Instance().SendUserAnalysisToServer(sbUserData.ToString());
		#endregion
		Messenger.RemoveListener<int>("END_WHEEL_GAME",OnEndBonusWheel);
		Messenger.RemoveListener<string>("GAME_MSG_PLAY_WHEEL_GAME_SOUND",PlayWheelGameSound);
		// Listeners are removed before loading the lobby, because Messenger would otherwise keep
		// calling into this destroyed object.
		Application.LoadLevel("Lobby");
	}

	/// <summary>
	/// Pausing sends the same analytics string as leaving, without removing listeners.
	/// </summary>
	void OnApplicationPause(bool st){
		if(st){
			#region 用户轨迹分析数据
			sbUserData.Append(sbCost.ToString());
			sbUserData.Append(" ");
			sbUserData.Append(sbBet.ToString());
			WebServiceClient.Instance().SendUserAnalysisToServer(sbUserData.ToString());
			#endregion
		}
	}

	#endregion

	/// <summary>
	/// 播放转轮相关的声音
	/// </summary>
	/// <param name="soundName">Sound name.</param>
	void PlayWheelGameSound(string soundName){
		GameObject soundSource = GameObject.Find("UI Root/uiCamera");
		AudioSource source = soundSource.GetComponent<AudioSource>();
		// Only names loaded in InitSound are valid; the Dictionary indexer throws for any other
		// name.
		source.clip = soundData[soundName];
		source.Play();
	}

	#region 变量和函数
	private int _addiIndex;						//加注下标

	//数字奖励
	public int tweenWinBase;					//临时数字

	//停顿
	private IEnumerator DelayAction(float dTime, Action action){
		yield return new WaitForSeconds(dTime);
		action.Invoke();
	}

	#region Wheel game animations

	//加金币
	public void TweenWin (int val, EaseType easeType) {
		TweenParms parms = new TweenParms();
		// HOTween finds tweenWinBase by name, so the string and the public field must match.
		parms.Prop("tweenWinBase",val);
		parms.Ease(easeType).OnUpdate(() => resultLabel.text = tweenWinBase.ToString ("#,##0"));
		HOTween.To (this, 0.5f, parms);
	}
	#endregion

	#region string builder
	StringBuilder sbUserData = new StringBuilder();
	StringBuilder sbBet = new StringBuilder();
	StringBuilder sbCost = new StringBuilder();

	/// <summary>
	/// 数据统计相关
	/// </summary>
	private Dictionary<string,string> _postData = new Dictionary<string, string> ();
	#endregion
	#endregion
}
