/*
 * Shows the celebration for a large win. The broadcast handler compares the win multiple with the
 * jackpot, mega, huge and big thresholds and fills a MoreBonusData. The private overload turns on
 * the matching panel, plays its sound and places a particle effect under it. Update hides the
 * panel on a timer: a jackpot waits for its count-up to finish plus four seconds, other kinds go
 * after 3.4 seconds. A cancel message hides the current panel early.
 */
using UnityEngine;

/// <summary>
/// One effect request: its kind, the multiple and bet per line used for the jackpot amount, and the
/// count-up time in seconds.
/// </summary>
public sealed class MoreBonusData
{
	public MoreBonusEffectType type; 
	public int multiple;
	public int betPerLine;
	public float duration;
}

public class MoreBonusEffect : MonoBehaviour {
	[SerializeField] private GameObject _jackpotObject;
	[SerializeField] private UILabel _jackpotBonusLabel;

	[SerializeField] private GameObject _bigWinObject;
	[SerializeField] private GameObject _5OfAKindObject;
	[SerializeField] private GameObject _megaWinObject;
	[SerializeField] private GameObject _freeSpins;

	[SerializeField] private GameObject _fxBigWinPrefab;
	[SerializeField] private GameObject _fx5OfAKindPrefab;
	[SerializeField] private GameObject _fxMegaWinPrefab;
	[SerializeField] private GameObject _fxFreeSpinsPrefab;
	[SerializeField] private GameObject _fxJackpotPrefab;

	private int _multiple;
	private int _baseBet;

	/// <summary>
	/// Count-up tween for the jackpot label, polled in Update.
	/// </summary>
	Holoville.HOTween.Tweener _bonusTweener;
	bool _startTweenMoney = false;
	
	/// <summary>
	/// While this is true, the general 3.4 second hide timer stays off so the jackpot timing
	/// applies.
	/// </summary>
	bool _hasJackpot = false;
	/// <summary>
	/// Prevents a new hide timer from being scheduled on every frame while one is pending.
	/// </summary>
	bool _hideStarted = false;

	private GameObject _winEffectObject;
	private GameObject _fxWinEffect;
	
	void Awake()
	{
		Messenger.AddListener<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", this.OnMoreBonusEffect);
		Messenger.AddListener("GAME_MSG_CANCEL_EFFECT", this.OnCancelEffect);
	}
	
	void OnMoreBonusEffect(int betPerLines, int totalMultiple, bool jackpot)
	{
		// Jackpot handling needs both the jackpot flag and a multiple at or above the jackpot
		// threshold.
		_hasJackpot = jackpot && totalMultiple >= SlotMachineInstance.Inst.Wins._jackpot;
		
		MoreBonusData data = new MoreBonusData();
		data.betPerLine = betPerLines;
		data.duration = 2.5f;
		// Thresholds are tried from jackpot downward and the first one met decides. Reaching the
		// jackpot level without the flag shows a mega win, and huge and big both show a big win.
		// Below big, a bet per line of 0 means free spins; anything else means five of a kind.
		if(totalMultiple >= SlotMachineInstance.Inst.Wins._jackpot)
		{
			if(jackpot)
			{
				data.type = MoreBonusEffectType.JACKPOT;
				data.multiple = SlotBase.Inst.Wins._jackpot;
				data.duration = 2.5f;
			}
			else
				data.type = MoreBonusEffectType.MEGAWIN;
		}
		else if(totalMultiple >= SlotMachineInstance.Inst.Wins._mega)
		{
			data.type = MoreBonusEffectType.MEGAWIN;
		}
		else if(totalMultiple >= SlotMachineInstance.Inst.Wins._huge)
		{
			data.type = MoreBonusEffectType.BIGWIN;
		}
		else if(totalMultiple >= SlotMachineInstance.Inst.Wins._big)
		{
			data.type = MoreBonusEffectType.BIGWIN;
		}
		else
		{
			if(0 == betPerLines)
				data.type = MoreBonusEffectType.FREESPINS;
			else
				data.type = MoreBonusEffectType.FIVEOFAKIND;
		}
		
		this.OnMoreBonusEffect(data);
	}

	private void OnMoreBonusEffect(MoreBonusData data)
	{
		// Any effect still on screen is removed before the new one is made.
		if(this._fxWinEffect != null)
		{
			GameObject.DestroyObject(this._fxWinEffect);
			this._fxWinEffect = null;
		}

		GameObject fxEffectPrefab = null;

		if(data.type == MoreBonusEffectType.JACKPOT)
		{
			fxEffectPrefab = this._fxFreeSpinsPrefab;
			this._winEffectObject = this._jackpotObject;

			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Jackpot", false);
			StatGameData.Instance.IncreaseData("numberOfJackpot", 1);
			this.OnBonusJackpot(data.multiple, data.betPerLine, data.duration);
		}
		else
		{
			switch(data.type)
			{
			case MoreBonusEffectType.MEGAWIN:
				this._winEffectObject = this._megaWinObject;
				fxEffectPrefab = this._fxMegaWinPrefab;

				Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "MegaWin", false);
				StatGameData.Instance.IncreaseData("numberOfMegawin", 1);
				break;
			case MoreBonusEffectType.BIGWIN:
				this._winEffectObject = this._bigWinObject;
				fxEffectPrefab = this._fxBigWinPrefab;
				Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "BigWin", false);
				break;
			case MoreBonusEffectType.FIVEOFAKIND:
				this._winEffectObject = this._5OfAKindObject;
				fxEffectPrefab = this._fx5OfAKindPrefab;
				Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "5OfAKind", false);
				break;
			case MoreBonusEffectType.FREESPINS:
				this._winEffectObject = this._freeSpins;
				fxEffectPrefab = this._fxFreeSpinsPrefab;
				Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "FreeSpinFx", false);
				break;
			default:
				Debug.LogError("no bonus type : " + data.type);
				return;
			}
			// The jackpot branch skips this line; OnBonusJackpot turns its panel on instead.
			NGUITools.SetActive(this._winEffectObject, true);
		}
		
		this._fxWinEffect = GameObject.Instantiate(fxEffectPrefab) as GameObject;
		if(this._fxWinEffect != null)
		{
			this._fxWinEffect.transform.parent = this._winEffectObject.transform;
			this._fxWinEffect.transform.localPosition = new Vector3(0, 0, 0);
			// The instance keeps its prefab scale multiplied by 0.013.
			this._fxWinEffect.transform.localScale = this._fxWinEffect.transform.localScale * 0.013f;
		}
        if(this._fxWinEffect != null)
		    this._fxWinEffect.SetActive(true);
	}
	
	void OnBonusJackpot(int mul, int betPerLine, float duration)
	{
		this._jackpotObject.SetActive(true);
		_startTweenMoney = false;
		_jackpotBonusLabel.text = string.Empty;
		
		_multiple = mul;
		_baseBet = betPerLine;
		// The label counts from half to the full amount: multiple 50 and bet 20 give 1000, counted
		// up from 500 over 2.5 − 1.2 = 1.3 seconds.
		int toNum = _multiple * _baseBet;

		_bonusTweener = HOTweenExt.TweenLabelNumber(this._jackpotBonusLabel, toNum/2, toNum, duration - 1.2f, Holoville.HOTween.EaseType.Linear, "#,##0");
		
		_startTweenMoney = true;
	}
	
	void OnCancelEffect()
	{
		if(this._winEffectObject != null)
		{
			NGUITools.SetActive(this._winEffectObject, false);
			this._winEffectObject = null;
		}
	}
	
	void Update()
	{
		if(_startTweenMoney && _bonusTweener != null)
		{
			// Once the count-up finishes, the jackpot panel and effect are hidden four seconds
			// later. The flags are cleared right away so this branch runs only once.
			if(_bonusTweener.isComplete)
			{
				StartCoroutine(Utilities.DelayAction(4.0f, ()=>{
					if(this._fxWinEffect != null)
					{
						GameObject.DestroyObject(this._fxWinEffect);
						this._fxWinEffect = null;
					}
					_jackpotObject.SetActive(false);
				}));

				this._startTweenMoney = false;
				this._hasJackpot = false;
				this._winEffectObject = null;
			}
		}
		// For every other kind, one timer starts per shown panel and hides it and its effect after
		// 3.4 seconds.
		if(this._winEffectObject != null && !this._hasJackpot && !this._hideStarted)
		{
				this._hideStarted = true;
				StartCoroutine(Utilities.DelayAction(3.4f, ()=>{
					this._hideStarted = false;
					if(this._fxWinEffect != null)
					{
						GameObject.DestroyObject(this._fxWinEffect);
						this._fxWinEffect = null;
					}
					
					NGUITools.SetActive(this._winEffectObject, false);
					this._winEffectObject = null;					
				}));
		}
	}
}
