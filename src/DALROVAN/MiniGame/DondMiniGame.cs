/*
 * Runs a card-removal bonus round on twenty numbered cards whose hidden multipliers come from
 * _result.ListData, and pays either an accepted banker offer or the last card's value times
 * _result.BonusPayout. OnMiniGameResult resets state and gathers bonus icons from the slot reels.
 * A chain of tween and animation-event callbacks (InitMiniGameAnim, DisposeAllListReelItems,
 * MiniGameInit, InitGame) then brings the cards on screen before input is enabled. Each removal,
 * by click or auto pick, ends in Bran3dEndAnimCallback, which counts it and lets CheckBankerCall
 * resume picking, start BankerCall or finish with DealAndExit. boxesInfo, numberOfCasesSelected
 * and roundNo are shared state that every round and offer calculation derives from, and
 * ExitMiniDondGame writes TotalPayout before handing control back to the slot.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class DondMiniGame : MiniGame
    {
        /// <summary>
        /// Per-card record, indexed by card number minus one: value is the multiplier copied from
        /// the result list, and isActive turns false once the card is picked for removal, which
        /// excludes it from the average and from GetLastCardValue.
        /// </summary>
        private class BoxInfo
        {
            public bool isActive;

            public int value;
        }

        /// <summary>
        /// Zero vector used as the centre target for a picked card and for both detail wall halves,
        /// and in MiddleAnimCallbak as zero Euler angles.
        /// </summary>
        private Vector3 moveTo = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Scale a picked card grows to while it sits at the centre.
        /// </summary>
        private Vector3 scaleTo = new Vector3(3f, 3f, 1f);

        /// <summary>
        /// The loops and NumberofUnselectedCases use the literal 20 rather than this constant.
        /// </summary>
        private const int boxNum = 20;

        /// <summary>
        /// Name of the left wall card whose sprite and label colours are sampled once in
        /// InitDetailWall.
        /// </summary>
        private string mDetailWallChild = "1x";

        /// <summary>
        /// Child name of the text label under each detail wall card.
        /// </summary>
        private string mChildLabel = "label";

        /// <summary>
        /// Instantiated once per bonus icon found on the reels, at most three times per game.
        /// </summary>
        [SerializeField]
        private GameObject bonusPrefeb;

        [SerializeField]
        private GameObject gameMain;

        [SerializeField]
        private GameObject bottomRoot;

        [SerializeField]
        private GameObject bankerSceneGroup;

        [SerializeField]
        private GameObject chooseBoxRoot;

        [SerializeField]
        private GameObject boxesRoot;

        [SerializeField]
        private GameObject dealTips;

        [SerializeField]
        private GameObject roundTips;

        [SerializeField]
        private GameObject bankOffer;

        [SerializeField]
        private GameObject detailWall;

        [SerializeField]
        private GameObject bankOfferDetail;

        [SerializeField]
        private GameObject dealOrNotBtns;

        [SerializeField]
        private GameObject dealYesBtns;

        [SerializeField]
        private GameObject brand3D;

        [SerializeField]
        private GameObject bankOfferDeal;

        [SerializeField]
        private GameObject betValue;

        [SerializeField]
        private float enterAnimDuring = 0.8f;

        [SerializeField]
        private float delay = 2f;

        /// <summary>
        /// Length of the curve-driven move of a picked card to the centre; the reveal starts after
        /// moveTime plus moveDelayTime.
        /// </summary>
        [SerializeField]
        private float moveTime = 1f;

        [SerializeField]
        private float moveDelayTime = 0.5f;

        /// <summary>
        /// Multiplier applied to the average remaining value in CalculateOffer; CheckBankerCall
        /// sets it to 0.8, 0.9 and 1 at 5, 9 and 12 removed cards, and later offers keep the last
        /// value set.
        /// </summary>
        public float roundModifier = 1f;

        /// <summary>
        /// Original position of the exit button, saved when EnableExitMiniGameBtn centres it and
        /// restored by ResumeDealYesBtns.
        /// </summary>
        private Vector3 backGameBtnPos;

        /// <summary>
        /// Targets for the final two cards: the x positions of box12 and box14 with y set to 0,
        /// captured in InitCard.
        /// </summary>
        private Vector3 leftCenter;

        private Vector3 rightCenter;

        /// <summary>
        /// Cached by InitAutoChosseBtn; the collider helpers check it for null because they can run
        /// before it is first looked up.
        /// </summary>
        private GameObject _autoChooseBtnGO;

        /// <summary>
        /// The two detail wall halves, looked up again in each InitDetailWall call.
        /// </summary>
        private Transform leftDetailCards;

        private Transform rightDetailCard;

        /// <summary>
        /// Resting positions the halves return to in ExitDetailWallAnim, captured before any
        /// slide-in.
        /// </summary>
        private Vector3 leftDetailCardsOldPos;

        private Vector3 rightDetailCardOldPos;

        /// <summary>
        /// Whether the wall cards have already been flipped face up in this game; reset in
        /// InitGameLogic so the flip plays once per game.
        /// </summary>
        private bool isFirstTime;

        /// <summary>
        /// Guards the one-time colour sampling, so later games sample untouched colours rather than
        /// ones changed during play.
        /// </summary>
        private bool isDetailWallInit;

        /// <summary>
        /// Set when the exit button has been moved for the final-card path, so ExitMiniDondGame
        /// knows to restore the button layout.
        /// </summary>
        private bool isResumeDealYesBtns;

        /// <summary>
        /// While true, CheckBankerCall does not re-enable picking; cleared when the player answers
        /// the offer.
        /// </summary>
        private bool isBankerCall;

        private Color mDetailWallColor;

        private Color mLabelColor;

        [SerializeField]
        private AnimationCurve dondAnimCurve;

        /// <summary>
        /// Current offer as a multiplier, either computed from the average or taken from the last
        /// card; the token payout is bankerOffer times betPerLine.
        /// </summary>
        private int bankerOffer;

        /// <summary>
        /// Per-line bet copied from _result.BonusPayout, multiplied by the offer to get tokens.
        /// </summary>
        private int betPerLine;

        private int betPerLineAtLastSpin;

        /// <summary>
        /// Count of removed cards; everything round-related derives from 20 minus this value.
        /// </summary>
        private int numberOfCasesSelected;

        /// <summary>
        /// Last revealed card, stored by BrandCaseOpened and read by Bran3dEndAnimCallback to find
        /// the matching wall card.
        /// </summary>
        private int lastCaseNum;

        private int lastCaseValue;

        private int usersCaseNum;

        private int usersCaseValue;

        /// <summary>
        /// Derived by UpdateRoundNo from the remaining card count, from 1 with 20 left to 10 with
        /// one left.
        /// </summary>
        private int roundNo;

        /// <summary>
        /// Cards still to remove before the next offer, from CalculateCasesToOpen.
        /// </summary>
        private int roundCasesToOpen;

        /// <summary>
        /// Animator state names for the big card flip; the last entry is used only for values above
        /// 300 or below 5.
        /// </summary>
        private string[] brand3DAnims = new string[3]
        {
            "zhuanpaizi1",
            "zhuanpaizi2",
            "zhuanpaizi3"
        };

        private string strRemove = "CHOOSE ONE CARD TO REMOVE";

        /// <summary>
        /// Sprite names for a revealed card and for a face-down card; InitCard restores the
        /// face-down one each game.
        /// </summary>
        private string strBoxSpr2 = "box132";

        private string strOldBoxSpr = "box131";

        private int WildAppearChance = 3;

        [SerializeField]
        private UILabel bottomCaseLabel;

        [SerializeField]
        private UILabel bottomRoundLabel;

        [SerializeField]
        private UILabel dealTipsLabel;

        [SerializeField]
        private UILabel winInfoLabel;

        [SerializeField]
        private UILabel winResultLabel;

        [SerializeField]
        private UILabel bankerOfferLabel;

        [SerializeField]
        private UILabel prevOfferLabel;

        [SerializeField]
        private UILabel dealInfoLabel;

        [SerializeField]
        private UILabel dealResultLabel;

        [SerializeField]
        private UILabel dealWinTokensLabel;

        public float averageValueLeft;

        /// <summary>
        /// Highest removed value seen so far, updated only in PlayCaseSounds.
        /// </summary>
        private int lastCaseValueHighest;

        /// <summary>
        /// The final two cards, filled by MoveLastTwoToCenter with their original positions and
        /// scales so ResumeLastTwoCards can restore them.
        /// </summary>
        private Transform[] lastTwoBoxes = new Transform[2];

        private Vector3[] lastTwoBoxesPos = new Vector3[2];

        private Vector3[] lastTwoBoxesScale = new Vector3[2];

        private int currentBoxIndex;

        private int currentBoxValue;

        /// <summary>
        /// Comma-separated offers made so far, such as "40x,55x", shown from the second offer on.
        /// </summary>
        private string prevOffers;

        /// <summary>
        /// Built by InitBoxInfo from the result list; card number N reads entry N minus one.
        /// </summary>
        private BoxInfo[] boxesInfo;

        /// <summary>
        /// Sprite depth of the picked card, restored after it has been raised to 2000 to draw above
        /// the others.
        /// </summary>
        private int oldDepth;

        /// <summary>
        /// Card number parsed from the clicked object's name, e.g. "box12" gives 12.
        /// </summary>
        private int boxIndex;

        private LuckyVegasSlotEngine dondMiniGame;

        /// <summary>
        /// Rotation of the big card before its flip, restored when the flip finishes.
        /// </summary>
        private Quaternion brand3DOldRotation;

        /// <summary>
        /// Animated by HOTween through the name "tweenBonus" passed to Prop, so renaming or making
        /// it non-public breaks the counting labels.
        /// </summary>
        public float tweenBonus;

        private Tweener _bonusTweener;

        /// <summary>
        /// Celebration effect loaded in Awake and played for offers above baseBigWinCheer.
        /// </summary>
        private GameObject bigWinCheer;

        /// <summary>
        /// Offers above 200 play the big-win sound and effect in DisplayDeal.
        /// </summary>
        private int baseBigWinCheer = 200;

        /// <summary>
        /// Remaining cards, e.g. 15 after five removals; CalculateCasesToOpen, UpdateRoundNo and
        /// the average all read it.
        /// </summary>
        public int NumberofUnselectedCases
        {
            get
            {
                return 20 - numberOfCasesSelected;
            }
        }

        public DondMiniGame()
        {
        }

        /// <summary>
        /// Tags results with this game's id and loads the cheer effect before any game starts.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.LuckyVegas_DondMiniGame;
            bigWinCheer = (Resources.Load("Vfx/lihua_paizi", typeof(GameObject)) as GameObject);
        }

        /// <summary>
        /// Entry point when a result arrives; returns false without changing anything when the base
        /// rejects it. InitBoxInfo inside InitGameLogic needs the _result set by the base call.
        /// GetMiniGameIconItemPos must run before InitMiniGameAnim because it adds the icons that
        /// the animation tweens.
        /// </summary>
        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
            {
                return false;
            }
            // Blocks card and auto-pick clicks until the intro finishes and InitGame enables them.
            DisableCaseColliders();
            InitGameLogic();
            InitCard();
            betPerLine = _result.BonusPayout;
            GetMiniGameIconItemPos();
            InitMiniGameAnim();
            InitDetailWall();
            DALROVANAnalyticsKitBase.Instace().LogEvent("minigame_name", new Dictionary<string, string>
        {
            {
                "value",
                "dond"
            }
        });
            return true;
        }

        /// <summary>
        /// Tweens every item in _listReelItems to the local origin at scale 2 over 1.5 seconds,
        /// passing each item's index to the completion callback.
        /// </summary>
        private void InitMiniGameAnim()
        {
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "StartDondMiniGame", false);
            int count = _listReelItems.Count;
            for (int i = 0; i < count; i++)
            {
                Vector3 to = new Vector3(0f, 0f, 0f);
                TweenParms tweenParms = new TweenParms().Prop("localPosition", to).Ease(EaseType.Linear);
                // The index passed to OnComplete lets EnterMiniGameAnimOnComplete act only once,
                // when the tween with the highest index finishes; all tweens share one duration.
                tweenParms.Prop("localScale", new Vector3(2f, 2f, 1f)).Ease(EaseType.Linear).OnComplete(EnterMiniGameAnimOnComplete, i);
                HOTween.To(_listReelItems[i].transform, 1.5f, tweenParms);
            }
        }

        /// <summary>
        /// Reacts only to the tween whose index equals the last list index, so disposal and the
        /// slot slide-out happen once.
        /// </summary>
        private void EnterMiniGameAnimOnComplete(TweenEvent e)
        {
            if ((int)((object[])e.parms)[0] == _listReelItems.Count - 1)
            {
                DisposeAllListReelItems();
                StartCoroutine(GameMainAnim());
            }
        }

        /// <summary>
        /// Destroys every item except the first and plays "dondEnterAnim" on it; the animation's
        /// end event calls MiniGameInit, which then disposes the survivor through the base version.
        /// Counting down to index 1 keeps index 0 alive and keeps lower indexes valid while
        /// removing.
        /// </summary>
        protected override void DisposeAllListReelItems()
        {
            for (int i = _listReelItems.Count - 1; i >= 1; i--)
            {
                UnityEngine.Object.DestroyObject(_listReelItems[i]);
                _listReelItems.RemoveAt(i);
            }
            Animation component = _listReelItems[0].GetComponent<Animation>();
            AnimEventListener.Get(_listReelItems[0]).onEndAnim = MiniGameInit;
            component.Play("dondEnterAnim");
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "20BrandAppear", false);
        }

        /// <summary>
        /// Waits half a second after the icons gather before sliding the slot screen out.
        /// </summary>
        private IEnumerator GameMainAnim()
        {
            yield return new WaitForSeconds(0.5f);
            GameMainOutAnim();
        }

        /// <summary>
        /// Scans reels 0 to 4 and item rows 2 to 4 for tile type 9, placing a bonus icon at the
        /// matching line position for at most three hits. The row maps to a line list by (2 + j) %
        /// 3, so item row 2 reads ListLineData[2], row 3 reads [0] and row 4 reads [1], and reel i
        /// reads element 1 + i. A fourth hit breaks only the inner loop, and every later hit does
        /// the same.
        /// </summary>
        private void GetMiniGameIconItemPos()
        {
            int iconCount = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
                    int tileType = reelItem.GetTileType();
                    if (tileType == 9)
                    {
                        List<Vector3> list = SlotBase.Inst.ListLineData[(2 + j) % 3];
                        Vector3 vector = list[1 + i];
                        if (++iconCount <= 3)
                        {
                            GameObject gameObject = UnityEngine.Object.Instantiate(bonusPrefeb);
                            gameObject.transform.parent = gameMain.transform.FindChild("IconRoot");
                            gameObject.transform.localPosition = new Vector3(vector.x, vector.y, 0f);
                            gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                            _listReelItems.Add(gameObject);
                            continue;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs at the end of the enter animation: removes the last icon, shows the game and lets
        /// the cards' enter animation call InitGame when it finishes.
        /// </summary>
        private void MiniGameInit(GameObject go)
        {
            base.DisposeAllListReelItems();
            _gameRoot.SetActive(true);
            AnimEventListener.Get(boxesRoot).onEndAnim = InitGame;
            EnterAnim(boxesRoot);
            roundTips.SetActive(false);
            _miniGameBG.SetActive(false);
        }

        /// <summary>
        /// Deactivates gameMain three seconds after starting its slide-out, which leaves time for
        /// the animation to finish.
        /// </summary>
        private void GameMainOutAnim()
        {
            bottomRoot.SetActive(false);
            Animation component = gameMain.GetComponent<Animation>();
            component.Play("slotOutAnim");
            StartCoroutine(Utilities.DelayAction(3f, delegate
            {
                gameMain.SetActive(false);
            }));
        }

        /// <summary>
        /// Finishes the game: resets counters, writes the payout and plays the slot back in. The
        /// slot animation's onSlotAnim event calls slotEnd, which calls ExitMiniGame, so the base
        /// exit waits for that event. Button layout and panel cleanup run after the 0.8 second
        /// background fade.
        /// </summary>
        private void ExitMiniDondGame()
        {
            roundNo = 0;
            numberOfCasesSelected = 0;
            ExitAnim(bankOfferDeal);
            _miniGameBG.FadeInByTweenAlpha(0f, 0.8f, 0.5f, 0f);
            StartCoroutine(Utilities.DelayAction(0.8f, delegate
            {
                if (isResumeDealYesBtns)
                {
                    ResumeDealYesBtns();
                }
                chooseBoxRoot.SetActive(true);
                bankOfferDeal.SetActive(false);
                _miniGameBG.SetActive(false);
            }));
            // Example: an offer of 40 with betPerLine 1,000 pays 40,000.
            _result.TotalPayout = bankerOffer * betPerLine;
            gameMain.SetActive(true);
            AnimEventListener.Get(gameMain).onSlotAnim = slotEnd;
            Animation component = gameMain.GetComponent<Animation>();
            component.Play("slotInAnim");
            _gameRoot.SetActive(false);
            StartCoroutine(Utilities.DelayAction(2f, delegate
            {
                bottomRoot.SetActive(true);
                TweenAlpha tweenAlpha = bottomRoot.AddComponent<TweenAlpha>();
                tweenAlpha.from = 0f;
                tweenAlpha.to = 1f;
                tweenAlpha.duration = 2f;
                tweenAlpha.PlayForward();
            }));
            StartCoroutine(Utilities.DelayAction(3f, delegate
            {
                // Offers of 300 or more report achievement 12 three seconds after exit.
                if (bankerOffer >= 300)
                {
                    Messenger.Broadcast("ach_callback", 12, 1L);
                }
            }));
            DALROVANAnalyticsKitBase.Instace().LogEvent("minigame_wins", new Dictionary<string, string>
        {
            {
                "value",
                _result.TotalPayout.ToString()
            }
        });
            DALROVANAnalyticsKitBase.Instace().LogEvent("dond_banker", new Dictionary<string, string>
        {
            {
                "value",
                bankerOffer.ToString()
            }
        });
        }

        private void slotEnd(GameObject obj)
        {
            ExitMiniGame();
        }

        /// <summary>
        /// Refreshes the round and remaining-in-round labels; when CalculateCasesToOpen gives 0 the
        /// labels keep their old text. The plural "S" is dropped only for exactly one card.
        /// </summary>
        private void BottomLabelPrint()
        {
            UpdateRoundNo();
            roundCasesToOpen = CalculateCasesToOpen(NumberofUnselectedCases);
            if (roundCasesToOpen > 0)
            {
                bottomRoundLabel.text = "ROUND " + roundNo;
                string arg = (roundCasesToOpen != 1) ? "S" : string.Empty;
                bottomCaseLabel.text = roundCasesToOpen + " CARD" + arg + " TO REMOVE";
            }
        }

        /// <summary>
        /// Maps remaining cards to cards still to remove before the next offer, counting down
        /// inside each round: 20 to 16 give 5 to 1, 15 to 12 give 4 to 1, 11 to 9 give 3 to 1, 8
        /// and 7 give 2 and 1, and 6 down to 2 give 1. These steps match the banker thresholds in
        /// CheckBankerCall, e.g. after five removals 15 remain and the next offer comes four
        /// removals later. Any other count, such as 1, gives 0.
        /// </summary>
        private int CalculateCasesToOpen(int numberofUnselectedCases)
        {
            int result = 0;
            if (numberofUnselectedCases == 20)
            {
                result = 5;
            }
            if (numberofUnselectedCases == 19)
            {
                result = 4;
            }
            if (numberofUnselectedCases == 18)
            {
                result = 3;
            }
            if (numberofUnselectedCases == 17)
            {
                result = 2;
            }
            if (numberofUnselectedCases == 16)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 15)
            {
                result = 4;
            }
            if (numberofUnselectedCases == 14)
            {
                result = 3;
            }
            if (numberofUnselectedCases == 13)
            {
                result = 2;
            }
            if (numberofUnselectedCases == 12)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 11)
            {
                result = 3;
            }
            if (numberofUnselectedCases == 10)
            {
                result = 2;
            }
            if (numberofUnselectedCases == 9)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 8)
            {
                result = 2;
            }
            if (numberofUnselectedCases == 7)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 6)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 5)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 4)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 3)
            {
                result = 1;
            }
            if (numberofUnselectedCases == 2)
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Resets per-game state; it runs before InitBoxInfo rebuilds the card values from the new
        /// result.
        /// </summary>
        private void InitGameLogic()
        {
            prevOffers = string.Empty;
            numberOfCasesSelected = 0;
            roundNo = 0;
            isFirstTime = false;
            isBankerCall = false;
            InitBoxInfo();
        }

        /// <summary>
        /// Puts all twenty cards back face down with their number showing, ready for a new game.
        /// The bet label is pre-rotated by -180 on X so it faces forward once RotateToEffect turns
        /// the card to 180. Box12 and box14 supply the x positions of the two centre slots used at
        /// the end.
        /// </summary>
        private void InitCard()
        {
            UIEventListener.Get(_miniGameBG).onClick = OnBGClick;
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                transform.gameObject.SetActive(true);
                UISprite component = transform.gameObject.GetComponent<UISprite>();
                component.spriteName = strOldBoxSpr;
                transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                Transform labelTransform = transform.FindChild("label");
                labelTransform.gameObject.SetActive(true);
                labelTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                UILabel labelComponent = labelTransform.GetComponent<UILabel>();
                labelComponent.text = i.ToString();
                Transform betLabelTransform = transform.FindChild("betLabel");
                betLabelTransform.localRotation = Quaternion.Euler(-180f, 0f, 0f);
                betLabelTransform.gameObject.SetActive(false);
                if (i == 12)
                {
                    leftCenter = new Vector3(transform.localPosition.x, 0f, 0f);
                }
                else if (i == 14)
                {
                    rightCenter = new Vector3(transform.localPosition.x, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Called by the cards' enter animation. It wires the card clicks, then rebinds the end
        /// event to the empty OnBGClick, so later enter animations after No Deal or Look Values
        /// don't run this setup again. Input is enabled half a second later.
        /// </summary>
        private void InitGame(GameObject go)
        {
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                UIEventListener.Get(transform.gameObject).onClick = OnClick;
            }
            AnimEventListener.Get(boxesRoot).onEndAnim = OnBGClick;
            StartCoroutine(Utilities.DelayAction(0.5f, delegate
            {
                _miniGameBG.SetActive(true);
                SetInstruction("CHOOSE ONE CARD TO START");
                roundTips.SetActive(true);
                BottomLabelPrint();
                EnableCaseColliders();
                numberOfCasesSelected = 0;
                roundNo = 0;
                InitAutoChosseBtn();
            }));
        }

        /// <summary>
        /// Looks up the auto-pick button only once and rebinds its click each game.
        /// </summary>
        private void InitAutoChosseBtn()
        {
            if (_autoChooseBtnGO == null)
            {
                _autoChooseBtnGO = roundTips.transform.FindChild("autoChoose").gameObject;
            }
            UIEventListener.Get(_autoChooseBtnGO).onClick = OnAutoChooseClick;
        }

        /// <summary>
        /// Active cards in card-number order; index positions in this list are what reshuffle
        /// returns.
        /// </summary>
        private List<Transform> GetEnableCards()
        {
            List<Transform> list = new List<Transform>();
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                if (transform != null && transform.gameObject.activeSelf)
                {
                    list.Add(transform);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns indexCount distinct random indexes into nums; Random.Range with ints excludes
        /// the upper bound. Duplicates are rejected and redrawn, so indexCount must not exceed
        /// nums.Count or the loop never ends.
        /// </summary>
        private int[] reshuffle(List<Transform> nums, int indexCount)
        {
            List<int> list = new List<int>();
            int index = 0;
            while (list.Count < indexCount)
            {
                index = UnityEngine.Random.Range(0, nums.Count);
                if (!list.Contains(index))
                {
                    list.Add(index);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Darkens the wall card for a value: values up to 10 sit on the left half and larger
        /// values on the right, e.g. 25 looks up rightCard child "25x".
        /// </summary>
        private void PlayAutoChooseCardAnim(int value)
        {
            Transform transform;
            if (value <= 10)
            {
                transform = leftDetailCards.FindChild(value + "x");
            }
            else
            {
                transform = rightDetailCard.FindChild(value + "x");
            }
            Animation component = transform.gameObject.GetComponent<Animation>();
            if (component != null)
            {
                component.Play("cardDarken");
            }
        }

        private void DisableCards(Transform[] cards)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes the whole remaining quota of the current round at once. The button's own
        /// collider is disabled first so a second tap can't start another batch. Each chosen card
        /// flips with num -1, which never equals the non-negative remaining count, so the flip
        /// never triggers the game exit. Cards are hidden and counted only after 4 seconds, when
        /// CheckBankerCall decides what comes next.
        /// </summary>
        public void OnAutoChooseClick(GameObject go)
        {
            go.GetComponent<Collider>().enabled = false;
            roundCasesToOpen = CalculateCasesToOpen(NumberofUnselectedCases);
            if (roundCasesToOpen > 0)
            {
                int[] indexs;
                List<Transform> enableCards;
                DisableCaseColliders();
                detailWall.SetActive(true);
                enableCards = GetEnableCards();
                indexs = reshuffle(enableCards, roundCasesToOpen);
                for (int j = 0; j < indexs.Length; j++)
                {
                    int cardIndex = indexs[j];
                    // Card objects are named "boxN"; Substring(3) yields the number, e.g. "box7"
                    // gives 7.
                    int boxNumber = int.Parse(enableCards[cardIndex].gameObject.name.Substring(3));
                    StartCoroutine(RotateToEffect(enableCards[cardIndex], new Vector3(90f, 0f, 0f), 1f, 0.1f, boxNumber, -1));
                    int value = boxesInfo[boxNumber - 1].value;
                    boxesInfo[boxNumber - 1].isActive = false;
                    PlayAutoChooseCardAnim(value);
                }
                // This local shadows the serialized delay field of the same name.
                float delay = 4f;
                StartCoroutine(Utilities.DelayAction(delay, delegate
                {
                    for (int k = 0; k < indexs.Length; k++)
                    {
                        int cardIndex = indexs[k];
                        enableCards[cardIndex].gameObject.SetActive(false);
                    }
                    numberOfCasesSelected += roundCasesToOpen;
                    UpdateRoundNo();
                    if (!isFirstTime)
                    {
                        isFirstTime = true;
                        StartCoroutine(LeftCradRotationAnim());
                        StartCoroutine(RightCradRotationAnim());
                    }
                    CheckBankerCall();
                }));
            }
        }

        /// <summary>
        /// Handles a manual card pick. Before the final stage, the card flies to the centre, the
        /// wall slides in and the card's value is revealed. From roundNo 9, when UpdateRoundNo says
        /// two cards remain, the clicked card shrinks away unrevealed and the other of the two is
        /// moved to the centre and revealed instead. That card stays active, so DealAndExit later
        /// takes its value through GetLastCardValue. Any exception is caught and ignored.
        /// </summary>
        public void OnClick(GameObject go)
        {
            try
            {
                DisableCaseColliders();
                _autoChooseBtnGO.SetActive(false);
                boxIndex = int.Parse(go.name.Substring(3));
                if (boxIndex > 20)
                {
                    return;
                }
                Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "ClickBrand", false);
                // Marking the card inactive right away removes it from the average before the next
                // offer is computed.
                boxesInfo[boxIndex - 1].isActive = false;
                UISprite uiSpr = go.GetComponent<UISprite>();
                oldDepth = uiSpr.depth;
                uiSpr.depth = 2000;
                bottomCaseLabel.text = "REMOVING CARD " + boxIndex;
                Vector3 startPos = go.transform.localPosition;
                Vector3 startScale = go.transform.localScale;
                // roundNo reaches 9 only with two cards left, after MoveLastTwoToCenter has filled
                // lastTwoBoxes in NoDealDelay.
                if (roundNo < 9)
                {
                    StartCoroutine(moveAndScaleCtrn(go.transform, dondAnimCurve, startPos, moveTo, startScale, scaleTo, moveTime));
                    StartCoroutine(EnterDetailWallAnim());
                    StartCoroutine(Utilities.DelayAction(moveTime + moveDelayTime, delegate
                    {
                        uiSpr.depth = oldDepth;
                        go.transform.localPosition = startPos;
                        go.transform.localScale = startScale;
                        go.SetActive(false);
                        // The value comes from the result list at the same index used to build
                        // boxesInfo.
                        BrandCaseOpened(boxIndex, _result.ListData[boxIndex - 1]);
                    }));
                }
                else
                {
                    StartCoroutine(moveAndScaleCtrn(go.transform, dondAnimCurve, startPos, startPos, startScale, new Vector3(0f, 0f, 0f), 0.8f));
                    StartCoroutine(Utilities.DelayAction(1f, delegate
                    {
                        uiSpr.depth = oldDepth;
                        go.transform.localPosition = startPos;
                        go.transform.localScale = startScale;
                        go.SetActive(false);
                        int x = 0;
                        for (int i = 0; i < lastTwoBoxes.Length; i++)
                        {
                            // Skips the clicked card; x records which slot holds the other one for
                            // the delayed callback.
                            if (!(go.transform == lastTwoBoxes[i]))
                            {
                                x = i;
                                Vector3 lastStartPos = lastTwoBoxes[i].localPosition;
                                Vector3 lastStartScale = lastTwoBoxes[i].localScale;
                                StartCoroutine(moveAndScaleCtrn(lastTwoBoxes[i], dondAnimCurve, lastStartPos, moveTo, lastStartScale, scaleTo, moveTime));
                                StartCoroutine(Utilities.DelayAction(moveTime + moveDelayTime, delegate
                                {
                                    lastTwoBoxes[x].localPosition = lastStartPos;
                                    lastTwoBoxes[x].localScale = lastStartScale;
                                    lastTwoBoxes[x].gameObject.SetActive(false);
                                    // At this point the other final card is the only active entry,
                                    // so exactly one reveal starts.
                                    for (int m = 0; m < boxesInfo.Length; m++)
                                    {
                                        if (boxesInfo[m].isActive)
                                        {
                                            BrandCaseOpened(m + 1, boxesInfo[m].value);
                                        }
                                    }
                                }));
                            }
                        }
                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Intentionally empty handler, bound to background clicks and to the cards' end-of-enter
        /// event after InitGame.
        /// </summary>
        public void OnBGClick(GameObject go)
        {
        }

        /// <summary>
        /// Moves and scales a transform along the curve each frame: par runs from 0 toward 1 over
        /// duration, and the curve's output scales the offset, so curve values outside 0 to 1
        /// overshoot. The final assignments snap exactly to the end values whatever the last frame
        /// reached.
        /// </summary>
        private IEnumerator moveAndScaleCtrn(Transform trans, AnimationCurve animCurve, Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale, float duration)
        {
            float startTime = Time.time;

            while (Time.time < startTime + duration)
            {
                float par = (Time.time - startTime) / duration;
                trans.localPosition = startPos + (endPos - startPos) * animCurve.Evaluate(par);
                trans.localScale = startScale + (endScale - startScale) * animCurve.Evaluate(par);
                yield return null;
            }
            trans.localPosition = endPos;
            trans.localScale = endScale;
        }

        /// <summary>
        /// Shows the big card with "&lt;value&gt;x" on its back and plays a flip whose end event
        /// continues in Bran3dEndAnimCallback. Extreme values, above 300 or below 5, always use the
        /// last animation. Other values pick one of the first two, since the int Random.Range
        /// excludes the upper bound.
        /// </summary>
        private void PlayBrand3DAnim(int boxNum, int value)
        {
            brand3D.SetActive(true);
            brand3DOldRotation = brand3D.transform.localRotation;
            Transform transform = brand3D.transform.FindChild("backLabel");
            UILabel component = transform.GetComponent<UILabel>();
            component.text = value + "x";
            AnimEventListener.Get(brand3D).onEndAnim = OnBrand3DEndAnim;
            Animator animator = brand3D.GetComponent<Animator>();
            if (value > 300 || value < 5)
            {
                animator.Play(brand3DAnims[brand3DAnims.Length - 1]);
            }
            else
            {
                animator.Play(brand3DAnims[UnityEngine.Random.Range(0, brand3DAnims.Length - 1)]);
            }
        }

        private void OnBrand3DEndAnim(GameObject go)
        {
            StartCoroutine(Bran3dEndAnimCallback());
        }

        /// <summary>
        /// Builds one active entry per result value; the card code indexes entries 0 to 19, so the
        /// list is expected to hold twenty values.
        /// </summary>
        private void InitBoxInfo()
        {
            int count = _result.ListData.Count;
            boxesInfo = new BoxInfo[count];
            for (int i = 0; i < count; i++)
            {
                boxesInfo[i] = new BoxInfo();
                boxesInfo[i].value = _result.ListData[i];
                boxesInfo[i].isActive = true;
            }
        }

        /// <summary>
        /// Stores the card for Bran3dEndAnimCallback and starts the reveal.
        /// </summary>
        public void BrandCaseOpened(int caseNum, int caseValue)
        {
            SetInstruction(strRemove);
            lastCaseNum = caseNum;
            lastCaseValue = caseValue;
            StartCoroutine(OpenBrandCase(caseNum, caseValue));
        }

        /// <summary>
        /// Picks a wait of 0.6 seconds for quick picks, and otherwise 1.5 seconds for notable
        /// values and 1 second for the rest. The average test compares the lastCaseValue field, not
        /// the parameter.
        /// </summary>
        private IEnumerator PlayCaseSounds(int LastCaseValue, int LastCaseValueHighest, bool isQuickPick)
        {
            if (lastCaseValueHighest < LastCaseValue)
            {
                lastCaseValueHighest = LastCaseValue;
            }
            bool isWorstLoss = lastCaseValueHighest >= GetHighestValueLeft();
            float average = CalculateAverageValueLeft();
            if (isWorstLoss || lastCaseValue > average)
            {
                float time = isQuickPick ? 0.6f : 1.5f;
                yield return new WaitForSeconds(time);
            }
            else
            {
                float time = isQuickPick ? 0.6f : 1f;
                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Plays the reveal sound and starts the big card flip that drives the rest of the removal.
        /// </summary>
        private IEnumerator OpenBrandCase(int index, int value)
        {
            SetInstruction(string.Empty);
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "BigBrandWillBeShow", false);
            PlayBrand3DAnim(index, value);
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Finishes a removal once the big card has flipped. It darkens the wall card named after
        /// the value, e.g. 7 finds leftCard/"7x" and 50 finds rightCard/"50x", so a wall card must
        /// exist for every value. After hiding the big card and retracting the wall it counts the
        /// removal, and only then does CheckBankerCall see the new count.
        /// </summary>
        private IEnumerator Bran3dEndAnimCallback()
        {
            Transform child;
            if (lastCaseValue <= 10)
            {
                child = leftDetailCards.FindChild(lastCaseValue + "x");
                Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "LessThan20Show", false);
            }
            else
            {
                child = rightDetailCard.FindChild(lastCaseValue + "x");
                Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "MoreThan20Show", false);
            }
            Animation anim = child.gameObject.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play("cardDarken");
            }
            yield return new WaitForSeconds(2f);
            brand3D.transform.localRotation = brand3DOldRotation;
            brand3D.SetActive(false);
            StartCoroutine(ExitDetailWallAnim());
            yield return new WaitForSeconds(0.5f);
            numberOfCasesSelected++;
            UpdateRoundNo();
            CheckBankerCall();
        }

        /// <summary>
        /// Decides what follows a removal from the removed count. Offers come after 5, 9, 12, 14,
        /// 15, 16, 17 and 18 removals, with the modifier set to 0.8, 0.9 and 1 at the first three,
        /// and the game ends after 19. The else belongs only to the 19 check, so for all other
        /// counts picking resumes unless an offer is already running. Example: the fifth removal
        /// offers 0.8 times the average of the 15 cards left.
        /// </summary>
        private void CheckBankerCall()
        {
            if (numberOfCasesSelected == 5)
            {
                isBankerCall = true;
                DisableCaseColliders();
                roundModifier = 0.8f;
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 9)
            {
                isBankerCall = true;
                DisableCaseColliders();
                roundModifier = 0.9f;
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 12)
            {
                isBankerCall = true;
                DisableCaseColliders();
                roundModifier = 1f;
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 14)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 15)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 16)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 17)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 18)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(BankerCall());
            }
            if (numberOfCasesSelected == 19)
            {
                isBankerCall = true;
                DisableCaseColliders();
                StartCoroutine(DealAndExit());
            }
            else if (!isBankerCall)
            {
                detailWall.SetActive(false);
                SetInstruction(strRemove);
                EnableCaseColliders();
                BottomLabelPrint();
            }
        }

        /// <summary>
        /// Flips each left wall card in turn, 0.05 seconds apart; the mid-animation event reveals
        /// each card's face content. The wait happens only for children with an Animation
        /// component.
        /// </summary>
        private IEnumerator LeftCradRotationAnim()
        {
            foreach (Transform child in leftDetailCards)
            {
                AnimEventListener.Get(child.gameObject).onMiddleAnim = SetCardBetCallback;
                Animation anim = child.gameObject.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Play("cardRotaeX180");
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        /// <summary>
        /// Same staggered flip for the right half.
        /// </summary>
        private IEnumerator RightCradRotationAnim()
        {
            foreach (Transform child in rightDetailCard)
            {
                AnimEventListener.Get(child.gameObject).onMiddleAnim = SetCardBetCallback;
                Animation anim = child.gameObject.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Play("cardRotaeX180");
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        /// <summary>
        /// Activates the first child halfway through the flip, so it becomes visible only once the
        /// card has turned.
        /// </summary>
        private void SetCardBetCallback(GameObject go)
        {
            Transform child = go.transform.GetChild(0);
            child.gameObject.SetActive(true);
        }

        /// <summary>
        /// Slides both wall halves to the centre over 0.5 seconds. The cards are flipped face up
        /// only the first time in a game, after the slide has had time to finish.
        /// </summary>
        private IEnumerator EnterDetailWallAnim()
        {
            detailWall.SetActive(true);
            StartCoroutine(HOTweenExt.MoveToEffect(leftDetailCards, moveTo, 0.5f, 0f));
            StartCoroutine(HOTweenExt.MoveToEffect(rightDetailCard, moveTo, 0.5f, 0f));
            yield return new WaitForSeconds(0.6f);
            if (!isFirstTime)
            {
                isFirstTime = true;
                Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "2SideBrandAppear", false);
                StartCoroutine(LeftCradRotationAnim());
                StartCoroutine(RightCradRotationAnim());
            }
        }

        /// <summary>
        /// Slides both halves back to the positions saved in InitDetailWall.
        /// </summary>
        private IEnumerator ExitDetailWallAnim()
        {
            StartCoroutine(HOTweenExt.MoveToEffect(leftDetailCards, leftDetailCardsOldPos, 0.5f, 0f));
            StartCoroutine(HOTweenExt.MoveToEffect(rightDetailCard, rightDetailCardOldPos, 0.5f, 0f));
            yield return null;
        }

        /// <summary>
        /// Re-finds the wall halves and their resting positions for each game. Colours are sampled
        /// once from the left "1x" card, then reapplied to every card and label each game, so
        /// colour changes left from an earlier game are cleared. Labels are hidden until the first
        /// flip shows them.
        /// </summary>
        private void InitDetailWall()
        {
            leftDetailCards = detailWall.transform.FindChild("leftCard");
            rightDetailCard = detailWall.transform.FindChild("rightCard");
            leftDetailCardsOldPos = leftDetailCards.localPosition;
            rightDetailCardOldPos = rightDetailCard.localPosition;
            if (!isDetailWallInit)
            {
                isDetailWallInit = true;
                Transform transform = leftDetailCards.FindChild(mDetailWallChild);
                UISprite component = transform.GetComponent<UISprite>();
                UILabel label = component.transform.FindChild(mChildLabel).GetComponent<UILabel>();
                mDetailWallColor = component.color;
                mLabelColor = label.color;
            }
            foreach (Transform leftDetailCard in leftDetailCards)
            {
                UISprite sprite = leftDetailCard.GetComponent<UISprite>();
                sprite.color = mDetailWallColor;
                UILabel label = sprite.transform.FindChild(mChildLabel).GetComponent<UILabel>();
                label.color = mLabelColor;
                label.gameObject.SetActive(false);
            }
            foreach (Transform item in rightDetailCard)
            {
                UISprite sprite = item.GetComponent<UISprite>();
                sprite.color = mDetailWallColor;
                UILabel label = sprite.transform.FindChild(mChildLabel).GetComponent<UILabel>();
                label.color = mLabelColor;
                label.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ends the game after 19 removals without a choice. All cards are deactivated and the
        /// offer becomes the value of the only active card left. Only the centred exit button is
        /// shown. The two centred cards get their original positions back so the Look Values path
        /// can show them in place.
        /// </summary>
        private IEnumerator DealAndExit()
        {
            DisactiveCaseColliders();
            SetInstruction(string.Empty);
            ExitAnim(boxesRoot);
            roundTips.SetActive(false);
            yield return new WaitForSeconds(1f);
            bankerOffer = GetLastCardValue();
            StartCoroutine(DisplayDeal());
            EnableExitMiniGameBtn();
            EnterAnim(bankOfferDeal);
            ResumeLastTwoCards();
        }

        /// <summary>
        /// Shows an offer. Cards leave, the offer panel and wall enter, and
        /// CalculateAndDisplayOffer computes and animates the amount before the Deal and No Deal
        /// buttons appear.
        /// </summary>
        private IEnumerator BankerCall()
        {
            DisableDealOrNotBtns();
            SetInstruction(string.Empty);
            prevOfferLabel.text = string.Empty;
            winResultLabel.text = string.Empty;
            winInfoLabel.text = betPerLine.ToString("n0");
            ExitAnim(boxesRoot);
            yield return new WaitForSeconds(0.5f);
            chooseBoxRoot.SetActive(false);
            EnterAnim(bankOfferDetail);
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(EnterDetailWallAnim());
            StartCoroutine(CalculateAndDisplayOffer());
            yield return new WaitForSeconds(0.48f);
        }

        /// <summary>
        /// Accepts the current offer; bankerOffer still holds the value computed in
        /// CalculateAndDisplayOffer.
        /// </summary>
        private void YesDealOnClick(GameObject go)
        {
            StartCoroutine(ExitDetailWallAnim());
            StartCoroutine(YesDealDelay());
        }

        private void EnableDealOrNotBtns()
        {
            dealOrNotBtns.SetActive(true);
            Transform transform = dealOrNotBtns.transform.FindChild("dealBtn");
            UIEventListener.Get(transform.gameObject).onClick = YesDealOnClick;
            Transform notDealBtn = dealOrNotBtns.transform.FindChild("notDealBtn");
            UIEventListener.Get(notDealBtn.gameObject).onClick = NoDealOnClick;
        }

        private void EnableDealYesBtns()
        {
            dealYesBtns.SetActive(true);
            Transform transform = dealYesBtns.transform.FindChild("lookBoxValues");
            UIEventListener.Get(transform.gameObject).onClick = LookBoxValueBtnOnClick;
            Transform exitBtn = dealYesBtns.transform.FindChild("exitMiniGame");
            UIEventListener.Get(exitBtn.gameObject).onClick = ExitMiniGameBtnOnClick;
        }

        /// <summary>
        /// Final-card layout: hides Look Values and centres the exit button at x 0, saving its old
        /// position and flagging the layout for restore on exit.
        /// </summary>
        private void EnableExitMiniGameBtn()
        {
            isResumeDealYesBtns = true;
            Transform transform = dealYesBtns.transform.FindChild("lookBoxValues");
            transform.gameObject.SetActive(false);
            Transform exitBtn = dealYesBtns.transform.FindChild("exitMiniGame");
            backGameBtnPos = exitBtn.localPosition;
            exitBtn.localPosition = new Vector3(0f, backGameBtnPos.y, backGameBtnPos.z);
            UIEventListener.Get(exitBtn.gameObject).onClick = ExitMiniGameBtnOnClick;
            dealYesBtns.SetActive(true);
        }

        /// <summary>
        /// Undoes EnableExitMiniGameBtn so the next game shows both buttons in place.
        /// </summary>
        private void ResumeDealYesBtns()
        {
            Transform transform = dealYesBtns.transform.FindChild("lookBoxValues");
            transform.gameObject.SetActive(true);
            Transform exitBtn = dealYesBtns.transform.FindChild("exitMiniGame");
            exitBtn.localPosition = backGameBtnPos;
            isResumeDealYesBtns = false;
        }

        /// <summary>
        /// After a deal, brings the cards back and flips all remaining ones to show their values;
        /// the flips end the game themselves.
        /// </summary>
        private void LookBoxValueBtnOnClick(GameObject go)
        {
            DisableDealYesBtns();
            ExitAnim(bankOfferDeal);
            chooseBoxRoot.SetActive(true);
            roundTips.SetActive(false);
            EnterAnim(boxesRoot);
            StartCoroutine(Utilities.DelayAction(1f, delegate
            {
                roundTips.SetActive(true);
            }));
            StartCoroutine(PlayCardsRotationAnim());
        }

        private void ExitMiniGameBtnOnClick(GameObject go)
        {
            ExitMiniDondGame();
        }

        /// <summary>
        /// Swaps the offer panel for the deal panel and counts up the payout; clearing isBankerCall
        /// ends the offer state.
        /// </summary>
        private IEnumerator YesDealDelay()
        {
            Transform label = betValue.transform.FindChild("label");
            UILabel uiLabel = label.GetComponent<UILabel>();
            uiLabel.text = string.Empty;
            ExitAnim(bankOfferDetail);
            bankOfferDetail.SetActive(false);
            detailWall.SetActive(false);
            DisableDealOrNotBtns();
            EnterAnim(bankOfferDeal);
            StartCoroutine(DisplayDeal());
            isBankerCall = false;
            yield return null;
        }

        private void NoDealOnClick(GameObject go)
        {
            StartCoroutine(ExitDetailWallAnim());
            StartCoroutine(NoDealDelay());
        }

        /// <summary>
        /// Declines the offer. After the panel leaves, the cards return and picking resumes with
        /// fresh labels. With two cards left (roundNo 9 or more) they are first moved to the
        /// centre, and input is enabled only after that move has had time to finish.
        /// </summary>
        private IEnumerator NoDealDelay()
        {
            yield return new WaitForSeconds(0.25f);
            Transform transform = betValue.transform.FindChild("label");
            UILabel component = transform.GetComponent<UILabel>();
            component.text = string.Empty;
            transform.gameObject.SetActive(false);
            ExitAnim(bankOfferDetail);
            DisableDealOrNotBtns();
            yield return new WaitForSeconds(0.6f);
            roundTips.SetActive(false);
            chooseBoxRoot.SetActive(true);
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "20BrandAppear", false);
            EnterAnim(boxesRoot);
            yield return new WaitForSeconds(1f);
            SetInstruction(strRemove);
            roundTips.SetActive(true);
            BottomLabelPrint();
            isBankerCall = false;
            if (roundNo >= 9)
            {
                yield return new WaitForSeconds(0.8f);
                MoveLastTwoToCenter();
                yield return new WaitForSeconds(1f);
                EnableCaseColliders();
            }
            else
            {
                EnableCaseColliders();
            }
        }

        /// <summary>
        /// Drives the Animator's "isEnter" and "isExit" bools, always set to opposite values, so
        /// its transitions play the enter or exit state.
        /// </summary>
        private void EnterAnim(GameObject go)
        {
            go.SetActive(true);
            Animator component = go.GetComponent<Animator>();
            component.SetBool("isEnter", true);
            component.SetBool("isExit", false);
        }

        private void ExitAnim(GameObject go)
        {
            Animator component = go.GetComponent<Animator>();
            component.SetBool("isExit", true);
            component.SetBool("isEnter", false);
        }

        private void DisableDealOrNotBtns()
        {
            dealOrNotBtns.SetActive(false);
        }

        private void DisableDealYesBtns()
        {
            dealYesBtns.SetActive(false);
        }

        /// <summary>
        /// Mid-flip handler for the offer card: shows its face and writes the offer, recomputed by
        /// CalculateOffer from the same state that set bankerOffer.
        /// </summary>
        private void BetValueAnimCallback(GameObject go)
        {
            Transform child = go.transform.GetChild(0);
            child.gameObject.SetActive(true);
            UILabel componentInChildren = go.GetComponentInChildren<UILabel>();
            if (componentInChildren != null)
            {
                componentInChildren.text = CalculateOffer() + "x";
            }
        }

        /// <summary>
        /// Shows the final payout: the breakdown reads e.g. "40 x 1,000", the total reads "40,000",
        /// and the result label counts up from half the total. Offers above 200 add the big-win
        /// sound and effect.
        /// </summary>
        private IEnumerator DisplayDeal()
        {
            int winTokens = bankerOffer * betPerLine;
            dealResultLabel.text = string.Empty;
            dealWinTokensLabel.text = winTokens.ToString("#,##0");
            dealInfoLabel.text = bankerOffer.ToString("n0") + " x " + betPerLine.ToString("n0");
            yield return new WaitForSeconds(0.5f);
            tweenBonus = winTokens * 0.5f;
            _bonusTweener = TweenBonus(winTokens, dealResultLabel, 0.8f, EaseType.Linear);
            yield return new WaitForSeconds(1f);
            EnableDealYesBtns();
            if (bankerOffer > baseBigWinCheer)
            {
                Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "DondBigWinGameOver", false);
                PlayBigWinCheerEffect();
            }
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "DondGameOver", false);
        }

        private void PlayBigWinCheerEffect()
        {
            Utilities.PlayEffect(_gameRoot, bigWinCheer, false, 15f);
        }

        /// <summary>
        /// Computes the offer, then shows history, the next round's count and the animated token
        /// value. The first offer comes at roundNo 2, with 15 left, and the history label appears
        /// from roundNo 3. prevOffers is appended after display, so it lists only earlier offers.
        /// Offers of 150 or more wait an extra 0.25 seconds before the count-up.
        /// </summary>
        private IEnumerator CalculateAndDisplayOffer()
        {
            bankerOffer = CalculateOffer();
            yield return new WaitForSeconds(0.8f);
            if (roundNo > 2)
            {
                prevOfferLabel.text = "Previous Offer: " + prevOffers;
            }
            if (prevOffers.Equals(string.Empty))
            {
                prevOffers = bankerOffer.ToString("n0") + "x";
            }
            else
            {
                prevOffers = prevOffers + "," + bankerOffer.ToString("n0") + "x";
            }
            if (roundNo < 9)
            {
                int nextRdCasesToOpen = CalculateCasesToOpen(NumberofUnselectedCases);
                string arg = (nextRdCasesToOpen != 1) ? "S" : string.Empty;
                bankerOfferLabel.text = "IF YOU CONTINUE, YOU WILL HAVE " + nextRdCasesToOpen + " CARD" + arg + " TO REMOVE";
            }
            else
            {
                bankerOfferLabel.text = "IF YOU CONTINUE, YOU CAN REMOVE ONE CARD";
            }
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "MoreThan20Show", false);
            AnimEventListener.Get(betValue).onMiddleAnim = BetValueAnimCallback;
            Animation anim = betValue.GetComponent<Animation>();
            anim.Play("cardRotaeX180");
            yield return new WaitForSeconds(0.8f);
            if (bankerOffer < 300)
            {
                if (bankerOffer >= 150)
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            else
            {
                yield return new WaitForSeconds(0.25f);
            }
            int bankerOfferTokensWin = bankerOffer * betPerLine;
            Messenger.Broadcast("GAME_MSG_PLAY_SOUND", "EndFlyCoin", false);
            tweenBonus = bankerOfferTokensWin * 0.5f;
            _bonusTweener = TweenBonus(bankerOfferTokensWin, winResultLabel, 1f, EaseType.Linear);
            yield return new WaitForSeconds(1.5f);
            EnableDealOrNotBtns();
        }

        /// <summary>
        /// Disables clicks on all cards and the auto-pick button without hiding anything.
        /// </summary>
        private void DisableCaseColliders()
        {
            if (_autoChooseBtnGO != null)
            {
                _autoChooseBtnGO.GetComponent<Collider>().enabled = false;
            }
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                if (transform != null)
                {
                    transform.gameObject.GetComponent<Collider>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Hides all twenty cards, unlike DisableCaseColliders, which only blocks their clicks.
        /// </summary>
        private void DisactiveCaseColliders()
        {
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                if (transform != null)
                {
                    transform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Re-enables clicks only on cards still active, so removed cards stay out, then shows the
        /// auto-pick button again.
        /// </summary>
        private void EnableCaseColliders()
        {
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                if (transform != null && transform.gameObject.activeSelf)
                {
                    transform.gameObject.GetComponent<Collider>().enabled = true;
                }
            }
            if (_autoChooseBtnGO != null)
            {
                _autoChooseBtnGO.GetComponent<Collider>().enabled = true;
                _autoChooseBtnGO.SetActive(true);
            }
        }

        /// <summary>
        /// Sends the first two active cards, in number order, to leftCenter and rightCenter at
        /// scale 2, recording their original positions and scales in lastTwoBoxes. It is called
        /// when two cards remain, so both slots get filled.
        /// </summary>
        private void MoveLastTwoToCenter()
        {
            int count = 0;
            for (int i = 1; i <= 20; i++)
            {
                Transform transform = boxesRoot.transform.FindChild("box" + i);
                if (transform != null && transform.gameObject.activeSelf)
                {
                    Vector3 localPosition = transform.localPosition;
                    Vector3 localScale = transform.localScale;
                    if (count == 0)
                    {
                        lastTwoBoxes[count] = transform;
                        lastTwoBoxesPos[count] = transform.localPosition;
                        lastTwoBoxesScale[count] = transform.localScale;
                        StartCoroutine(moveAndScaleCtrn(transform, dondAnimCurve, localPosition, leftCenter, localScale, new Vector3(2f, 2f, 1f), 1f));
                        count++;
                        continue;
                    }
                    lastTwoBoxes[count] = transform;
                    lastTwoBoxesPos[count] = transform.localPosition;
                    lastTwoBoxesScale[count] = transform.localScale;
                    StartCoroutine(moveAndScaleCtrn(transform, dondAnimCurve, localPosition, rightCenter, localScale, new Vector3(2f, 2f, 1f), 1f));
                    break;
                }
            }
        }

        /// <summary>
        /// Puts the final two cards back where MoveLastTwoToCenter found them.
        /// </summary>
        private void ResumeLastTwoCards()
        {
            int count = lastTwoBoxes.Length;
            for (int i = 0; i < count; i++)
            {
                lastTwoBoxes[i].localPosition = lastTwoBoxesPos[i];
                lastTwoBoxes[i].localScale = lastTwoBoxesScale[i];
            }
        }

        /// <summary>
        /// An empty text hides the label object; any other text is written and the tips panel
        /// shown.
        /// </summary>
        private void SetInstruction(string tips)
        {
            if (tips.Length == 0)
            {
                dealTipsLabel.gameObject.SetActive(false);
                return;
            }
            dealTipsLabel.text = tips;
            dealTips.SetActive(true);
        }

        /// <summary>
        /// Resets the card's rotation, reads its label as a card number and replaces it with that
        /// card's value, e.g. "7" becomes boxesInfo[6].value followed by "x".
        /// </summary>
        private void MiddleAnimCallbak(GameObject go)
        {
            UILabel componentInChildren = go.GetComponentInChildren<UILabel>();
            Quaternion localRotation = Quaternion.Euler(moveTo);
            go.transform.localRotation = localRotation;
            string text = componentInChildren.text;
            int value = boxesInfo[int.Parse(text) - 1].value;
            if (componentInChildren != null)
            {
                componentInChildren.text = value + "x";
            }
        }

        /// <summary>
        /// Reveals every remaining card after a deal. In the final stage, with two or fewer cards
        /// left at roundNo 9 or more, the game exits at once. Otherwise cards are numbered 1 to x
        /// as they start flipping, so the flip whose number equals the remaining count ends the
        /// game.
        /// </summary>
        private IEnumerator PlayCardsRotationAnim()
        {
            if (roundNo >= 9 && NumberofUnselectedCases <= 2)
            {
                ExitMiniDondGame();
                yield break;
            }
            yield return new WaitForSeconds(1.5f);
            int x = 0;
            for (int i = 1; i <= 20; i++)
            {
                Transform child = boxesRoot.transform.FindChild("box" + i);
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    x++;
                    StartCoroutine(RotateToEffect(child, new Vector3(90f, 0f, 0f), 1f, 0.1f, i, x));
                }
            }
        }

        /// <summary>
        /// Flips a card to show its value in two HOTween steps. It first turns to endPos in 0.1
        /// seconds, then swaps the number for "&lt;value&gt;x" and the face-down sprite for the
        /// revealed one. It then turns to 180 over duration after a 0.1 second delay. When num
        /// equals the remaining count, e.g. the sixth of six cards, it waits 3 seconds and exits
        /// the game.
        /// </summary>
        public IEnumerator RotateToEffect(Transform tf, Vector3 endPos, float duration, float delay, int index, int num)
        {
            yield return new WaitForSeconds(delay);
            float startTime = Time.time;
            UISprite uiSpr = tf.gameObject.GetComponent<UISprite>();
            Transform boxLabel = tf.FindChild("label");
            Transform betLabel = tf.FindChild("betLabel");
            UILabel label = betLabel.gameObject.GetComponent<UILabel>();
            Quaternion @from = tf.localRotation;
            TweenParms parms = new TweenParms();
            parms.Prop("rotation", endPos);
            parms.Ease(EaseType.Linear);
            parms.Delay(0f);
            HOTween.To(tf, 0.1f, parms);
            yield return new WaitForSeconds(delay);
            boxLabel.gameObject.SetActive(false);
            betLabel.gameObject.SetActive(true);
            label.text = boxesInfo[index - 1].value + "x";
            uiSpr.spriteName = strBoxSpr2;
            TweenParms parms2 = new TweenParms();
            parms2.Prop("rotation", new Vector3(180f, 0f, 0f));
            parms2.Ease(EaseType.Linear);
            parms2.Delay(0.1f);
            HOTween.To(tf, duration, parms2);
            yield return new WaitForSeconds(delay + duration);
            if (num == NumberofUnselectedCases)
            {
                yield return new WaitForSeconds(3f);
                label.text = string.Empty;
                ExitMiniDondGame();
            }
        }

        /// <summary>
        /// Rotates from zero toward endPos by scaling the angles with elapsed progress, ignoring
        /// the starting rotation, e.g. endPos (180,0,0) at half time gives 90 on X, and snaps to
        /// endPos at the end.
        /// </summary>
        public IEnumerator CardRotateToEffect(Transform tf, Vector3 endPos, float duration, float delay)
        {
            yield return new WaitForSeconds(delay);
            float startTime = Time.time;
            Quaternion @from = tf.localRotation;
            Quaternion to = Quaternion.Euler(endPos);
            while (Time.time < startTime + duration)
            {
                float par = (Time.time - startTime) / duration;
                tf.localRotation = Quaternion.Euler(endPos * par);
                yield return null;
            }
            tf.localRotation = Quaternion.Euler(endPos);
        }

        /// <summary>
        /// Average of the active values divided by the remaining count, e.g. active values 1, 5, 10
        /// and 100 with four left give 29. It relies on isActive and numberOfCasesSelected
        /// agreeing; with no cards left, the float division yields infinity or NaN instead of
        /// throwing.
        /// </summary>
        private float CalculateAverageValueLeft()
        {
            int count = boxesInfo.Length;
            float sum = 0f;
            for (int i = 0; i < count; i++)
            {
                if (boxesInfo[i].isActive)
                {
                    sum += boxesInfo[i].value;
                }
            }
            return sum / NumberofUnselectedCases;
        }

        /// <summary>
        /// Value of the first active card in index order, or 0 when none are active; only called
        /// when one card remains.
        /// </summary>
        private int GetLastCardValue()
        {
            int count = boxesInfo.Length;
            for (int i = 0; i < count; i++)
            {
                if (boxesInfo[i].isActive)
                {
                    return boxesInfo[i].value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Tweens tweenBonus to value and writes it to the label on each update with thousands
        /// separators, e.g. 40000 shows as "40,000".
        /// </summary>
        private Tweener TweenBonus(int value, UILabel label, float duration, EaseType easeType)
        {
            TweenParms tweenParms = new TweenParms().Prop("tweenBonus", value).Ease(easeType).OnUpdate(new TweenDelegate.TweenCallback(delegate
            {
                label.text = tweenBonus.ToString("#,##0");
            }));
            return HOTween.To(this, duration, tweenParms);
        }

        /// <summary>
        /// Always returns 0, so the isWorstLoss test in PlayCaseSounds reduces to
        /// lastCaseValueHighest being at least 0.
        /// </summary>
        private int GetHighestValueLeft()
        {
            return 0;
        }

        /// <summary>
        /// Truncates average times modifier to an int; the added 0.001 keeps a product like 29.9999
        /// from dropping to 29. Example: average 50 with modifier 0.8 gives 40, and 33.5 with 0.9
        /// gives 30.
        /// </summary>
        private int CalculateOffer()
        {
            return (int)(CalculateAverageValueLeft() * roundModifier + 0.001f);
        }

        /// <summary>
        /// Sets roundNo to the first position whose threshold the remaining count reaches, so 20 to
        /// 16 left is round 1, 15 to 12 round 2, 11 to 9 round 3, 8 and 7 round 4, then one round
        /// per card down to round 10 with one left. With none left roundNo keeps its old value.
        /// </summary>
        private void UpdateRoundNo()
        {
            int[] array = new int[10]
            {
            16,
            12,
            9,
            7,
            6,
            5,
            4,
            3,
            2,
            1
            };
            for (int i = 1; i <= array.Length; i++)
            {
                if (NumberofUnselectedCases >= array[i - 1])
                {
                    roundNo = i;
                    break;
                }
            }
            Debug.Log("NumberofUnselectedCases: " + NumberofUnselectedCases + " , this.roundNo  : " + roundNo);
        }
    }
}
