/*
 * Runs a pick-a-token bonus that starts from the bonus symbols on the reels. On Awake it collects
 * tokenButton1, tokenButton2, and so on under the buttons root. When a result arrives, it
 * highlights each tile of type 9 on the visible reels and records the cell positions of the first
 * three. The buttons then appear at those cells and tween back to their layout positions, and when
 * the third button's tween is done all their animators start. The first click shows BonusPayout on
 * the chosen button and, 0.7 s later, ListData values on the others. Two seconds after the click
 * the buttons are reset and the game exits.
 */
using UnityEngine;
using System.Collections;
using DALROVAN.Data;
using System;
using System.Collections.Generic;
using DALROVAN.MiniGame;

namespace DALROVAN.MiniGame
{
	public class CandyMagicBonusTokenGame : MiniGame
    {
        [SerializeField]
        private GameObject _buttonsRoot;
        [SerializeField]
        private GameObject _pfxClick;
        private List<Transform> _listTokenButtons = new List<Transform>();
        /// <summary>
        /// Allows one pick per round; it is cleared on each new result.
        /// </summary>
        private bool isBonused = false;

        /// <summary>
        /// Start positions for the buttons, filled in reel order; FreePlayEffect indexes these
        /// arrays by button order, so at most three buttons are supported.
        /// </summary>
        private Vector3[] bonusButtonTrans = new Vector3[3];
        private Vector3[] bonusButtonOriginScales = new Vector3[3];

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.CandyMagic_BonusToken;
            int i = 1;
            while (true)
            {
                string str = "tokenButton" + i;
                Transform child = _buttonsRoot.transform.Find(str);
                if (child != null)
                    _listTokenButtons.Add(child);
                else
                {
                    break;
                }
                i++;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;
            isBonused = false;

            int iconCounts = 0;
            for (int outIndex = 0; outIndex < 5; ++outIndex)
            {
                for (int startIndex = 0; startIndex < 3; ++startIndex)
                {
                    ReelItem r = SlotBase.Inst._reelArray[outIndex].items[2 + startIndex];
                    int tileType = r.GetTileType();
                    if (tileType == 9)
                    {
                        r.ShowChoice(0.5f, null);

                        List<Vector3> listLineData = SlotBase.Inst.ListLineData[(2 + startIndex) % 3];
                        Vector3 pos = listLineData[1 + outIndex];
                        // Every matching tile is highlighted, but only the first three positions
                        // are kept; the break ends just the current reel's row scan.
                        if (++iconCounts <= 3)
                            bonusButtonTrans[iconCounts - 1] = pos;
                        else
                            break;
                    }
                }
            }
            FreePlayEffect(true);
            return true;
        }

        void FreePlayEffect(bool isOn)
        {
            if (isOn)
            {
                _gameRoot.SetActive(true);
                _miniGameBG.SetActive(true);

                if (_miniGameBG.GetComponent<TweenAlpha>() != null)
                    _miniGameBG.GetComponent<TweenAlpha>().PlayForward();

                int x = 0;
                foreach (Transform tf in _listTokenButtons)
                {
                    Animator animator = tf.gameObject.GetComponent<Animator>();
                    // The animator is turned off so the tween alone drives position and scale
                    // until HoTweenAnimFinishCallback turns it back on.
                    animator.enabled = false;
                    // The button's layout position becomes the tween target, after the button is
                    // moved onto its reel cell.
                    Vector3 originPos = tf.localPosition;
                    tf.localPosition = new Vector3(bonusButtonTrans[x].x, bonusButtonTrans[x].y, bonusButtonTrans[x].z);
                    // Scale saved so the off branch can restore it.
                    bonusButtonOriginScales[x] = tf.localScale;

                    StartCoroutine(FreePlayHotweenAnim(tf, originPos, x));
                    ++x;

                    tf.gameObject.SetActive(true);
                    UIEventListener.Get(tf.gameObject).onClick = FreePlayBtnsClick;
                    AnimEventListener.Get(tf.gameObject).onMiddleAnim = FreePlayReplaceSpriteAnimCallbak;

                }
            }
            else
            {
                int i = 0;
                foreach (Transform tf in _listTokenButtons)
                {
                    Animator animator = tf.gameObject.GetComponent<Animator>();
                    animator.enabled = false;

                    // Restores the saved scale, puts back the "free" sprite and clears the
                    // revealed number so the buttons are ready for the next round.
                    tf.localScale = bonusButtonOriginScales[i++];
                    FreePlayResumeBtnSprite(tf.gameObject);
                    UILabel label = tf.gameObject.GetComponentInChildren<UILabel>();
                    if (label != null)
                        label.text = string.Empty;
                }
                _miniGameBG.SetActive(false);
                _gameRoot.SetActive(false);
            }
        }

        void FreePlayResumeBtnSprite(GameObject btn)
        {
            UISprite sprite = btn.GetComponent<UISprite>();
            sprite.spriteName = "free";
        }

        void FreePlayReplaceSpriteAnimCallbak(GameObject btn)
        {
            UISprite sprite = btn.GetComponent<UISprite>();
            // Called by the mid-animation event to switch to the second sprite;
            // FreePlayResumeBtnSprite switches it back.
            sprite.spriteName = "free2";
        }

        void FreePlayBtnsClick(GameObject btn)
        {
            if (isBonused)
                return;
            isBonused = true;
            int index = 0;
            foreach (Transform tf in _listTokenButtons)
            {
                UILabel label = tf.gameObject.GetComponentInChildren<UILabel>();
                Animator animator = tf.gameObject.GetComponent<Animator>();
                if (null != btn && btn == tf.gameObject)
                {
                    animator.SetBool("isClicked", true);
                    Utilities.PlayEffect(btn, _pfxClick, true, 1, default(Nullable<Vector3>), true);
                    if (label != null)
                        StartCoroutine(Utilities.DelayAction(0.2f, () => label.text = _result.BonusPayout.ToString()));
                }
                else
                {
                    // The delayed closures share index and each one increments it as it runs, so
                    // the unchosen buttons show ListData[0], ListData[1] and so on in the order
                    // the delays fire; ListData needs at least one entry for each of them.
                    StartCoroutine(Utilities.DelayAction(0.7f, () =>
                    {
                        animator.SetBool("isClicked", true);
                        if (label != null)
                            label.text = _result.ListData[index++].ToString();
                    }));
                }
            }
            // Leaves the values on screen for 2 s, then resets the buttons and exits.
            StartCoroutine(Utilities.DelayAction(2f, () =>
                {
                    FreePlayEffect(false);
                    ExitMiniGame();
                }));
        }

        IEnumerator FreePlayHotweenAnim(Transform tf, Vector3 moveTo, int x)
        {
            // Moves the button to its layout position and scales it to 1 over 0.5 s; the 0.6 s
            // wait gives the tween time to finish.
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms()
                .Prop("localPosition", moveTo)
                .Ease(Holoville.HOTween.EaseType.Linear);

            parms.Prop("localScale", new Vector3(1, 1, 1)).Ease(Holoville.HOTween.EaseType.Linear);

            Holoville.HOTween.HOTween.To(tf, 0.5f, parms);
            yield return new WaitForSeconds(0.6f);

            // The third button's coroutine starts all animators.
            if (x == 2)
                HoTweenAnimFinishCallback();
        }

        void HoTweenAnimFinishCallback()
        {
            foreach (Transform tf in _listTokenButtons)
            {
                Animator animator = tf.gameObject.GetComponent<Animator>();

                animator.enabled = true;
                animator.SetBool("isActive", true);
            }
        }
    }
}
