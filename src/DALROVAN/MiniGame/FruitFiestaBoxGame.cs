/*
 * Keeps a saved count of filled boxes. When a spin result arrives, it flies a copy of the first
 * matching reel tile into the box picked by the result multiplier. Awake restores the count and
 * collects the Box1, Box2, ... children, recording each box's original local position and scale.
 * BonusHotweenAnim lights the target box. If that is the last box, every box is tweened toward its
 * parent and reset one by one, and the mini game exits after the last. Otherwise it exits right
 * after the fly-in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class FruitFiestaBoxGame : MiniGame
    {
        [SerializeField]
        private GameObject _pfxBox;
        private GameObject _bonusGameObject;

        /// <summary>
        /// Number of boxes shown as already filled when the scene opens; Awake clamps it to zero or
        /// more.
        /// </summary>
        long _nStart;
        /// <summary>
        /// Boxes in name order, with Box1 at index 0; the two lists below hold each box's original
        /// local position and scale at the same index.
        /// </summary>
        private List<GameObject> _listBoxs = new List<GameObject>();
        private List<Vector3> _listOriginPosition = new List<Vector3>();
        private List<Vector3> _listOriginScale = new List<Vector3>();

        protected override void Awake()
        {
            base.Awake();

            _resuldId = MiniGameResultId.FruitFiesta_Box;

            // Takes the count from the server's persisted JSON data, and falls back to locally
            // stored game data when no such response exists.
            if (SlotProtoHandler._getDataAck != null)
                _nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "FruitFiesta_BoxCount");
            else
                _nStart = DataManager.Instance.GetGameDataLong (DataKeys.BoxC_S1);
            if(_nStart < 0){
                _nStart = 0;
            }


            _listOriginPosition.Clear();
            _listOriginScale.Clear();

            int nIndex = 1;
            // Stops at the first missing BoxN, so numbering must have no gaps; e.g. with
            // Box1..Box5 and _nStart 2, Box1 and Box2 are shown and Box3..Box5 hidden.
            while (true)
            {
                Transform tranBox = _gameRoot.transform.FindChild("Box" + nIndex);
                if (tranBox != null)
                {
                    _listBoxs.Add(tranBox.gameObject);
                    Vector3 vecOriginPosition = new Vector3(tranBox.localPosition.x, tranBox.localPosition.y, tranBox.localPosition.z);
                    _listOriginPosition.Add(vecOriginPosition);
                    Vector3 vecOriginScale = new Vector3(tranBox.localScale.x, tranBox.localScale.y, tranBox.localScale.z);
                    _listOriginScale.Add(vecOriginScale);
                }
                else
                {
                    break;
                }

                if (nIndex <= _nStart)
                {
                    tranBox.gameObject.SetActive(true);
                }
                else
                {
                    tranBox.gameObject.SetActive(false);
                }

                ++nIndex;
            }
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            Messenger.Broadcast<int, long>("ach_callback", 18, 1);

            ReelItem choiceObj = null;
            _bonusGameObject = null;
            // Scans column by column, rows top to bottom (reel items 2..4); the outer condition
            // stops once the inner break has set choiceObj, so only the first match is used.
            for (int x = 0; x < 5 && choiceObj == null; ++x)
            {
                for (int y = 0; y < 3; ++y)
                {
                    ReelItem reelItem = SlotBase.Inst._reelArray[x].items[2 +y];
                    int nTileType = reelItem.GetTileType();

                    // True for tile type 6, the same type given to the flying copy below.
                    if (nTileType + 1 == 7)
                    {
                        choiceObj = reelItem;
                        // Maps row y to a line-data row: y 0, 1, 2 use rows 2, 0, 1; entry 1 + x
                        // is the tile position for column x.
                        List<Vector3> lineData = SlotBase.Inst.ListLineData[(2+y) % 3];
                        Vector3 tilePos = lineData[1 + x];

                        _bonusGameObject = Instantiate(SlotBase.Inst.ReelItemPrefab);
                        if (_bonusGameObject != null)
                        {
                            _bonusGameObject.SetActive(false);
                            _bonusGameObject.transform.parent = SlotBase.Inst.GameRoot.transform.parent.transform;
                            _bonusGameObject.transform.localPosition = new Vector3(tilePos.x, tilePos.y, tilePos.z);
                            _bonusGameObject.transform.localScale = new Vector3(160, 160, 1);
                            _bonusGameObject.GetComponent<ReelItem>().SetTileType(6);
                            _bonusGameObject.GetComponent<ReelItem>().SetVisible ();
                        }
                        break;
                    }
                }
            }

            // With no matching tile there is nothing to animate, so the mini game ends and the
            // result is reported as not handled.
            if (choiceObj == null)
            {
                ExitMiniGame();
                return false;
            }

            choiceObj.ShowChoice();

            StartCoroutine(BonusHotweenAnim());

            return true;
        }


        private IEnumerator BonusHotweenAnim()
        {
            _bonusGameObject.SetActive(true);

            // Expects Multiplier from 1 to the number of boxes; e.g. Multiplier 3 targets Box3.
            Transform target = _listBoxs[_result.Multiplier - 1].transform;
            Vector3 v3 = new Vector3(target.position.x, target.position.y, target.position.z);
            Vector3[] patn = { _bonusGameObject.transform.position, SlotBase.Inst.ListLineData[0][3], v3 };

            patn[1].y = patn[1].y - 1.95f;

            iTween.MoveTo(_bonusGameObject, iTween.Hash("path", patn, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine));
            // The two scale tweens run back to back, growing for 0.45 s and then shrinking for
            // 0.55 s, matching the 1 s move and the wait below.
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(350, 350, 1), "time", 0.45f, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(80, 80, 1), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));

            yield return new WaitForSeconds(1.0f);
            
            if (_pfxBox != null)
                Utilities.PlayEffect(target.gameObject, _pfxBox);
            
            target.gameObject.SetActive(true);

            GameObject.DestroyImmediate(_bonusGameObject);
            _bonusGameObject = null;

            // Filling the last box, e.g. Multiplier 5 with five boxes, runs the collect sequence
            // instead of exiting at once.
            if (_result.Multiplier == _listBoxs.Count)
            {
                    Action endAction = () => StartCoroutine(MoveStarToSpinButton());
                    endAction();
            }
            else
                ExitMiniGame();
        }

        /// <summary>
        /// Starts one tween per box, 0.1 s apart. Each path bends through the parent's x and z at
        /// half height, e.g. box y 2 and parent y 0 give y 1. Completion calls OnTweenToSpinButton
        /// with the index.
        /// </summary>
        IEnumerator MoveStarToSpinButton()
        {
            for (int i = 0; i < _listBoxs.Count; ++i)
            {
                var go = _listBoxs[i];
                yield return new WaitForSeconds(0.1f);
                Vector3[] patnBack = { go.transform.position, go.transform.parent.position, go.transform.parent.position };
                Vector3 vecTmp = new Vector3();
                vecTmp = go.transform.parent.position;
                vecTmp.y = (patnBack[0].y + patnBack[2].y) / 2;
                patnBack[1] = vecTmp;

                iTween.MoveTo(go, iTween.Hash("path", patnBack, "time", 1.1f, "oncomplete", "OnTweenToSpinButton", "oncompletetarget", gameObject, "oncompleteparams", i, "easetype", iTween.EaseType.easeInOutSine));
                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.45f, "easetype", iTween.EaseType.linear));
                iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
            }
        }

        /// <summary>
        /// Restores the transform recorded in Awake and hides the box. Every tween lasts 1.1 s and
        /// they start in order, so the last index finishes last and exits.
        /// </summary>
        private void OnTweenToSpinButton(int index)
        {
            _listBoxs[index].transform.localPosition = _listOriginPosition[index];
            _listBoxs[index].transform.localScale = _listOriginScale[index];
            _listBoxs[index].SetActive(false);
            if (index == _listBoxs.Count - 1)
                ExitMiniGame();
        }

    }
}
