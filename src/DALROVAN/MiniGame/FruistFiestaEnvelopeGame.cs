/*
 * Shows a single envelope that the player opens to reveal the payout. OnMiniGameResult fades in
 * the background and scans the root's children by name. It resets the envelope's position and
 * remembers its scale and rotation. It then starts a 0.8 s rotation tween whose completion shows
 * the tip label, hides the token label, and wires the click and animation-end handlers. A click
 * plays the envelope animation, and its end event restores and hides the envelope. The token label
 * then counts up to the payout, and the mini game exits 2 s later.
 */
using UnityEngine;
using DALROVAN.Data;
using Holoville.HOTween;

namespace DALROVAN.MiniGame
{
    public class FruistFiestaEnvelopeGame : MiniGame
    {
        [SerializeField]
        public GameObject _pfxClick;
        private GameObject envelopTipsLabel;
        public GameObject envelopBtn = null;
        
        /// <summary>
        /// Used as the tween's completion callback, so the tip label only appears after the
        /// envelope has settled.
        /// </summary>
        public void EnvelopAnimFinishCallback()
        {
            NGUITools.SetActive(envelopTipsLabel, true);
        }

        private Vector3 oldEnvelopBoxScale;
        private Vector3 oldEnvelopBoxPos;
        private Quaternion oldEnvelopBoxRotate;
            
        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.FruitFiesta_Envelope;
        }
        
        protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
        {
            if(false == base.OnMiniGameResult(result, next))
                return false;
            
            Messenger.Broadcast<string,bool>("GAME_MSG_PLAY_SOUND","StartEnvelopeMiniGame",false);
            _gameRoot.SetActive(true);

            _miniGameBG.SetActive(true);
            if(_miniGameBG.GetComponent<TweenAlpha>() != null)
                _miniGameBG.GetComponent<TweenAlpha>().PlayForward();


            foreach (Transform item in _gameRoot.transform)
            {
                if(string.Compare(item.name, "envelopBtn") == 0)
                {
                    envelopBtn = item.gameObject;
                    item.gameObject.SetActive(true);
                    oldEnvelopBoxScale = item.localScale;
                    oldEnvelopBoxRotate = item.localRotation;

                    Vector3 localRotate = new Vector3(0, 0, 0);
                    // The zero vector is used both to put the envelope at the local origin and as
                    // the target rotation of the tween.
                    item.localPosition = localRotate;
                    TweenParms parms = new TweenParms();
                    parms.Prop("localRotation", localRotate).Ease(EaseType.Linear)
                        .OnComplete(EnvelopAnimFinishCallback);
                    HOTween.To(item, 0.8f, parms);

                    UIEventListener.Get(item.gameObject).onClick = EnvelopBtnsClick;
                    AnimEventListener.Get(item.gameObject).onEndAnim = EnvelopBtnAnimEndCallback;
                }

                if(string.Compare(item.name, "envelopTipsLabel") == 0)
                {
                    item.gameObject.SetActive(false);
                    envelopTipsLabel = item.gameObject;
                }

                if(string.Compare(item.name, "envelopTokenLabel") == 0)
                {
                    item.gameObject.SetActive(false);
                }
            }
            return true;
        }
        
        private void EnvelopBtnAnimEndCallback(GameObject btn)
        {
            int tmpToken = 0;
            var fsLabel = btn.transform.parent.FindChild("envelopTokenLabel").gameObject.GetComponent<UILabel>();

            if(fsLabel != null)
            {
                btn.transform.localScale = oldEnvelopBoxScale;
                btn.transform.localRotation = oldEnvelopBoxRotate;
                btn.SetActive(false);

                tmpToken = _result.TotalPayout;
                btn.transform.parent.FindChild("envelopTokenLabel").gameObject.SetActive(true);
                // The count starts at half the payout: a payout of 1000 counts from 500 up to
                // "1,000" over 1 s.
                fsLabel.TweenLabelNumber(tmpToken/2, tmpToken, 1f, EaseType.EaseOutQuad, "#,##0");
            }

            // Hiding the views and exiting happen 2 s after the reveal, whether or not the label
            // was found.
            StartCoroutine(Utilities.DelayAction(2.0f, () =>
            {
                _miniGameBG.SetActive(false);
                _gameRoot.SetActive(false);
                ExitMiniGame();
            }));        
        }

        private void EnvelopBtnsClick(GameObject btn)
        {
            Messenger.Broadcast<string,bool>("GAME_MSG_PLAY_SOUND","ChoiceEnvelopeMiniGameButton",false);
            Utilities.PlayEffect(_gameRoot.gameObject, _pfxClick, true, 1.0f, null, true);
            // Unhooking the click prevents a second open.
            UIEventListener.Get(btn).onClick = null;
            var animationEvent = btn.GetComponent<Animation>();
            // Normally the end callback comes from the animation's end event. If the animation is
            // already playing, the reveal runs directly instead.
            if(!animationEvent.isPlaying)
            {
                animationEvent.Play();
            }
            else
            {
                EnvelopBtnAnimEndCallback(btn);
            }
        }
    }
}
