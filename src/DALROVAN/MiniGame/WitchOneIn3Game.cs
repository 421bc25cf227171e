/*
 * Runs the witch pick-one-of-three bonus. Awake collects the freePlay1, freePlay2, … buttons in
 * order. OnMiniGameResult clears the pick flag, shows the buttons with their handlers, and plays
 * the result dialog tweens forward. The first click triggers that button's Animator. When the
 * animation ends, the picked button shows the bonus payout and the other buttons reveal values
 * taken from the result's ListData. Then the dialog shows the multiplier, payout and total. The
 * return button reverses the dialog, resets the S9 pot and percent data and the progress bar,
 * clears the labels and exits.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class WitchOneIn3Game : MiniGame 
    {
        [SerializeField]
        GameObject _fxCamera;

        [SerializeField]
        GameObject _resultDlg;

        [SerializeField]
        GameObject _returnBtn;

        [SerializeField]
        UILabel _resultLabel;

        [SerializeField]
        UISlider _progressBarUISlider;

        /// <summary>
        /// Buttons in name order; freePlay1 is at index 0.
        /// </summary>
        private List<Transform> _listFreePlayButtons = new List<Transform>();

        private Vector3[] bonusButtonTrans = new Vector3[3]; 

        private Vector3[] bonusButtonOriginScales = new Vector3[3]; 

        /// <summary>
        /// Set on the first click so later clicks are ignored until the next result clears it.
        /// </summary>
        private bool isBonused;

        protected override void Awake()
        {
            base.Awake();

            this._resuldId = MiniGameResultId.Witch_OneIn3;

            // Lookup is 1-based and stops at the first missing name. Each button found gets sprite
            // depth 1000.
            int nIdx = 1;
            while (true)
            {
                string szObjName = string.Concat("freePlay", nIdx);
                Transform t = this._gameRoot.transform.Find(szObjName);
                if (t != null)
                {
                    this._listFreePlayButtons.Add(t);
                    t.gameObject.GetComponent<UISprite>().depth = 1000;
                }
                else
                    break;

                nIdx++;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            this.isBonused = false;
            this.FreePlayEffect();
            return true;
        }

        private void FreePlayEffect()
        {
            this._gameRoot.SetActive(true);
            this._miniGameBG.SetActive(true);

            if (this._miniGameBG.GetComponent<TweenAlpha>())
                this._miniGameBG.GetComponent<TweenAlpha>().PlayForward();

            // The dialog's scale and position tweens play forward here and in reverse in
            // ReturnGameBtnsClick.
            this._resultDlg.GetComponent<TweenScale>().PlayForward();
            this._resultDlg.GetComponent<TweenPosition>().PlayForward();

            for (int nIdx = 0; nIdx < this._listFreePlayButtons.Count; nIdx++)
            {
                Transform t = this._listFreePlayButtons[nIdx];
                t.gameObject.SetActive(true);

                // All buttons share the same click and animation-end handlers. The handlers tell
                // buttons apart by the GameObject they receive.
                UIEventListener.Get(t.gameObject).onClick = FreePlayBtnsClick;
                UIEventListener.Get(_returnBtn).onClick = ReturnGameBtnsClick;
                AnimEventListener.Get(t.gameObject).onEndAnim = AnimCallbak;
            }
        }

         void AnimCallbak(GameObject btn)
         {
            // The button whose animation ended shows the bonus payout at once.
            this.SetBetLabel(btn.transform, this._result.BonusPayout);

            for (int nIdx = 0; nIdx < this._listFreePlayButtons.Count; nIdx++)
            {
                Transform t =  this._listFreePlayButtons[nIdx];
                if (btn.transform != t)
                {
                    // Takes the first ListData value and removes it (that first occurrence is the
                    // front element), so each unpicked button gets the next value in order. The
                    // reveal is delayed 1 s.
                    int nTemp = this._result.ListData[0];
                    this._result.ListData.Remove(nTemp);
                    StartCoroutine(Utilities.DelayAction(1.0f, () => this.SetBetLabel(t, nTemp)));
                }
            }

            int _prizePot = this._result.Multiplier;
            // The delay in seconds equals the button count: three buttons wait 3 s before the root
            // hides and the dialog appears.
            StartCoroutine(Utilities.DelayAction(this._listFreePlayButtons.Count, () =>
            {
                this._gameRoot.SetActive(false);
                this._resultDlg.gameObject.SetActive(true);
                // The dialog text reads "multiplier x bonus payout = total payout". Thousands
                // separators are applied to the multiplier and the total only.
                this._resultLabel.text = string.Concat(_prizePot.ToString("#,##0"), " x ", this._result.BonusPayout, " = ", this._result.TotalPayout.ToString("#,##0"));
            }));
         }

        private void SetBetLabel(Transform btn, int bet)
        {
            Transform panel = btn.transform.FindChild("OrderPanel");
            if(panel != null)
            {
                Transform t = panel.FindChild("betLabel");
                t.gameObject.SetActive(true);
    
                UILabel label = t.GetComponent<UILabel>();
                if (label != null)
                    label.text = bet.ToString();
            }
        }

        private void HideBetLabelItem(Transform btn)
        {
            Transform panel = btn.transform.FindChild("OrderPanel");
            if(panel != null)
            {
                Transform t = panel.FindChild("betLabel");
                UILabel label = t.GetComponent<UILabel>();
                if (label != null)
                    label.text = string.Empty;
                t.gameObject.SetActive(false);
            }
        }

        private void HideBetLabels()
        {
            for(int i = 0; i < this._listFreePlayButtons.Count; ++i)
            {
                Transform t = this._listFreePlayButtons[i];
                HideBetLabelItem(t);
            }
        }

        void FreePlayBtnsClick(GameObject btn)
        {
            // Lets only the first click trigger an animation.
            if (this.isBonused) return;

            this.isBonused = true;

            Animator animator = btn.GetComponent<Animator>();
            animator.SetBool("isClicked", true);
        }

        void ReturnGameBtnsClick(GameObject btn)
        {
            this._resultDlg.GetComponent<TweenScale>().PlayReverse();
            this._resultDlg.GetComponent<TweenPosition>().PlayReverse();

            // The 0.39 s delay lets the reverse dialog tweens play before the dialog and
            // background are hidden.
            StartCoroutine(Utilities.DelayAction(0.39f, () =>
            {
                // Pot and percent for S9 are reset to 0 to match the emptied progress bar.
                DataManager.Instance.SetGameDataLong(DataKeys.Pot_S9,0);
                DataManager.Instance.SetGameDataLong(DataKeys.Percent_S9, 0);
                this._progressBarUISlider.value = 0f;
                HideBetLabels();

                this._resultDlg.SetActive(false);
                this._miniGameBG.SetActive(false);
               
                ExitMiniGame();
            }));
        }
    }
}
