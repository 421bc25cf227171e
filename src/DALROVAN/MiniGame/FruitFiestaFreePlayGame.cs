/*
 * Shows the free-play pick buttons for a spin result and pays out on the first pick.
 * OnMiniGameResult marks matching reel tiles and records up to three tile positions.
 * FreePlayEffect(true) then places each button on one of those positions and tweens it back to its
 * scene position. After the third tween's wait, the buttons' animators start. A click shows the
 * payout, restores the buttons and, after delays, switches the slot into free play and exits,
 * while FreePlayEffect(false) hides everything again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class FruitFiestaFreePlayGame : MiniGame {

        /// <summary>
        /// Filled in Awake from freePlay1, freePlay2, ... until a name is missing; FreePlayEffect
        /// indexes three-element arrays in this order.
        /// </summary>
        private List<Transform> _listFreePlayButtons = new List<Transform>();
        /// <summary>
        /// Set by the first click of a round and cleared in OnMiniGameResult, so later clicks in
        /// the same round are ignored.
        /// </summary>
        private bool isBonused = false;
        [SerializeField]
        private GameObject _fxCamera;
        [SerializeField]
        private GameObject _freeSpinObject;
        [SerializeField]
        private GameObject _bottom;
        [SerializeField]
        private GameObject _spinBtn;
        [SerializeField]
        private GameObject _pfxClick;

        /// <summary>
        /// Tile positions found in OnMiniGameResult, used as the buttons' starting points; slots
        /// not written in a round keep their earlier values.
        /// </summary>
        Vector3[] bonusButtonTrans = new Vector3[3];
        /// <summary>
        /// Scales saved before the intro tween, restored when the effect is switched off.
        /// </summary>
        Vector3[] bonusButtonOriginScales = new Vector3[3];

        protected override void Awake()
        {
            base.Awake();

            _resuldId = MiniGameResultId.FruitFiesta_FreePlay;

            int i = 1;
            while (true)
            {
                string btnName = "freePlay" + i;
                Transform tranButton = _gameRoot.transform.Find(btnName);
                if (tranButton != null)
                {
                    _listFreePlayButtons.Add(tranButton);
                    tranButton.gameObject.GetComponent<UISprite>().depth = 1000;
                }
                else
                {
                    break;
                }
                ++i;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            isBonused = false;

            int bonusIndex = 0;
            for (int x = 0; x < 5; ++x)
            {
                for (int y = 0; y < 3; ++y)
                {
                    ReelItem reelItem = SlotBase.Inst._reelArray[x].items[2 +y];
                    reelItem.SetSortingOrder(36);
                    int nTileType = reelItem.GetTileType();
                    // Every item visited gets the same sorting order, matching or not.
                    if (9 == nTileType)
                    {
                        reelItem.ShowChoice();
                        List<Vector3> lineData = SlotBase.Inst.ListLineData[(2+y) % 3];
                        Vector3 tilePos = lineData[1 + x];
                        // Only the first three matches are stored. The break ends just the current
                        // column, so a later column with a match still shows it and counts it,
                        // then breaks again.
                        if (++bonusIndex <= 3)
                            bonusButtonTrans[bonusIndex - 1] = tilePos;
                        if (bonusIndex >= 3)
                            break;
                    }
                }
            }

            FreePlayEffect(true);

            return true;
        }

        private void FreePlayEffect (bool isOn) {
            if (isOn) {
                _gameRoot.SetActive(true);
                _miniGameBG.SetActive(true);
                if (_miniGameBG.GetComponent<TweenAlpha>() != null)
                    _miniGameBG.GetComponent<TweenAlpha>().PlayForward();
                int i = 0;
                // Each button's scene position becomes its tween target before it jumps to the
                // tile position; buttons are paired with positions in list order.
                foreach(Transform tf in _listFreePlayButtons) {
                    Animator anim = tf.gameObject.GetComponent<Animator>() as Animator;
                    anim.enabled = false;
                    Vector3 currOriginPos = tf.localPosition;
                    tf.localPosition = new Vector3(bonusButtonTrans[i].x, bonusButtonTrans[i].y, bonusButtonTrans[i].z);
                    bonusButtonOriginScales[i] = tf.localScale;
                    StartCoroutine(FreePlayHotweenAnim(tf, currOriginPos, i));
                    ++i;
                    tf.gameObject.SetActive(true);
                    UIEventListener.Get(tf.gameObject).onClick = this.FreePlayBtnsClick;
                    AnimEventListener.Get(tf.gameObject).onMiddleAnim = this.FreePlayReplaceSpriteAnimCallbak;
                }
            } else {
                int i = 0;
                foreach (Transform tf in _listFreePlayButtons)
                {
                    Animator anim = tf.gameObject.GetComponent<Animator>() as Animator;
                    anim.enabled = false;
                    tf.localScale = bonusButtonOriginScales[i++];
                }
                _miniGameBG.SetActive(false);
                _gameRoot.SetActive(false);
            }
        }

        private void FreePlayResumeBtnSprite(GameObject btn) {
            UISprite freeplayBtn = btn.GetComponent<UISprite>() as UISprite;
            freeplayBtn.spriteName = "free";
        }

        /// <summary>
        /// Called from the animation event hooked in FreePlayEffect to swap in the alternate sprite
        /// partway through the animation; FreePlayResumeBtnSprite switches it back after the click
        /// sequence.
        /// </summary>
        private void FreePlayReplaceSpriteAnimCallbak(GameObject btn)
        {
            UISprite freeplayBtn = btn.GetComponent<UISprite>() as UISprite;
            freeplayBtn.spriteName = "free2";
        }

        /// <summary>
        /// Timeline from the click: at 0.2 s the label shows BonusPayout. At 2 s the button, sprite
        /// and label are reset and the buttons hidden, and 2.5 s later the free-game effect appears
        /// and the mini game exits, about 4.5 s in all.
        /// </summary>
        private void FreePlayBtnsClick(GameObject btn){
            if (isBonused)
                return;
            Quaternion oldRotation = btn.transform.localRotation;
            Vector3 oldScale = btn.transform.localScale;
            isBonused = true;
            Utilities.PlayEffect(btn, _pfxClick, true, 1);
            Animator anim = btn.GetComponent<Animator>();
            anim.SetBool("isClicked", true);

            UILabel label = btn.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                StartCoroutine(Utilities.DelayAction(0.2f, ()=>label.text = _result.BonusPayout.ToString()));
            }

            StartCoroutine(Utilities.DelayAction(2, () =>
                {
                    btn.transform.localRotation = oldRotation;
                    btn.transform.localScale = oldScale;
                    this.FreePlayResumeBtnSprite(btn);
                    label.text = String.Empty;
                    this.FreePlayEffect(false);
                    Action a = () =>
                    {
                        SlotBase.Inst.DisEnableBottomBts();
                        _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
                        _freeSpinObject.SetActive(true);
                        SlotBase.Inst.SetFreePlay(0);

                        Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);

                        StartCoroutine(Utilities.DelayAction(2.5f, () =>
                        {
                            _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
                            ExitMiniGame();
                        }));
                    };
                    a();
                }));
        }

        /// <summary>
        /// Tweens position and scale together over 0.5 s, then waits 0.6 s. All buttons start in
        /// the same frame, so when the button at index 2 ends its wait the others are done too.
        /// Only that button enables the animators.
        /// </summary>
        private IEnumerator FreePlayHotweenAnim(Transform tf, Vector3 moveTo, int x)
        {
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("localPosition", moveTo).Ease(Holoville.HOTween.EaseType.Linear);
            parms.Prop("localScale", new Vector3(1, 1, 1)).Ease(Holoville.HOTween.EaseType.Linear);
            Holoville.HOTween.HOTween.To(tf, 0.5f, parms);
            yield return new WaitForSeconds(0.6f);
            if (x == 2)
                HoTweenAnimFinishCallback();
        }

        private void HoTweenAnimFinishCallback () {
            foreach(Transform tf in _listFreePlayButtons) {
                Animator anim = tf.gameObject.GetComponent<Animator>() as Animator;
                anim.enabled = true;
                anim.SetBool("isActive", true);
            }
        }
    }
}
