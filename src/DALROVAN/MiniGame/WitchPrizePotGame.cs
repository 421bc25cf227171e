/*
 * Runs the witch prize-pot bonus. Awake finds the effect, render and main cameras under the
 * UIRoot, and the projectRect inside GameMain. Start fills the progress bar from the saved S9
 * percent. OnMiniGameResult spawns one fly effect for each reel that shows the qualifying tile.
 * Each effect travels to the progress bar thumb and is destroyed. The last one sets the bar from
 * the result's total payout and exits after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class WitchPrizePotGame : MiniGame 
    {
        [SerializeField]
        UISlider _progressBarUISlider;

        /// <summary>
        /// Percent value, 0..100, mapped onto the progress bar.
        /// </summary>
        public int nPrizePot = 0;

        [SerializeField]
        GameObject _fxObject;

        Transform _fxCameraTran = null;

        Transform _renderCameraTran = null;

        Transform _mainCameraTran = null;

        Transform _projectRectTran = null;

        /// <summary>
        /// Saved percent, read from the server's persist data when available and from local game
        /// data otherwise.
        /// </summary>
        int _lData = 0;

        private List<GameObject> _itemGOs = new List<GameObject>();

        private float during = 0.5f;

        [SerializeField]
        float _fxScale = 50f;

        protected override void Awake()
        {
            base.Awake();

            this._resuldId = MiniGameResultId.Witch_PrizePot;

            GameManager gm = GameManager.Instance;

            UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();

            // Awake needs a UIRoot with these named children. The projectRect is found through the
            // main camera.
            this._fxCameraTran = uiRoot.transform.FindChild("effectCamera");            
            this._renderCameraTran = uiRoot.transform.FindChild("renderCamera");
            this._mainCameraTran = uiRoot.transform.FindChild("mainCamera");
            this._projectRectTran = this._mainCameraTran.transform.FindChild("GameMain/projectRect");
        }

        // Use this for initialization
        void Start()
        {
            nPrizePot = 0;

            // The persist data's "s9_Percent" value takes precedence over the local Percent_S9
            // entry.
            if (SlotProtoHandler._getDataAck != null)
                _lData = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "s9_Percent");
            else
                _lData = (int)DataManager.Instance.GetGameDataLong(DataKeys.Percent_S9);

            if (_lData > 0)
                nPrizePot = _lData;
            // Clears the sign bit. The value is only taken from positive data, so a zero or
            // negative saved value leaves it at 0.
            nPrizePot = nPrizePot & int.MaxValue;
            // Percent maps to slider value: a value of 45 gives 0.45.
            if (nPrizePot > 0)
                this._progressBarUISlider.value = nPrizePot / 100f;
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            GetIconGameObject();
            FlyIcon();

            return true;
        }

         private void GetIconGameObject()
        { 
            // Number of visible items on each of the five reels. Visible items start at index 2 of
            // each reel's items.
            short[] reelCounts = new short[5] { 3, 4, 5, 4, 3 };
            for (int nIdx = 0; nIdx < 5; nIdx++)
            {
                for (int nViewIdx = 0; nViewIdx < reelCounts[nIdx]; nViewIdx++)
                {
                    ReelItem item = SlotBase.Inst._reelArray[nIdx].items[(2 + nViewIdx)];
                    int nTileType = item.GetTileType();

                    // The break after the first match spawns at most one effect per reel, so five
                    // at most.
                    if (nTileType + 1 == 11)
                    {
                        // Converts the item's render-camera position into effect-camera space by
                        // adding the camera offset, then adds the projectRect position.
                        Vector3 vecFlyEndPos = this._fxCameraTran.position - this._renderCameraTran.position + item.transform.position + this._projectRectTran.position;
                        GameObject flyPrefab = GameObject.Instantiate(this._fxObject) as GameObject;

                        if (flyPrefab != null)
                        {
                            flyPrefab.transform.parent = this._fxCameraTran.transform;
                            flyPrefab.transform.position = vecFlyEndPos;

                            this._itemGOs.Add(flyPrefab);
                        }

                        break;
                    }
                }
            }

            // With no matching reel, the game exits. FlyIcon then finds an empty list and starts
            // nothing.
            if(this._itemGOs.Count == 0)
            {
                ExitMiniGame();
                return;
            }
        }

        void FlyIcon()
        {           
            for (int i = 0; i < this._itemGOs.Count; ++i)
            {
                bool lastItem = false;
                if(i == _itemGOs.Count - 1)
                    lastItem = true;

                // Only the coroutine for the last spawned effect runs EndAnimCallback.
                StartCoroutine(BonusHotweenAnim(this._itemGOs[i], lastItem));
            }
        }

        IEnumerator BonusHotweenAnim(GameObject go, bool lastItem)
        {
            float randTime = UnityEngine.Random.Range(0.6f, 0.8f);
            Transform dest = this._progressBarUISlider.transform.FindChild("Thumb").transform;
            // The thumb position is offset by the effect camera's position, matching the effect
            // objects parented under that camera.
            Vector3 moveTo = dest.transform.position + this._fxCameraTran.position;

            go.SetActive(true);

            Vector3[] path = new Vector3[3];
            path[0] = go.transform.position;
            path[2] = moveTo;

            float dist = Vector3.Distance(path[0], path[2]);

            // The path bows upward by 5% of its length: a 10-unit flight rises 0.5 units above the
            // midpoint.
            path[1] = Vector3.Lerp(path[0], path[2], 0.5f) + Vector3.up * dist * 0.05f;

            iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "path", path,
              "time", randTime, "easetype", iTween.EaseType.easeInOutSine));

             // The fixed 1.5 s wait exceeds the longest random flight time of 0.8 s, so each
             // effect reaches the thumb before it is destroyed.
             yield return new WaitForSeconds(1.5f);

            GameObject.Destroy(go);

            if (lastItem)
                EndAnimCallback();//Add progress percent
        }

        private void EndAnimCallback()
        {
            this._itemGOs.Clear();

            // The total payout is read as a percent; for example, a total of 60 sets the bar to
            // 0.6. A zero or negative total leaves the bar as it is.
            if (_result.TotalPayout > 0)
                this._progressBarUISlider.value = _result.TotalPayout / 100f;

            StartCoroutine(Utilities.DelayAction(during, () => ExitMiniGame()));
        }
    }
}
