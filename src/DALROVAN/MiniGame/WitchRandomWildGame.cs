/*
 * Runs the witch random-wild bonus. Awake finds the effect, render and main cameras under the
 * UIRoot, and the projectRect inside GameMain. OnMiniGameResult decodes each ListData entry into a
 * reel cell and spawns a fly effect for it. The effect flies from the spin button to the cell,
 * plays an optional end effect, and then the cell is turned wild. Only the callback of the last
 * entry also exits the mini game.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using HOTween = Holoville.HOTween.HOTween;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class WitchRandomWildGame : MiniGame 
    {
        [SerializeField]
        GameObject _fxObject;

        [SerializeField]
        GameObject _fxEndObject;

        [SerializeField]
        GameObject _spinButton;

        Transform _fxCameraTran = null;

        Transform _renderCameraTran = null;

        Transform _mainCameraTran = null;

        Transform _projectRectTran = null;

        [SerializeField]
        float _fxScale = 50f;

        protected override void Awake()
        {
            base.Awake();

            this._resuldId = MiniGameResultId.WitchRandomWild;

            UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();

            this._fxCameraTran = uiRoot.transform.FindChild("effectCamera");
            this._renderCameraTran = uiRoot.transform.FindChild("renderCamera");
            this._mainCameraTran = uiRoot.transform.FindChild("mainCamera");
            this._projectRectTran = this._mainCameraTran.transform.FindChild("GameMain/projectRect");
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            RandomWithWild();

            return true;
        }

        void RandomWithWild()
        {
            short[] reelCounts = new short[5] { 3, 4, 5, 4, 3 };

            for (var i = 0; i < _result.ListData.Count; ++i)
            {
                // Each entry packs the row in its high 16 bits and the reel index in its low 16
                // bits. For example, 0x00020003 gives row 2, reel 3.
                int rol = _result.ListData[i] >> 16;
                int col = _result.ListData[i] & 0xffff;

                // Rows count up from the bottom of the visible items. Reel 3 has 4 items, so row 2
                // maps to items[2 + 4 - 2 - 1] = items[3].
                ReelItem reelItem = SlotBase.Inst._reelArray[col].items[2 + reelCounts[col] - rol - 1];

                // The computed cell position becomes the flight target. BonusHotweenAnim reads it
                // back from the object's position before moving it to the start.
                Vector3 vecFlyEndPos = this._fxCameraTran.position - this._renderCameraTran.position + reelItem.transform.position + this._projectRectTran.position;
                GameObject flyPrefab = GameObject.Instantiate(this._fxObject) as GameObject;

                if (flyPrefab != null)
                {
                    flyPrefab.transform.parent = this._fxCameraTran.transform;
                    flyPrefab.transform.position = vecFlyEndPos;

                    // The last entry's callback both sets the wild and exits. Earlier entries only
                    // set their own cell to wild.
                    if(i == _result.ListData.Count - 1)
                        StartCoroutine(BonusHotweenAnim(flyPrefab,() => {
                            reelItem.SetTileType(((int)TILE_TYPE.Wild));
                            ExitMiniGame();
                        }));
                    else
                        StartCoroutine(BonusHotweenAnim(flyPrefab, () => reelItem.SetTileType(((int)TILE_TYPE.Wild))));
                }
            }
        }

        IEnumerator BonusHotweenAnim(GameObject go, Action cb)
        {
            Vector3 moveTo = go.transform.position;

            Vector3[] path = new Vector3[3];
            // The flight starts at the spin button, offset by the effect camera's position.
            path[0] = this._spinButton.transform.position + this._fxCameraTran.transform.position;

            path[2] = moveTo;

            float dist = Vector3.Distance(path[0], path[2]);

            // Raises the path's middle by 5% of the straight distance, so longer flights arc
            // higher.
            path[1] = Vector3.Lerp(path[0], path[2], 0.5f) + Vector3.up * dist * 0.05f;

            go.transform.position = path[0];
            go.SetActive(true);

            iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "path", path,
              "time", 0.8f, "easetype", iTween.EaseType.easeInOutSine));

            // The wait matches the 0.8 s tween, so the end effect spawns where the icon lands.
            yield return new WaitForSeconds(0.8f);

            // Without an end effect prefab, the 0.4 s pause is skipped and the callback runs
            // immediately.
            if (this._fxEndObject != null)
            {
                GameObject fx = GameObject.Instantiate(this._fxEndObject) as GameObject;
                if(fx != null)
                {
                    fx.transform.parent = this._fxCameraTran;
                    fx.transform.position = go.transform.position;
                    fx.SetActive(true);
                }

                yield return new WaitForSeconds(0.4f);
            }

            if (cb != null)
                cb();
        }
    }
}
