using UnityEngine;
using System;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class FruitFiestaWheelGame : MiniGame {
        private List<GameObject> bonusGameObject = new List<GameObject>();

        [SerializeField]
        private GameObject _bottom;
        [SerializeField]
        private GameObject _gameMain;
        private GameObject _wheelObj;
        private GameObject _firingPinObj;

        [SerializeField]
        private GameObject bonusPrefeb;
        [SerializeField]
        private GameObject wheelPrefab;
        [SerializeField]
        private GameObject firePinPrefab;
        [SerializeField]
        private Camera _wheelCamera;
        [SerializeField]
        private UIButton _btnSpin;

        int _betUnit;

        float _miniBGAlpha;

        [SerializeField]
        public AnimationCurve animCurve;

        Vector3[] bonusButtonTrans = new Vector3[3];

        protected override void Awake()
        {
            base.Awake();

            _resuldId = MiniGameResultId.FruitFiesta_Wheel;
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            ExitMiniGame();

            return true;
        }
    }
}
