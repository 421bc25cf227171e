/*
 * Runs a free-play pick game. When a result arrives, it scans reels 0–4 for tiles of type 9 and
 * keeps up to three of their line-data positions. Each freePlay button jumps to one of those
 * positions and then tweens back to its own layout position. After the third button's tween, every
 * button animator is turned on. The first click locks out further clicks and shows the bonus
 * payout. Two seconds later the game hides, the bottom bar switches to free play, and the game
 * exits after another 2.5 seconds.
 */
using UnityEngine;
using DALROVAN.Data;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DALROVAN.MiniGame
{
    public class S10FreePlayGame : MiniGame
    {
        [SerializeField] private GameObject _fxCamera;
        [SerializeField] private GameObject _freeSpinObject;
        [SerializeField] private GameObject _bottom;
        [SerializeField] private GameObject _spinBtn;
        [SerializeField] private GameObject _pfxClick;

        /// <summary>
        /// Set by the first button click and cleared for each new result, so only one pick counts
        /// per round.
        /// </summary>
        bool isBonused = false;

        /// <summary>
        /// Filled in Awake in name order (freePlay1, freePlay2, ...). That order fixes which reel
        /// position and which scale slot each button uses.
        /// </summary>
        List<Transform> _listFreePlayButtons = new List<Transform>();

        /// <summary>
        /// Start positions from the line data of up to three matched tiles; slot k feeds the k-th
        /// button in _listFreePlayButtons.
        /// </summary>
        Vector3[] bonusButtonTrans = new Vector3[3];
        /// <summary>
        /// Each button's scale before its tween grows it to 1, put back when the game closes.
        /// </summary>
        Vector3[] bonusButtonOriginScales = new Vector3[3];

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.S10_FreePlay;
            // The loop has no bound and ends at the first name Find cannot resolve, so names after
            // a gap in the numbering are never looked up.
            for (int i = 1; ; i++)
            {
                string curBtnName = "freePlay" + i;
                Transform btnTransform = _gameRoot.transform.Find(curBtnName);
                if (btnTransform != null)
                {
                    _listFreePlayButtons.Add(btnTransform);
                    // A high NGUI depth draws the buttons above widgets with a lower depth.
                    btnTransform.gameObject.GetComponent<UISprite>().depth = 1000;
                }
                else
                {
                    break;
                }
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;
            
            isBonused = false;

            int count = 0;
            // Reads items 2, 3 and 4 of each reel. The line-data row is (2+j)%3, so j=0,1,2 use
            // rows 2,0,1. Column i+1 of that row gives the position, e.g. reel 0, j=1 reads
            // ListLineData[0][1].
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
                    reelItem.SetSortingOrder(36);

                    int iTileType = reelItem.GetTileType();
                    if (iTileType == 9)
                    {
                        reelItem.ShowChoice(0.5f, null);
                        List<Vector3> lineData = SlotBase.Inst.ListLineData[(2 + j) % 3];
                        Vector3 temp = lineData[1 + i];

                        // The first three matches fill slots 0–2; a fourth match leaves the inner
                        // loop for the current reel only.
                        if (++count <= 3)
                            bonusButtonTrans[count - 1] = temp;
                        else
                            break;
                       
                    }
                }
            }

            FreePlayEffect(true);

            return true;
        }

        /// <summary>
        /// true shows the game and starts one tween per button; false puts back the saved scales
        /// and hides the background and game root.
        /// </summary>
        private void FreePlayEffect(bool isOn)
        {
            if (isOn)
            {
                _gameRoot.SetActive(true);
                _miniGameBG.SetActive(true);

                if (_miniGameBG.GetComponent<TweenAlpha>() != null)
                    _miniGameBG.GetComponent<TweenAlpha>().PlayForward();
                

                int btnCount = 0;
                foreach (Transform btnTransform in _listFreePlayButtons)
                {
                    Animator animator = btnTransform.gameObject.GetComponent<Animator>();
                    // Animators stay off while the tween moves the button;
                    // HoTweenAnimFinishCallback turns them on again.
                    animator.enabled = false;

                    // The current layout position becomes the tween target, while the button
                    // itself is placed at the matched tile's position.
                    Vector3 bgTrans = btnTransform.localPosition;
                    btnTransform.localPosition = new Vector3(bonusButtonTrans[btnCount].x, bonusButtonTrans[btnCount].y, bonusButtonTrans[btnCount].z);

                    bonusButtonOriginScales[btnCount] = btnTransform.localScale;

                    // btnCount is passed before it increments, so the coroutines receive 0, 1, 2
                    // and only index 2 enables the animators.
                    StartCoroutine(FreePlayHotweenAnim(btnTransform, bgTrans, btnCount));

                    btnCount++;
                    btnTransform.gameObject.SetActive(true);

                    UIEventListener.Get(btnTransform.gameObject).onClick = FreePlayBtnsClick;
                    // The animation's middle event swaps the sprite to free2;
                    // FreePlayResumeBtnSprite switches it back to free on close.
                    AnimEventListener.Get(btnTransform.gameObject).onMiddleAnim = FreePlayReplaceSpriteAnimCallbak;
                }
            }
            else
            {
                int btnCount = 0;
                foreach (Transform btnTransform in _listFreePlayButtons)
                {
                    Animator animator = btnTransform.gameObject.GetComponent<Animator>();
                    animator.enabled = false;

                    btnTransform.localScale = bonusButtonOriginScales[btnCount++];
                }
                _miniGameBG.SetActive(false);
                _gameRoot.SetActive(false);
            }
        }

        private void FreePlayResumeBtnSprite(GameObject btn)
        {
            UISprite sprite = btn.GetComponent<UISprite>();
            sprite.spriteName = "free";
        }

        private void FreePlayReplaceSpriteAnimCallbak(GameObject btn)
        {
            UISprite sprite = btn.GetComponent<UISprite>();
            sprite.spriteName = "free2";
        }

        private void FreePlayBtnsClick(GameObject btn)
        {
            if (isBonused == true)
                return;

            // Rotation and scale are saved before the isClicked animation plays, and put back in
            // the two-second callback.
            Quaternion oldRotation = btn.transform.localRotation;
            Vector3 oldScale = btn.transform.localScale;

            isBonused = true;

            Utilities.PlayEffect(btn, _pfxClick);

            Animator animator = btn.GetComponent<Animator>();
            animator.SetBool("isClicked", true);

            UILabel label = btn.GetComponentInChildren<UILabel>();

            if (label != null)
                StartCoroutine(Utilities.DelayAction(0.2f, () => label.text = _result.BonusPayout.ToString()));
            StartCoroutine(Utilities.DelayAction(2f, () =>
            {
                
                btn.transform.localRotation = oldRotation;
                btn.transform.localScale = oldScale;

                FreePlayResumeBtnSprite(btn);

                if (label != null)
                    label.text = string.Empty;

                // The buttons and background are hidden before the bottom bar and free-spin object
                // appear.
                FreePlayEffect(false);
                Action callback = () =>
                {
                    SlotBase.Inst.DisEnableBottomBts();

                    _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
                    _freeSpinObject.SetActive(true);
                    
                    SlotBase.Inst.SetFreePlay(0);
                    Messenger.Broadcast(EventName.GAME_MSG_MORE_BONUS_EFFECT, 0, 0, false);
                    // The FxFreeGame effect and ExitMiniGame wait 2.5 s after the free-play
                    // switch.
                    StartCoroutine(Utilities.DelayAction(2.5f,()=> {

                        _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
                        ExitMiniGame();
                    }));                   
                };

                callback();
            }));
        }

        /// <summary>
        /// Tweens position to moveTo and scale to 1, linearly over 0.5 s, then waits 0.6 s so the
        /// tween has ended before the index check.
        /// </summary>
        private IEnumerator FreePlayHotweenAnim(Transform tf, Vector3 moveTo,int x)
        {
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("localPosition", moveTo).Ease(Holoville.HOTween.EaseType.Linear);
            parms.Prop("localScale", new Vector3(1, 1, 1)).Ease(Holoville.HOTween.EaseType.Linear);
            Holoville.HOTween.HOTween.To(tf, 0.5f, parms);
            yield return new WaitForSeconds(0.6f);
            if (x == 2)
               HoTweenAnimFinishCallback();
        }

        /// <summary>
        /// Turns every animator on with isActive set, which starts the buttons' idle animation
        /// after all of them have arrived.
        /// </summary>
        private void HoTweenAnimFinishCallback()
        {
            foreach (Transform btnTransform in _listFreePlayButtons)
            {
                Animator animator = btnTransform.gameObject.GetComponent<Animator>();
                animator.enabled = true;
                animator.SetBool("isActive", true);
            }
        }
    }

}
