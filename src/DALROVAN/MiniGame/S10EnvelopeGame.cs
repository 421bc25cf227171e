/*
 * Runs the S10 envelope bonus. OnMiniGameResult shows the game root and background and finds the
 * envelope button among the root's children. It recentres the button, tweens it in, and hooks its
 * click and animation-end handlers, while the tips and token labels start hidden. The first click
 * plays the button's animation. When that animation ends, the button is restored and hidden, and
 * the token label counts up to the total payout. Two seconds later the mini game closes.
 */
using System;

using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class S10EnvelopeGame : MiniGame 
    {
        [SerializeField]
        public GameObject _pfxClick = null;

        GameObject envelopTipsLabel = null;
        Vector3 oldEnvelopBoxScale = new Vector3();

        Vector3 oldEnvelopBoxPos = new Vector3();

        Quaternion oldEnvelopBoxRotate = new Quaternion();

        public GameObject envelopBtn = null;

        protected override void Awake()
        {
            base.Awake();

            this._resuldId = MiniGameResultId.S10_Envelope;
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "StartEnvelopeMiniGame", false);

            this._gameRoot.SetActive(true);
            this._miniGameBG.SetActive(true);

            // The background fade runs only when a TweenAlpha component is present.
            if (this._miniGameBG.GetComponent<TweenAlpha>())
                this._miniGameBG.GetComponent<TweenAlpha>().PlayForward();


            // Children are matched by exact name. A child whose name matches none of the three
            // names is left as it is.
            foreach (Transform t in this._gameRoot.transform)
            {
                if (String.Compare(t.name, "envelopBtn") == 0)
                {
                    this.envelopBtn = t.gameObject;
                    t.gameObject.SetActive(true);

                    // Scale and rotation are saved so EnvelopBtnAnimEndCallback can undo what the
                    // click animation changed.
                    this.oldEnvelopBoxScale = t.localScale;
                    this.oldEnvelopBoxRotate = t.localRotation;

                    Vector3 vecNewPos = new Vector3(0, 0, 0);
                    t.localPosition = vecNewPos;

                    var param = new Holoville.HOTween.TweenParms();
                    // Over 0.8 s, localRotation is tweened toward the zero vector value; on
                    // completion the tips label is shown.
                    param.Prop("localRotation", vecNewPos)
                       .Ease(Holoville.HOTween.EaseType.EaseInSine)
                       .OnComplete(EnvelopAnimFinishCallback);

                    Holoville.HOTween.HOTween.To(t, 0.8f, param);

                    // Clicks go to EnvelopBtnsClick, and the end of the button's animation goes to
                    // EnvelopBtnAnimEndCallback.
                    UIEventListener.Get(t.gameObject).onClick = EnvelopBtnsClick;
                    AnimEventListener.Get(t.gameObject).onEndAnim = EnvelopBtnAnimEndCallback;
                }

                if (String.Compare(t.name, "envelopTipsLabel") == 0)
                {
                    t.gameObject.SetActive(false);
                    envelopTipsLabel = t.gameObject;
                }

                if (String.Compare(t.name, "envelopTokenLabel") == 0)
                {
                    t.gameObject.SetActive(false);
                }
            }

            return true;
            
        }
        
        private void EnvelopBtnAnimEndCallback(GameObject btn)
        {
            int totalPayout = 0;
            UILabel labelInLayout = btn.transform.parent.FindChild("envelopTokenLabel").gameObject.GetComponent<UILabel>();
            if (labelInLayout != null)
            {
                btn.transform.localScale = this.oldEnvelopBoxScale;
                btn.transform.localRotation = this.oldEnvelopBoxRotate;
                btn.SetActive(false);

                totalPayout = _result.TotalPayout;
                btn.transform.parent.FindChild("envelopTokenLabel").gameObject.SetActive(true);
                // Counts from half the payout up to the full payout over 1 s, using integer
                // division. For a payout of 1001, the label runs from 500 to 1,001.
                HOTweenExt.TweenLabelNumber(labelInLayout, totalPayout / 2, totalPayout, 1f, Holoville.HOTween.EaseType.EaseOutQuad, "#,##0");
            }

            // Hiding the background and root and exiting are delayed 2 s so the count-up can be
            // seen.
            StartCoroutine(Utilities.DelayAction(2.0f, () =>
            {
                this._miniGameBG.SetActive(false);
                this._gameRoot.SetActive(false);
                ExitMiniGame();
            }));
        }

        public void EnvelopAnimFinishCallback()
        {
            NGUITools.SetActive(this.envelopTipsLabel, true);
        }

        void EnvelopBtnsClick(GameObject btn)
        {
            Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ChoiceEnvelopeMiniGameButton", false);
            Utilities.PlayEffect(this._gameRoot.gameObject, this._pfxClick, true);
            // Clearing the handler makes the envelope accept only one click.
            UIEventListener.Get(btn).onClick = null;
            Animation anim = btn.GetComponent("Animation") as Animation;
            // If the animation is idle, it is played and its end event finishes the game. If it is
            // already playing, the finish step runs at once.
            if(!anim.isPlaying)
                anim.Play();
            else
                EnvelopBtnAnimEndCallback(btn);
        }
    }
}
