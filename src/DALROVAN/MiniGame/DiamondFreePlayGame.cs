/*
 * Starts diamond free spins. Awake collects the game root's children Box1, Box2 and so on, storing
 * each one's local position and scale. OnMiniGameResult starts a coroutine that sends each box
 * along a path to the spin button at 0.1 s intervals. iTween reports each arrival to
 * OnTweenToSpinButton, which resets and hides that box. The last arrival resets the red rose
 * label, passes BonusPayout to OnFreePlay, and exits 2 s later.
 */
using System.Collections;
using UnityEngine;
using DALROVAN.Data;
using System.Collections.Generic;

namespace DALROVAN.MiniGame
{
    public class DiamondFreePlayGame : MiniGame
    {
        [SerializeField]
        private GameObject _fxCamera;
        [SerializeField]
        private GameObject _freeSpinObject;
        [SerializeField]
        private GameObject _bottom;
        [SerializeField]
        private GameObject _spinButton;
        [SerializeField]
        private UILabel _redRoseLabel;

        List<GameObject> _listStars = new List<GameObject>();
        List<Vector3> _listOriginPosition = new List<Vector3>();
        List<Vector3> _listOriginScale = new List<Vector3>();
        
        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.Diamond_FreePlay;

            // 다이아몬드 미니 게임 셋팅부분에서 위치 찾음..
            int i = 1;
            while (true)
            {
                Transform tf = _gameRoot.transform.FindChild("Box" + i);
                if (tf != null)
                {
                    _listStars.Add(tf.gameObject);
                    // Position and scale are stored by index, so OnTweenToSpinButton can restore
                    // each box after its flight.
                    Vector3 origin = new Vector3(tf.localPosition.x, tf.localPosition.y, tf.localPosition.z);
                    _listOriginPosition.Add(origin);

                    Vector3 scaleOrigin = new Vector3(tf.localScale.x, tf.localScale.y, tf.localScale.z);
                    _listOriginScale.Add(scaleOrigin);
                }
                else
                {
                    break;
                }
                i++;
            }
        }

        protected override bool OnMiniGameResult( IMiniGameResult result,System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            // 각각 애니매이션 후 스핀버튼으로 가도록.. 이동..
            StartCoroutine(MoveStarToSpinButton());

            return true;
        }
        
        IEnumerator MoveStarToSpinButton()
        {
            Transform dest = _spinButton.transform;

            for (int i = 0; i < _listStars.Count; ++i)
            {
                GameObject go = _listStars[i];
                // Each box waits 0.1 s before launching, so five boxes launch at 0.1, 0.2, 0.3,
                // 0.4 and 0.5 s.
                yield return new WaitForSeconds(0.1f);
                Vector3[] pathBack = new Vector3[3];
                pathBack[0] = go.transform.position;
                pathBack[2] = _spinButton.transform.position;
                // The middle path point is the world origin, so every flight bends through it.
                pathBack[1] = Vector3.zero;

                // When the 1.1 s move ends, iTween calls OnTweenToSpinButton on this object with
                // the box index. All moves share one duration, so the last index launched is also
                // the last to arrive.
                iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "path", pathBack, "time", 1.1f, "oncomplete", "OnTweenToSpinButton", "oncompletetarget", gameObject, "oncompleteparams", i, "easetype", iTween.EaseType.easeInOutSine));
                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.45f, "easetype", iTween.EaseType.linear));
                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));

            }           
        }
        
        /// <summary>
        /// Called by iTween once per box; only index Count-1 runs the free-play switch.
        /// </summary>
        void OnTweenToSpinButton( int index )
        {
            // 원위치로 보내기..
            _listStars[index].transform.localPosition = _listOriginPosition[index];
            _listStars[index].transform.localScale = _listOriginScale[index];
            _listStars[index].SetActive(false);
            
            // 끝난 이후.. 
            if (index == _listStars.Count - 1)
            {
                _redRoseLabel.text = "0/5";

                System.Action slotFun = () =>
                {
                    // Locks the bottom buttons and shows the free-play result panel and the
                    // free-spin object before passing BonusPayout to OnFreePlay and then calling
                    // SetFreePlay(0).
                    SlotBase.Inst.DisEnableBottomBts();
                    _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
                    _freeSpinObject.SetActive(true);
                    // 프리스핀 오프 시키기 위한 함수.
                    SlotBase.Inst.OnFreePlay(_result.BonusPayout);
                    // 프리 게임 초기화
                    SlotBase.Inst.SetFreePlay(0);

                    Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);
                    
                    // The FxFreeGame effect is shown, and the mini game exits, 2 s after the
                    // switch.
                    StartCoroutine(Utilities.DelayAction(2.0f, () => {
                        _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive( true );
                        ExitMiniGame();
                    }));
                };

                // 바로 시작.. 체크..
                slotFun();
            }
        }
    }
}
