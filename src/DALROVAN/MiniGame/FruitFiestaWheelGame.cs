/*
 * Runs the wheel bonus by handing the result to other listeners over Messenger and reacting to
 * their continue and exit messages. OnMiniGameResult works out a payout per multiple, shows the
 * wheel and sends the initialize message. Each continue message rebuilds the payout from that unit
 * and initializes again. The exit message hides the wheel and ends the mini game.
 */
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

            Messenger.AddListener<Action>("CONTINUE_WHEEL_GAME", OnContinueWheelGame);
            Messenger.AddListener("Exit_Bonus_Wheel", ExitBonusWheel);
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            // Integer division gives the payout per multiple, e.g. BonusPayout 500 and Multiplier
            // 5 give 100; a Multiplier of 0 gives 0 instead of dividing.
            _betUnit = _result.Multiplier != 0 ? _result.BonusPayout / _result.Multiplier : 0;
            SlotBase.Inst.DisEnableBottomBts();
            _gameRoot.SetActive(true);
            // The wheel is created for the first result only and reused afterwards.
            if (_wheelObj == null)
            {
                _wheelObj = Instantiate(wheelPrefab);
                _wheelObj.transform.parent = _gameRoot.transform;
            }
            _wheelObj.SetActive(true);
            Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
            // DragWheel spins to the multiple; WheelGameResult offers back (Exit_Bonus_Wheel) or continue.
            Messenger.Broadcast<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", _result, _nextAction);

            return true;
        }

        private void OnContinueWheelGame(Action action)
        {
            // Applies the current Multiplier to the saved unit, e.g. unit 100 and Multiplier 3
            // give 300, which is then added to the running total.
            _result.BonusPayout = _betUnit * _result.Multiplier;
            _result.TotalPayout += _result.BonusPayout;
            Messenger.Broadcast<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", _result, _nextAction);
        }

        private void ExitBonusWheel()
        {
            _gameRoot.SetActive(false);
            SlotBase.Inst.EnableBottomBts();
            ExitMiniGame();
        }
    }
}
