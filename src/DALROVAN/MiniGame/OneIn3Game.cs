/*
 * Runs a pick-one-of-three bonus round: Awake gathers the numbered item buttons, and
 * OnMiniGameResult resets the pick flag and shows the board through PlayEffect. The first click
 * plays that button's Animator, and the animation-end callback, AnimCallbak, fills in every label
 * and then opens the result panel. The return button clears the stored pot and progress, hides all
 * labels and exits the mini game. The flag isBonused, _listFreePlayButtons and the _result set by
 * the base class are the state that these steps share.
 */
using UnityEngine;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
	public class OneIn3Game : MiniGame
	{
		[SerializeField] private int _resultId;      //MiniGameResultId
		/// <summary>
		/// Set by the first click and cleared by each new result, so only one button per round can
		/// start its reveal animation.
		/// </summary>
		private bool isBonused = false;

		[SerializeField] private GameObject _fxCamera;
		[SerializeField] private GameObject _resultDlg;       //结果面板
		[SerializeField] private GameObject _returnBtn;        //返回按钮
		[SerializeField] private UILabel _resultLabel;//结果文字标签
		[SerializeField] private UISlider _progressBarUISlider;
		//游戏所需对象
		private List<Transform> _listFreePlayButtons = new List<Transform>();

		private Vector3[] bonusButtonTrans = new Vector3[3];
		private Vector3[] bonusButtonOriginScales = new Vector3[3];
		protected override void Awake()
		{
			base.Awake();
			_resuldId = (MiniGameResultId)_resultId;

			//获取所有可用按钮
			int itemId = 1;
			// Looks up gameItem1, gameItem2, and so on, and stops at the first missing number, so
			// items after a gap in the numbering are never collected.
			while(true){
				string itemIdStr = "gameItem" + itemId;
				Transform gameItem = _gameRoot.transform.FindChild(itemIdStr);
				if(gameItem != null){
					_listFreePlayButtons.Add(gameItem);
					//提升深度
					UISprite sprite = gameItem.gameObject.GetComponent<UISprite>();
					// Each found item is expected to carry a UISprite; depth 1000 draws it above
					// widgets with a lower depth.
					sprite.depth = 1000;
				}else{
					break;
				}
				itemId++;
			}
		}
		protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			if (!base.OnMiniGameResult(result, next))
				return false;

			isBonused = false;

			PlayEffect();
			return true;
		}
		private void PlayEffect()
		{
            _gameRoot.SetActive (true);
            _miniGameBG.SetActive (true);
			if(_miniGameBG.GetComponent<TweenAlpha>() != null){
				_miniGameBG.GetComponent<TweenAlpha>().PlayForward();
			}

			_resultDlg.GetComponent<TweenScale>().PlayForward();
			for(int i=0;i<_listFreePlayButtons.Count;i++){
				Transform trans = _listFreePlayButtons[i];
				trans.gameObject.SetActive(true);
				// Handlers are attached again on each result, and assigning onClick replaces the
				// previous delegate rather than adding another.
				UIEventListener.Get(trans.gameObject).onClick = FreePlayBtnsClick;
				UIEventListener.Get(_returnBtn).onClick = ReturnGameBtnsClick;
				// When the clicked button's animation ends, the listener calls AnimCallbak with
				// that button.
				AnimEventListener.Get(trans.gameObject).onEndAnim = AnimCallbak;
			}
		}

		/// <summary>
		/// The picked button shows BonusPayout at once, and every other button shows an entry taken
		/// from ListData one second later.
		/// </summary>
		private void AnimCallbak(GameObject btn){
			SetBetLabel(btn.transform,(int)_result.BonusPayout);
			for(int i=0;i < _listFreePlayButtons.Count; i++){
				Transform trans = _listFreePlayButtons[i];
				if(btn.transform != trans){
					// Always reads index 0 and then removes that value, so each unpicked button
					// consumes the next remaining entry; trans and bet are declared inside the
					// loop, so each delayed lambda keeps its own pair.
					int bet = (int)_result.ListData[0];
					_result.ListData.Remove(bet);
					StartCoroutine(Utilities.DelayAction(1f,()=>SetBetLabel(trans,bet)));
				}
			}
			int _prizePot = (int)_result.Multiplier;
			// The wait in seconds equals the button count, for example 3 s with three buttons,
			// which leaves time for the one-second delayed reveals.
			StartCoroutine(Utilities.DelayAction(_listFreePlayButtons.Count,()=>{
				_gameRoot.SetActive(false);
				_resultDlg.gameObject.SetActive (true);
				// For example, Multiplier 1200, BonusPayout 5 and TotalPayout 6000 give "1,200 x 5
				// = 6,000".
				_resultLabel.text = _prizePot.ToString ("#,##0") + " x " + _result.BonusPayout + " = " + _result.TotalPayout.ToString("#,##0");
			}));



		}

		//设置betLabel
		private void SetBetLabel(Transform btn,int bet){
			// Expects the child path OrderPanel/betLabel; a button without OrderPanel is left
			// unchanged.
			Transform orderPanel = btn.transform.FindChild("OrderPanel");
			if(orderPanel != null){
				Transform bgLabel = orderPanel.FindChild("betLabel");
				bgLabel.gameObject.SetActive(true);
				UILabel uiLabel = bgLabel.GetComponent<UILabel>();
				if(uiLabel != null){
					uiLabel.text = bet.ToString();
				}
			}
		}
		//隐藏betLabel
		private void HideBetLabelItem(Transform btn){
			Transform orderPanel = btn.transform.FindChild("OrderPanel");
			if(orderPanel != null){
				Transform bgLabel = orderPanel.FindChild("betLabel");
				// Clears the text before hiding, so a later SetBetLabel never shows the old
				// number, even briefly.
				UILabel uiLabel = bgLabel.GetComponent<UILabel>();
				if(uiLabel != null){
					uiLabel.text = "";
				}
				bgLabel.gameObject.SetActive(false);
			}
		}
		private void HideBetLabels()
		{
			for(int i=0;i<_listFreePlayButtons.Count;i++){
				Transform btn = _listFreePlayButtons[i];
				HideBetLabelItem(btn);
			}
		}

		//玩家点击任意按钮，开始执行动结果返回动画
		private void FreePlayBtnsClick(GameObject btn){
			// Clicks after the first one in a round are ignored until OnMiniGameResult resets the
			// flag.
			if(!isBonused){
				isBonused = true;
				Animator animator = btn.GetComponent<Animator>();
				bool clickHash = animator.GetBool("isClicked");
				if(!clickHash){
					animator.SetBool("isClicked",true);
				}
			}
		}
		//退出小游戏
		private void ReturnGameBtnsClick(GameObject btn){
			_resultDlg.GetComponent<TweenScale>().PlayReverse();
			// The 0.2 s delay lets the reversed scale tween play before the dialog is deactivated.
			StartCoroutine(Utilities.DelayAction(0.2f,()=>{
				// Zeroes the stored pot and progress values together with the on-screen slider, so
				// the next visit starts empty.
				DataManager.Instance.SetGameDataLong(DataKeys.Pot_S9, 0);
				DataManager.Instance.SetGameDataLong(DataKeys.Percent_S9, 0);
				_progressBarUISlider.value = 0.0f;
				//隐藏出现过的所有betlabel
				HideBetLabels();
				_resultDlg.SetActive(false);
				_miniGameBG.SetActive(false);
				ExitMiniGame();
			}));

		}
	}
}
