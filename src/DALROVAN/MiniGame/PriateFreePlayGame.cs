/*
 * Starts free play from FreePlay_S1 tiles on the visible reels. OnMiniGameResult highlights every
 * matching tile, spawns a hidden icon at each tile's line position and picks a sound by the count.
 * InitBonusAnimation then reveals the icons 0.3 s apart and sends each on a curved 1 s path to
 * _freeSpinObject. When the last icon arrives, OnTweenToSpinButton removes the icons, shows the
 * free-play panel, calls SetFreePlay(0) and exits 2 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DALROVAN.MiniGame
{

    public class PriateFreePlayGame : MiniGame
    {
        [SerializeField]
        private GameObject _fxCamera;
        [SerializeField]
        private GameObject _freeSpinObject;
        [SerializeField]
        private GameObject _bottom;

        public GameObject _bonusPrefeb;

        protected override void Awake()
        {
            base.Awake();
            _resuldId = DALROVAN.Data.MiniGameResultId.Pirate_FreePlay;
        }
        

        protected override bool OnMiniGameResult(DALROVAN.Data.IMiniGameResult result, System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            #region 播放对应音频
            // Counts matched tiles for the sound choice below: more than three plays one clip, and
            // any other count plays the other.
            int num = 0;
            #endregion

            // Scans columns 0 to 4 and reel slots 2 to 4, mapping row j to line data (2 + j) % 3;
            // every match gets an icon, with no cap.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ReelItem item = SlotBase.Inst._reelArray[i].items[2 + j];
                    int type = item.GetTileType();
                    if (type == (int)eSlotTile.FreePlay_S1)
                    {
                        item.ShowChoice(0.5f);

                        List<Vector3> listLine = SlotBase.Inst.ListLineData[(2 + j) % 3];
                        Vector3 vc = listLine[1 + i];

                        #region 播放对应音频
                        ++num;
                        #endregion

                        GameObject now = GameObject.Instantiate(_bonusPrefeb) as GameObject;
                        now.transform.parent = _gameRoot.transform.parent.transform;
                        now.transform.localPosition = new Vector3(vc.x, vc.y, vc.z);
                        now.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                        // Icons start hidden and are shown one at a time by BonusHotweenAnim.
                        now.SetActive(false);

                        _listReelItems.Add(now);
                    }
                }
            }

            #region 播放对应音频
            if (num > 3) Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "MoreThan3Parrot", false);
            else Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Exact3Parrot", false);
            #endregion

            StartCoroutine(InitBonusAnimation());
            return true;
        }

        /// <summary>
        /// Waits 0.3 s before each icon, so three icons start at 0.3, 0.6 and 0.9 s. Every flight
        /// lasts 1 s, so the last icon started is the last to finish.
        /// </summary>
        IEnumerator InitBonusAnimation()
        {
            for (int i = 0; i < _listReelItems.Count; i++)
            {
                if (_listReelItems[i] != null)
                {
                    yield return new WaitForSeconds(0.3f);
                    BonusHotweenAnim(_listReelItems[i].transform , i );
                }
            }
        }

        void BonusHotweenAnim(Transform tf , int index)
        {
            Vector3[] vector = new Vector3[3];

            GameObject go = tf.gameObject;
            go.SetActive(true);

            vector[0] = go.transform.position;
            vector[2] = _freeSpinObject.transform.position;

            // The control point sits 70% of the way along and is raised by 5% of the distance,
            // which bends the path upward. From (0,0,0) to (10,0,0), it is (7,0.5,0).
            float num = Vector3.Distance(vector[0], vector[2]);
            vector[1] = Vector3.Lerp(vector[0], vector[2], 0.7f) + Vector3.up * num * 0.05f;

            iTween.MoveTo(go, iTween.Hash("path", vector, "time", 1.0f, "oncomplete", "OnTweenToSpinButton", "oncompletetarget", this.gameObject, "oncompleteparams", index, "easetype", iTween.EaseType.easeInOutSine));
            // Two scale tweens run: to 0.6 in 0.55 s, then from 0.4 s to 0.3 in 0.45 s. The icon
            // ends small at 0.85 s, before the 1 s move ends.
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 1.0f), "time", 0.55f, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(0.3f, 0.3f, 1.0f), "time", 0.45f, "delay", 0.40f, "easetype", iTween.EaseType.easeOutCubic));
        }

        /// <summary>
        /// iTween calls this with the icon's index on arrival. Each icon hides as it lands, and
        /// only the last index triggers the finale.
        /// </summary>
        void OnTweenToSpinButton(int index)
        {
            _listReelItems[index].SetActive(false);
            if(index == _listReelItems.Count - 1 )
            {
                DisposeAllListReelItems();

                System.Action cb = () =>
                {
                    SlotBase.Inst.DisEnableBottomBts();
                    _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
                    _freeSpinObject.SetActive(true);

                    SlotBase.Inst.SetFreePlay(0);

                    Messenger.Broadcast<int,int , bool>("GAME_MSG_MORE_BONUS_EFFECT" , 0 , 0 , false );

                    // The free-game effect and the exit wait 2 s after the panel and free spin
                    // object appear.
                    StartCoroutine(Utilities.DelayAction(2.0f, () =>
                    {
                        _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);

                        //exit game 
                        ExitMiniGame();
                    }));
                };

                cb(); 
            }
        }
    }
}
