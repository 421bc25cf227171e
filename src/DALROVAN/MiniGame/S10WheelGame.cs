/*
 * Runs a wheel bonus round. On a result, it works out a per-unit bet, clones up to three type-10
 * reel tiles into _gameMain, and tweens them to the centre. When the last tween ends, the clones
 * are removed, slotOutAnim plays, parts of the bottom bar hide, and a fresh wheel and pin are
 * built under the game root while the camera zooms. Messenger ties the steps together:
 * GAME_MSG_WHEEL_INITIALIZE hands the wheel _result and _nextAction, CONTINUE_WHEEL_GAME rebuilds
 * the wheel and adds another payout, and Exit_Bonus_Wheel restores the camera and bottom bar. The
 * onSlotAnim event of _gameMain closes the game.
 */
using UnityEngine;
using DALROVAN.Data;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DALROVAN.MiniGame
{
    public class S10WheelGame : MiniGame
    {
        [SerializeField] private GameObject bonusPrefeb;
        [SerializeField] private GameObject wheelPrefab;
        [SerializeField] private GameObject firePinPrefab;
        [SerializeField] private GameObject _bottom;
        [SerializeField] private GameObject _gameMain;
        [SerializeField] private Camera _wheelCamera;
        [SerializeField] private UIButton _btnSpin;
        /// <summary>
        /// Shapes the field-of-view zoom in cameraScale; a curve value of 0 gives the start value
        /// and 1 gives the end value.
        /// </summary>
        [SerializeField] public AnimationCurve animCurve;

        /// <summary>
        /// The live wheel and pin instances. Each is destroyed and replaced whenever the wheel is
        /// built or continued.
        /// </summary>
        private GameObject _wheelObj;
        private GameObject _firingPinObj;

        /// <summary>
        /// Line-data positions of the cloned tiles, in the order they were found.
        /// </summary>
        private Vector3[] bonusButtonTrans = new Vector3[3];
        /// <summary>
        /// Clones of matched reel tiles under _gameMain, destroyed by DeleteBonusBtn once their
        /// tweens finish.
        /// </summary>
        private List<GameObject> bonusGameObject = new List<GameObject>();

        /// <summary>
        /// Payout per multiplier unit, kept so a continued wheel can price a new multiplier.
        /// </summary>
        private int _betUnit;
        private float _miniBGAlpha;

        /// <summary>
        /// Camera position and field of view saved before the zoom and restored by ExitBonusWheel.
        /// </summary>
        Vector3 wheelOldPos;
        float camWheelOldfieldOfView;

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.S10_Wheel;

            Messenger.AddListener<Action>(EventName.CONTINUE_WHEEL_GAME, OnContinueWheelGame);
            Messenger.AddListener(EventName.Exit_Bonus_Wheel, ExitBonusWheel);
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;


            // Integer division, e.g. payout 1000 at multiplier 3 gives 333. A zero multiplier
            // gives 0 instead of dividing.
            _betUnit = _result.Multiplier != 0 ? _result.BonusPayout / _result.Multiplier : 0;

            // Clones from the previous round were already destroyed by DeleteBonusBtn; clearing
            // here starts the new round's list empty.
            bonusGameObject.Clear();

            int count = 0;


            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    // Same window as the free-play scan: items 2–4 of each reel, with line-data
                    // row (2+j)%3 and column i+1.
                    ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
                    reelItem.SetSortingOrder(36);

                    int iTileType = reelItem.GetTileType();
                   
                    if (iTileType == 10)
                    {
                        reelItem.ShowChoice(0.5f, null);
                        List<Vector3> lineData = SlotBase.Inst.ListLineData[(2 + j) % 3];
                        Vector3 temp = lineData[1 + i];
                    

                        if (count < 3)
                        {
                            // The copy starts at 0.6 scale on the tile's position, and
                            // BonusHotweenAnim grows it to 1 while moving it to the centre.
                            GameObject bonusObj = Instantiate(reelItem.gameObject) as GameObject;
                            bonusObj.transform.parent = _gameMain.transform;
                            
                            bonusObj.transform.localPosition = new Vector3(temp.x, temp.y, temp.z);
                            bonusObj.transform.localScale = new Vector3(0.6f, 0.6f, 1);
                            bonusObj.SetActive(true);
                            bonusGameObject.Add(bonusObj);

                            bonusButtonTrans[count++] = temp;
                        }
                        else
                        {
                            // Leaves only the inner loop, so later reels are still scanned and
                            // highlighted.
                            break;
                        }
                    } 
                }
            }

             AnimEventListener.Get(_gameMain).onSlotAnim = slotEnd;
             Messenger.Broadcast(EventName.GAME_MSG_PLAY_SOUND, "StartWheelMiniGame", false);
             // Starts the tile tweens; the wheel itself is built only when the last of them
             // finishes.
             InitBonusWheel();

            return true;
        }

        /// <summary>
        /// Undoes the zoom and plays slotInAnim. After 0.5 s it fades the bottom bar in over 2 s
        /// and re-enables its buttons. After 3 s it broadcasts ach_callback, but only when the
        /// multiplier is at least 500.
        /// </summary>
        private void ExitBonusWheel()
        {
            _wheelCamera.transform.localPosition = wheelOldPos;
            _wheelCamera.fieldOfView = camWheelOldfieldOfView;

            Animation animation = _gameMain.GetComponent<Animation>();
            animation.Play("slotInAnim");

            StartCoroutine(Utilities.DelayAction(0.5f, () =>
            {
                _bottom.SetActive(true);
                TweenAlpha tweenAlpha = _bottom.AddComponent<TweenAlpha>();
                tweenAlpha.from = 0;
                tweenAlpha.to = 1;
                tweenAlpha.duration = 2;
                tweenAlpha.PlayForward();
                

                SlotBase.Inst.EnableBottomBts();


                _bottom.transform.FindChild("MyInfo").gameObject.SetActive(true);
                _bottom.transform.FindChild("uibg").gameObject.SetActive(true);
            }));           
            
            StartCoroutine(Utilities.DelayAction(3, () =>
            {
                if (_result.Multiplier >= 500)
                    Messenger.Broadcast<int, long>("ach_callback", 11, 1);
            }));
        }

       

        /// <summary>
        /// Fades the spin button in, hides the game root and exits, once _gameMain's animation
        /// raises its slot event.
        /// </summary>
        private void slotEnd(GameObject obj)
        {
            HOTweenExt.FadeInByTweenAlpha(_btnSpin.gameObject, 0, 1, 0.1f, 0.01f);
            _gameRoot.SetActive(false);
            ExitMiniGame();
        }

        private void DeleteBonusBtn()
        {
            for (int i = 0; i < bonusGameObject.Count; i++)
            {
                DestroyObject(bonusGameObject[i]);
            }     
            
            bonusGameObject.Clear();
        }

        /// <summary>
        /// The new wheel and pin copy the current instances' local position and scale, so they must
        /// be created before the old ones are destroyed. The new BonusPayout is _betUnit times the
        /// multiplier now in _result and is added to TotalPayout. For example, _betUnit 100 and
        /// multiplier 20 add 2000.
        /// </summary>
        private void OnContinueWheelGame(Action _action )
        {
            GameObject wheelObj = Instantiate(wheelPrefab);
            wheelObj.transform.parent = _gameRoot.transform;
            wheelObj.transform.localPosition = new Vector3(_wheelObj.transform.localPosition.x, _wheelObj.transform.localPosition.y, _wheelObj.transform.localPosition.z);
            wheelObj.transform.localScale = new Vector3(_wheelObj.transform.localScale.x, _wheelObj.transform.localScale.y, _wheelObj.transform.localScale.z);

            GameObject firingPinObj = Instantiate(firePinPrefab);
            firingPinObj.name = "wedge";
            firingPinObj.transform.parent = _gameRoot.transform;
            firingPinObj.transform.localPosition = new Vector3(_firingPinObj.transform.localPosition.x, _firingPinObj.transform.localPosition.y, _firingPinObj.transform.localPosition.z);
            firingPinObj.transform.localScale = new Vector3(_firingPinObj.transform.localScale.x, _firingPinObj.transform.localScale.y, _firingPinObj.transform.localScale.z);

            if (_wheelObj != null)
            {
                DestroyImmediate(_wheelObj);
                _wheelObj = null;
            }

            if (_firingPinObj != null)
            {
                DestroyImmediate(_firingPinObj);
                _firingPinObj = null;
            }

            // The swap into the fields, the payout update and the initialize broadcast run later
            // on Dispatcher.main, not inside this handler.
            Dispatcher.main.dispatchAsync(() =>
            {
                _wheelObj = wheelObj;
                _firingPinObj = firingPinObj;

                _firingPinObj.SetActive(true);
                _wheelObj.SetActive(true);
                _result.BonusPayout = _betUnit * _result.Multiplier;
                _result.TotalPayout += _result.BonusPayout;
                _btnSpin.gameObject.SetActive(true);

                Messenger.Broadcast(EventName.GAME_MSG_WHEEL_INITIALIZE, _result, _nextAction);
            });          
        }

        /// <summary>
        /// Each frame it sets fov = start - (start - end) * curve(elapsed / duration). From 100 to
        /// 40 with a curve value of 0.5, that gives 70. The closing assignment lands exactly on
        /// endScale.
        /// </summary>
        private System.Collections.IEnumerator cameraScale(Camera cam, float startScale,
                                                           float endScale, float duration)
        {
            float startTime = Time.time;
            while (Time.time < startTime + duration)
            {
                float par = (Time.time - startTime) / duration;
                float delta = startScale - endScale;

                cam.fieldOfView = startScale - delta * animCurve.Evaluate(par);
                yield return null;
            }
            cam.fieldOfView = endScale;
        }

        /// <summary>
        /// Called once, from the last tile's tween. It tears down the clones and any old wheel and
        /// pin, then queues a new wheel and pin at the prefabs' own local positions.
        /// </summary>
        private void BonusHoTweenAnimFinishCallback()
        {
            DeleteBonusBtn();

            Animation animation = _gameMain.GetComponent<Animation>();
            animation.Play("slotOutAnim");
          

            SlotBase.Inst.DisEnableBottomBts();


            _bottom.transform.FindChild("MyInfo").gameObject.SetActive(false);
            _bottom.transform.FindChild("uibg").gameObject.SetActive(false);
            _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(false);

            // Enables the spin button state, and shows the game root that hosts the wheel.
            Messenger.Broadcast(EventName.GAME_MSG_BUTTON_STATE_SPIN, true);
            _gameRoot.SetActive(true);

            if (_wheelObj != null)
            {
                DestroyImmediate(_wheelObj);
                _wheelObj = null;
            }

            if (_firingPinObj != null)
            {
                DestroyImmediate(_firingPinObj);
                _firingPinObj = null;
            }

            Dispatcher.main.dispatchAsync(() =>
            {
                _wheelObj = Instantiate(wheelPrefab);
                _wheelObj.transform.parent = _gameRoot.transform;
                _wheelObj.transform.localPosition = new Vector3(wheelPrefab.transform.localPosition.x, wheelPrefab.transform.localPosition.y, wheelPrefab.transform.localPosition.z);

                _firingPinObj = Instantiate(firePinPrefab);
                _firingPinObj.name = "wedge";
                _firingPinObj.transform.parent = _gameRoot.transform;
                _firingPinObj.transform.localPosition = new Vector3(firePinPrefab.transform.localPosition.x, firePinPrefab.transform.localPosition.y, firePinPrefab.transform.localPosition.z);
                _firingPinObj.SetActive(true);
                _wheelObj.SetActive(true);

                // The camera is captured just before the zoom so ExitBonusWheel can put it back;
                // cameraScale changes only the field of view.
                wheelOldPos = _wheelCamera.transform.localPosition;
                camWheelOldfieldOfView = _wheelCamera.fieldOfView;

                StartCoroutine(cameraScale(_wheelCamera, 100.0f, 40.0f, 2.0f));
                Messenger.Broadcast(EventName.GAME_MSG_WHEEL_INITIALIZE, _result, _nextAction);
            });
        }

        /// <summary>
        /// Moves a clone to (0,0,1) at scale 1 over 0.5 s and waits 0.6 s. Only the coroutine for
        /// the last index calls the finish callback, so it runs once per round.
        /// </summary>
        IEnumerator BonusHotweenAnim(Transform tf, int index)
        {
            Vector3 moveTo = new Vector3(0, 0, 1);
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("localPosition", moveTo).Ease(Holoville.HOTween.EaseType.Linear);
            parms.Prop("localScale", new Vector3(1, 1, 1)).Ease(Holoville.HOTween.EaseType.Linear);
            Holoville.HOTween.HOTween.To(tf, 0.5f, parms);
            yield return new WaitForSeconds(0.6f);
            if (index == bonusGameObject.Count - 1)
                BonusHoTweenAnimFinishCallback();
        }

        private void InitBonusWheel()
        {
            for (int i = 0; i < bonusGameObject.Count; ++i)
            {
                StartCoroutine(BonusHotweenAnim(bonusGameObject[i].transform, i));
            }
        }

        /// <summary>
        /// Packs a flat list into rows of two shorts, e.g. [1,2,3,4] gives {{1,2},{3,4}}; an empty
        /// list gives null.
        /// </summary>
        private short[,] getX2Array(List<int> listSrc)
        {
            if (listSrc.Count == 0)
                return null;
            short[,] arr = new short[listSrc.Count / 2, 2];
            if (arr == null)
                return null;

            for (int i = 0, j = 0; j < listSrc.Count; j += 2, i++)
            {
                arr[i, 0] = (short)listSrc[j];
                arr[i, 1] = (short)listSrc[j + 1];
            }

            return arr;
        }
    }

}
