/*
 * Runs a star-collecting bonus that shows saved progress and adds one star per bonus. On Awake it
 * reads the saved star count, from the server ack's persisted data when present and otherwise from
 * local game data. It collects the children Star1, Star2, and so on, recording each star's
 * position and scale, and shows the first stars up to that count. When a bonus result arrives, it
 * finds the first bonus tile on the visible reels and flies a copy of it to the star slot given by
 * TotalPayout, then reveals that star. On the fifth star, every star flies to the spin button and
 * is reset and hidden, and the game exits when the fifth one lands; otherwise it exits at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;
using DALROVAN.MiniGame;

namespace DALROVAN.MiniGame
{
	public class CandyMagicBonusStarGame : MiniGame
    {
        [SerializeField] private GameObject _spinButton;
        [SerializeField] private GameObject _pfxStar;
        private GameObject _bonusGameObject = null;
        private int _nStart = 0;
        private List<GameObject> _listStars = new List<GameObject>();
        private List<Vector3> _listOriginPosition = new List<Vector3>();
        private List<Vector3> _listOriginScale = new List<Vector3>();

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.CandyMagic_BonusStar;
            if (SlotProtoHandler._getDataAck != null)
                _nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "bonusStar");
            else
                _nStart = (int)DataManager.Instance.GetGameDataLong(DataKeys.StarCount_S4);
            // A negative stored count is treated as no stars.
            if (_nStart < 0)
                _nStart = 0;

            _listOriginPosition.Clear();
            _listOriginScale.Clear();
            // Names are numbered from 1, and the scan stops at the first missing name, so a gap in
            // the numbering ends the list.
            int i = 1;
            while (true)
            {
                Transform child = _gameRoot.transform.FindChild("Star" + i);
                if (child != null)
                {
                    _listStars.Add(child.gameObject);
                    Vector3 vector3 = new Vector3(child.localPosition.x, child.localPosition.y, child.localPosition.z);
                    _listOriginPosition.Add(vector3);
                    Vector3 originScale = new Vector3(child.localScale.x, child.localScale.y, child.localScale.z);
                    _listOriginScale.Add(originScale);
                }
                else
                {
                    break;
                }
                // Only stars 1 to _nStart are switched on here; the others keep the active state
                // they have in the scene.
                if (i <= _nStart)
                    child.gameObject.SetActive(true);
                i++;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            ReelItem item = null;
            _bonusGameObject = null;

            // Scans 5 reels by 3 visible rows, using items 2 to 4. The inner break plus the item
            // check in the outer condition stop at the first bonus tile in reel order.
            for (int outIndex = 0; outIndex < 5 && item == null; ++outIndex)
            {
                for (int startIndex = 0; startIndex < 3; ++startIndex)
                {
                    ReelItem r = SlotBase.Inst._reelArray[outIndex].items[2 + startIndex];
                    int tileType = r.GetTileType();
                    // Matches tile type 10, the same type given to the flying copy below.
                    if (tileType + 1 == 11)
                    {
                        item = r;
                        // Maps visible items 2, 3 and 4 to line-data rows 2, 0 and 1, and column 1
                        // + reel index gives the cell's local position.
                        List<Vector3> listLineData = SlotBase.Inst.ListLineData[(2 + startIndex) % 3];
                        Vector3 pos = listLineData[1 + outIndex];
                        _bonusGameObject = GameObject.Instantiate(SlotBase.Inst.ReelItemPrefab) as GameObject;
                        if (_bonusGameObject != null)
                        {
                            _bonusGameObject.SetActive(false);
                            _bonusGameObject.transform.parent = SlotBase.Inst.GameRoot.transform.parent.transform;
                            _bonusGameObject.transform.localPosition = new Vector3(pos.x, pos.y, pos.z); 
                            _bonusGameObject.transform.localScale = new Vector3(160f, 160f, 1f);
                            _bonusGameObject.GetComponent<ReelItem>().SetTileType(10);
                            _bonusGameObject.GetComponent<ReelItem>().SetVisible();
                        }
                        break;
                    }
                }
            }
            // With no bonus tile on screen the game ends right away and reports that it did not
            // run.
            if (null == item) { ExitMiniGame(); return false; }
            item.ShowChoice(0.5f, null);

            StartCoroutine(BonusHotweenAnim());

            Messenger.Broadcast<int, long>("ach_callback", 14, 1);

            return true;
        }

        IEnumerator BonusHotweenAnim()
        {
            _bonusGameObject.SetActive(true);

            // TotalPayout is the 1-based number of the star being earned, so it must be between 1
            // and the number of stars found.
            Transform tf = _listStars[_result.TotalPayout - 1].transform;
            Vector3 moveTo = new Vector3(tf.position.x, tf.position.y, tf.position.z);
            // The copy travels from its reel cell through a point just below line-data row 0,
            // column 3, and on to the star's world position.
            Vector3[] path = new Vector3[] { _bonusGameObject.transform.position, SlotBase.Inst.ListLineData[0][3] - new Vector3(0f, 1.95f, 0f),moveTo };
            iTween.MoveTo(_bonusGameObject, iTween.Hash("path", path, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));

            // Grows over the first 0.45 s and then shrinks over the remaining 0.55 s, so both
            // scale tweens together match the 1 s move.
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(350f, 350f, 1f), "time", 0.45f, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(80f, 80f, 1f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));

            // Waits for the flight to finish before showing the star and destroying the copy.
            yield return new WaitForSeconds(1f);
            Utilities.PlayEffect(tf.gameObject, _pfxStar,true,1f,default(Nullable<Vector3>),true);
            tf.gameObject.SetActive(true);
            UnityEngine.Object.DestroyImmediate(_bonusGameObject);
            _bonusGameObject = null;

            if (5 == _result.TotalPayout)
            {
                // The lambda is run immediately and only starts the return animation.
                Action endAction = () =>
                {
                    StartCoroutine(MoveStarToSpinButton());
                };
                endAction();
            }
            else
            {
                ExitMiniGame();
            }
        }

        IEnumerator MoveStarToSpinButton()
        {
            int index = 0;
            // Launches each star 0.1 s after the previous one.
            while (index < _listStars.Count)
            {
                GameObject item = _listStars[index];
                yield return new WaitForSeconds(0.1f);
                Vector3[] pathBack = new Vector3[] { item.transform.position, SlotBase.Inst.ListLineData[0][3] - new Vector3(0f, 1.55f, 0f), _spinButton.transform.position };
                // When each path ends, iTween sends OnTweenToSpinButton to this object with the
                // star's index.
                iTween.MoveTo(item, iTween.Hash("path", pathBack, "time", 1.1f, "oncomplete", "OnTweenToSpinButton", "oncompletetarget", this.gameObject, "oncompleteparams", index, "easetype", iTween.EaseType.easeInOutSine));
                iTween.ScaleTo(item, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.45f, "easetype", iTween.EaseType.linear));
                iTween.ScaleTo(item, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
                ++index;
            }
        }

        /// <summary>
        /// Puts the star back at its recorded local position and scale and hides it, so the row
        /// starts empty again; the arrival of index 4 (the fifth star) ends the game.
        /// </summary>
        void OnTweenToSpinButton(int index)
        {
            _listStars[index].transform.localPosition = _listOriginPosition[index];
            _listStars[index].transform.localScale = _listOriginScale[index];
            _listStars[index].SetActive(false);
            if (index == 4)
            {
                ExitMiniGame();
            }
        }
    }
}
