/*
 * Plays the diamond bonus prize sequence once the base accepts a result. A coroutine spawns a box
 * effect, waits FxMiddleWaitTime, spawns a second effect, waits UILabelWaitTime and then shows a
 * label copy counting the payout up from half. Meanwhile the token label counts down to zero.
 * After four more seconds the token label is cleared, the label copy is destroyed and ExitMiniGame
 * is called.
 */
using System.Collections;
using UnityEngine;
using DALROVAN.Data;
using System.Collections.Generic;
using Holoville.HOTween;

namespace DALROVAN.MiniGame
{
    public class DiamondBonusPrizeGame : MiniGame
    {
        [SerializeField]
        private GameObject _fxCamera;
        public GameObject UILabelPrefeb;
        [SerializeField]
        private GameObject _prefabBox;
        [SerializeField]
        private GameObject FxMiddlePrefeb;
        
        UILabel _blueRoseLabel;
        UILabel _tokenLabel;
        int _blusRoseCount = 0;
        Transform _mainCameraTran;
        
        public Vector3 FxStartScale = new Vector3(100, 100, 1);
        public Vector3 FxMiddleScale = new Vector3(100, 100, 1);

        public Vector3 UILabelPosition = new Vector3(0f, 0f, 0f);

        public float FxMiddleWaitTime = 1; 
        public float UILabelWaitTime = 2;

        /// <summary>
        /// Finds blueRoseLabel and tokenLabel by path under the UIRoot's mainCamera, so that
        /// hierarchy must exist when the component wakes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _resuldId = MiniGameResultId.Diamond_BonusPrize;

            // 위치 찾기..
            UIRoot ui = FindObjectOfType<UIRoot>();
            _mainCameraTran = ui.transform.FindChild("mainCamera");

            _blueRoseLabel = _mainCameraTran.transform.FindChild("GameMain/blueRoseLabel").gameObject.GetComponent<UILabel>();
            _tokenLabel = _mainCameraTran.transform.FindChild("GameMain/tokenLabel").gameObject.GetComponent<UILabel>();
        }

        protected override bool OnMiniGameResult( IMiniGameResult result ,System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            StartCoroutine(CreateBlueRoseEffect( result ));

            return true;
        }

        private IEnumerator CreateBlueRoseEffect( IMiniGameResult result )
        {
            if (_blueRoseLabel != null ) _blueRoseLabel.text = "0/9";

            // 슬롯 3여개면 돔..이펙트로
            EffectManager.CreateParticle(_prefabBox, _fxCamera, new Vector3(-15.65f, -0.02f, 0), FxStartScale, false);

            // 와 빨갛게 변하고 wait..
            yield return new WaitForSeconds(FxMiddleWaitTime);

            // 두번째 출력
            EffectManager.CreateParticle(FxMiddlePrefeb, _fxCamera, Vector3.zero, FxMiddleScale, true);

            // 숫자 튀어나오기까지 wait
            yield return new WaitForSeconds( UILabelWaitTime );

            // UILable 숫자 출력 부분..
            GameObject UILabelGO = (GameObject)Instantiate(UILabelPrefeb);
            UILabel uilabel = UILabelGO.GetComponent< UILabel >();
            
            // Without an effect camera the label copy stays at the scene root, and the local
            // position below becomes a world position.
            if (_fxCamera != null) UILabelGO.transform.parent = _fxCamera.transform;

            UILabelGO.transform.localPosition = UILabelPosition;
            UILabelGO.transform.localScale = Vector3.one;           
            UILabelGO.SetActive(true);

            //여기까지.
            HOTweenExt.TweenLabelNumber(uilabel, (int)(result.TotalPayout * 0.5f), (int)result.TotalPayout, 4, EaseType.EaseOutQuad, "#,##0");
            HOTweenExt.TweenLabelNumber(_tokenLabel, (int)result.TotalPayout, 0, 4 , EaseType.EaseOutQuad, "#,##0");

            // 4초 후에 종료.
            yield return new WaitForSeconds(4f);
            _tokenLabel.text = "0";
            Destroy(UILabelGO);

            ExitMiniGame();
        }
    }
}
