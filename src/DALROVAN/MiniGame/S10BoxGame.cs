/*
 * Runs the S10 box bonus: Awake collects the Box1, Box2, … children of the game root, saves each
 * one's local position and scale, and shows as many boxes as the stored box count.
 * OnMiniGameResult looks for a qualifying tile on the visible reel rows and clones it as a flying
 * icon, or exits at once if none is found. BonusHotweenAnim flies that icon into the box chosen by
 * the result multiplier. If that box is the last one, MoveStarToSpinButton sends every box to its
 * parent's position. OnTweenToSpinButton then resets each box and ends the game after the last
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class S10BoxGame : MiniGame
    {        
        /// <summary>
        /// Effect prefab played on the destination box when the icon lands; it is skipped when
        /// unassigned.
        /// </summary>
        [SerializeField]
        GameObject _pfxBox;

        private GameObject _bonusGameObject = null;

        /// <summary>
        /// Boxes in name order: index i holds "Box(i+1)". This list and the two lists below share
        /// the same indices.
        /// </summary>
        private List<GameObject> _listBoxs = new List<GameObject>();

        /// <summary>
        /// Local positions captured in Awake, so OnTweenToSpinButton can put each box back after
        /// its fly-off.
        /// </summary>
        private List<Vector3> _listOriginPosition = new List<Vector3>();

        private List<Vector3> _listOriginScale = new List<Vector3>();

        protected override void Awake()
        {
            base.Awake();

            this._resuldId = MiniGameResultId.S10_Box;

            GameManager gm = GameManager.Instance;

            // A negative stored count is treated as zero, so no box starts visible.
            int nDrawCount = (int)DataManager.Instance.GetGameDataLong("s10_BoxCount");
            if (nDrawCount < 0)
                nDrawCount = 0;

            //set orginalPosition for close animation
            _listOriginPosition.Clear();
            _listOriginScale.Clear();
            // Box names are 1-based and the search stops at the first missing number. With
            // Box1..Box5 present, the loop runs five times and ends on the sixth lookup.
            int nIdx = 1;
            while (true)
            {
                Transform t = _gameRoot.transform.FindChild("Box" + nIdx);
                if (t != null)
                {
                    _listBoxs.Add(t.gameObject);

                    var opos = new Vector3(t.localPosition.x, t.localPosition.y, t.localPosition.z);
                    _listOriginPosition.Add(opos);

                    var oposs = new Vector3(t.localScale.x, t.localScale.y, t.localScale.z);
                    _listOriginScale.Add(oposs);
                }
                else
                    break;

                // Boxes up to the stored count start active. For example, a count of 2 with five
                // boxes leaves Box1 and Box2 visible and Box3..Box5 hidden.
                if (nIdx <= nDrawCount)
                    t.gameObject.SetActive(true);
                else
                    t.gameObject.SetActive(false);
                nIdx++;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            Messenger.Broadcast<int, long>("ach_callback", (int)AchManager.ACH_COUNT.SUMM_S10_EXCUTE_MINIGAMES, 1);

            ReelItem bonusItem = null;
            this._bonusGameObject = null;
            // Scans reels 0..4 and item slots 2..4 of each reel. The inner break plus the outer
            // `bonusItem == null` condition stop the scan at the first match.
            for (int _nRealIdx = 0; _nRealIdx < 5 && bonusItem == null; _nRealIdx++)
            {
                for (int _nTile = 0; _nTile < 3; _nTile++)
                {
                    ReelItem item = SlotBase.Inst._reelArray[_nRealIdx].items[(2 + _nTile)];
                    int _nTileType = item.GetTileType();
                    if (_nTileType + 1 == 7)
                    {
                        bonusItem = item;
                        // Line data rows are rotated against item slots: slot offset 0 uses row 2,
                        // offset 1 uses row 0, and offset 2 uses row 1. Within a row, entry 1+reel
                        // gives the reel's column position.
                        List<Vector3> pyl = SlotBase.Inst.ListLineData[(2 + _nTile) % 3];
                        Vector3 py = pyl[(1 + _nRealIdx)];

                        this._bonusGameObject = GameObject.Instantiate(SlotBase.Inst.ReelItemPrefab) as GameObject;
                        if (_bonusGameObject != null)
                        {
                            _bonusGameObject.SetActive(false);
                            _bonusGameObject.transform.parent = SlotBase.Inst.GameRoot.transform.parent;
                            _bonusGameObject.transform.localPosition = new Vector3(py.x, py.y, py.z);
                            // The clone starts hidden at scale 160 and is shown only when
                            // BonusHotweenAnim begins.
                            _bonusGameObject.transform.localScale = new Vector3(160f, 160f, 1f);
                            _bonusGameObject.GetComponent<ReelItem>().SetTileType(((int)TILE_TYPE.BONUS_1));
                            _bonusGameObject.GetComponent<ReelItem>().SetVisible();
                        }
                        break;
                    }
                }
            }

            // With no qualifying tile there is nothing to fly, so the game exits and reports
            // false.
            if (bonusItem == null)
            {
                ExitMiniGame();
                return false;
            }

            bonusItem.ShowChoice(0.5f);

            StartCoroutine(BonusHotweenAnim());
            return true;
        }

        IEnumerator BonusHotweenAnim()
        {
            _bonusGameObject.SetActive(true);
           
            // Multiplier is used as a 1-based box index: a multiplier of 3 targets Box3, stored at
            // list index 2.
            Transform dest = _listBoxs[_result.Multiplier - 1].transform;
            Vector3 moveTo = new Vector3(dest.position.x, dest.position.y, dest.position.z);

            Vector3[] path = new Vector3[3];
            path[0] = this._bonusGameObject.transform.position;
            path[2] = moveTo;
            // The path bends through entry 3 of line row 0, moved 1.95 units down.
            path[1] = SlotBase.Inst.ListLineData[0][3];
            path[1].y -= 1.95f;

            iTween.MoveTo(_bonusGameObject, iTween.Hash("path", path,
                 "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine));
                       
            //semi scale
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(350.0f, 350.0f, 1.0f), "time", 0.45f, "easetype", iTween.EaseType.linear));
            // The grow phase (0.45 s) and the delayed shrink phase (0.55 s) add up to the 1.0 s
            // move and the 1.0 s wait below, so the icon lands at its final scale.
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(80.0f, 80.0f, 1.0f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
            yield return new WaitForSeconds(1.0f);

            //Set Box On table and play fx
            if (this._pfxBox != null)
                Utilities.PlayEffect(dest.gameObject, _pfxBox, true);
            dest.gameObject.SetActive(true);

            // The clone is destroyed only after the box has been shown, so the flown icon is
            // swapped for the box in the same frame.
            GameObject.DestroyImmediate(this._bonusGameObject);
            this._bonusGameObject = null;

            //if last index, then excute hotween more
            if (_result.Multiplier == _listBoxs.Count)
            {
                // A multiplier equal to the box count means the icon filled the last box, so all
                // boxes fly off before the game exits.
                Action endAction = (() => StartCoroutine(this.MoveStarToSpinButton()));
                endAction();
            }
            else
                ExitMiniGame();
        }

        IEnumerator MoveStarToSpinButton()
        {
            for (int i = 0; i < this._listBoxs.Count; ++i)
            {
                GameObject go = this._listBoxs[i];

                // Starts each box 0.1 s after the previous one, giving a staggered sequence.
                yield return new WaitForSeconds(0.1f);

                Vector3[] pathBack = new Vector3[3];
                pathBack[0] = go.transform.position;
                pathBack[2] = go.transform.parent.position;

                Vector3 vecTmp = default(Vector3);
                vecTmp = go.transform.parent.position;
                // The middle point sits above the parent at the height halfway between the box and
                // its parent.
                vecTmp.y = (pathBack[0].y + pathBack[2].y) / 2;

                pathBack[1] = vecTmp;

                // Each tween passes its box index to OnTweenToSpinButton. All moves last 1.1 s and
                // start in order, so the last index completes last.
                iTween.MoveTo(go, iTween.Hash("path", pathBack,
                "time", 1.1f, "oncomplete", "OnTweenToSpinButton", "oncompletetarget", this.gameObject, "oncompleteparams", i, "easetype", iTween.EaseType.easeInOutSine));

                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.45f, "easetype", iTween.EaseType.linear));
                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
            }
        }

        /// <summary>
        /// Restores the saved local position and scale, then hides the box. This lets the next run
        /// start from the Awake layout.
        /// </summary>
        void OnTweenToSpinButton(int index)
        {
            this._listBoxs[index].transform.localPosition = this._listOriginPosition[index];
            this._listBoxs[index].transform.localScale = this._listOriginScale[index];
            this._listBoxs[index].SetActive(false);

            // Only the last box's completion ends the game, after all earlier boxes have been
            // reset.
            if (index == this._listBoxs.Count - 1)
                ExitMiniGame();
        }
    }
}
