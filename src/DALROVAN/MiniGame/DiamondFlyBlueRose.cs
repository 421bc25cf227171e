/*
 * Flies one rose symbol from the reels to a counter. Start loads the stored count from the lobby
 * data into the x/9 label. OnMiniGameResult finds the first reel item of the matching tile type,
 * copies it under the effect camera and starts a coroutine. The coroutine moves the copy along a
 * three-point curve while shrinking it, then spawns an end effect, writes BonusPayout to the label
 * and exits. With no matching item, the round exits at once and returns false.
 */
using System.Collections;
using UnityEngine;
using DALROVAN.Data;
using System.Collections.Generic;

namespace DALROVAN.MiniGame
{
    public class DiamondFlyBlueRose : MiniGame
    {
        [SerializeField]
        private GameObject _pfxRose;
        [SerializeField]
        private GameObject _pfxEnd;
        [SerializeField]
        private GameObject _flyEndPos;
        [SerializeField]
        private UILabel _blueRoseLabel;        
        
        GameObject _bonusGameObject = null;
        Transform _fxCameraTran;
        Transform _renderCameraTran;
        Transform _mainCameraTran;
        Transform _projectRectTran;
        long _nStart = 0;
        
        List<GameObject> _listStars = new List<GameObject>();
        List<Vector3> _listOriginPosition = new List<Vector3>();
        List<Vector3> _listOriginScale = new List<Vector3>();
        
        /// <summary>
        /// Looks up the effect, render and main cameras and projectRect by name under the UIRoot;
        /// the later position math relies on all four.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.Diamond_BonusBlueRose;
            GameManager gm = GameManager.Instance;

            // 위치 찾기..
            UIRoot ui = FindObjectOfType<UIRoot>();
            _fxCameraTran = ui.transform.FindChild("effectCamera");
            _renderCameraTran = ui.transform.FindChild("renderCamera");
            _mainCameraTran = ui.transform.FindChild("mainCamera");
            _projectRectTran = _mainCameraTran.transform.FindChild("GameMain/projectRect");
            
            _listOriginPosition.Clear();
            _listOriginScale.Clear();
        }

        /// <summary>
        /// The persisted Diamond_KB value is read only when the ack exists and negatives are
        /// clamped to 0, so a missing ack shows 0/9.
        /// </summary>
        private void Start()
        {
            // 로비 데이터로 숫자 가져오기..
            if (SlotProtoHandler._getDataAck != null) _nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "Diamond_KB");

            if (_nStart < 0) { _nStart = 0; }
            
            _blueRoseLabel.text = _nStart.ToString() + "/9";
        }

        protected override bool OnMiniGameResult(IMiniGameResult result,System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            ReelItem firstRoseItem = null;
            _bonusGameObject = null;
            // 보너스들 다가져오기
            int[] maxItemArray = new[] { 3, 4, 5, 4, 3 };
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < maxItemArray[i]; j++)
                {
                    ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
                    int itemType = reelItem.GetTileType();
                    // Matches tile type 18, since itemType + 1 == 19; the first hit wins, and both
                    // loops stop through the breaks below.
                    if (itemType + 1 == 19)
                    {
                        firstRoseItem = reelItem;                        
                        // 이펙트 꼬리 카메라부터 나온다
                        Vector3 pos = _fxCameraTran.position - _renderCameraTran.position + reelItem.transform.position + _projectRectTran.position;

                        _bonusGameObject = (GameObject)Instantiate(SlotBase.Inst.ReelItemPrefab);
                        if (_bonusGameObject != null)
                        {
                            _bonusGameObject.SetActive(false);
                            _bonusGameObject.transform.parent = _fxCameraTran.transform;
                            _bonusGameObject.transform.position = new Vector3(pos.x, pos.y, pos.z);
                            // The copy starts hidden at scale 160 and takes the found tile's type,
                            // so it shows the same symbol.
                            _bonusGameObject.transform.localScale = new Vector3(160f, 160f, 1f);

                            // -- 첫번째 블루로즈..
                            _bonusGameObject.GetComponent<ReelItem>().SetTileType(itemType);
                            _bonusGameObject.GetComponent<ReelItem>().SetVisible();
                        }                        
                        break;
                    }
                }
                if (firstRoseItem != null) break;
            }

			// 하나도 없는 것은 어쩔 수 없이 넘겨 줍니다..
			if( firstRoseItem == null )
			{
                // With no match the mini game ends here, and false is returned before any effect
                // starts.
                ExitMiniGame();
                return false;				
			}
			
			_bonusGameObject.SetActive(true);
            // -- 첫번째 블루로즈..
            StartCoroutine( BonusHotweenAnim() );

            return true;
        }
        
        IEnumerator BonusHotweenAnim()
        {
			Transform dest = _flyEndPos.transform;
			// The target is the fly-end position offset by the effect camera position.
			Vector3 moveTo = dest.transform.position + _fxCameraTran.position;

			Vector3[] pathBack = new Vector3[3];
            pathBack[0] = _bonusGameObject.transform.position;
            pathBack[2] = moveTo;
            float dist = Vector3.Distance(pathBack[0], pathBack[2]);
            // The middle point sits 80% of the way along and is lifted by 5% of the distance; a
            // 10-unit flight puts it 8 units along and 0.5 up.
            pathBack[1] = Vector3.Lerp(pathBack[0], pathBack[2], 0.8f) + Vector3.up * dist * 0.05f;

            //moveTo로 이동하는 것..
            iTween.MoveTo(_bonusGameObject, iTween.Hash("position", _bonusGameObject.transform.position, "path", pathBack, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine));
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(80f, 80f, 1f), "time", 0.45f, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(50f, 50f, 1f), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
            // 잠시 wait ...
            yield return new WaitForSeconds( 1 );

            EffectManager.CreateParticle( _pfxEnd, _fxCameraTran.gameObject, moveTo , new Vector3( 50f, 50f, 1f ), false );
            DestroyImmediate( _bonusGameObject );
            _bonusGameObject = null;
            // BonusPayout becomes the shown count, so a value of 4 reads 4/9.
            _blueRoseLabel.text = _result.BonusPayout + "/" + 9;
            
            ExitMiniGame();
        }
    }
}
