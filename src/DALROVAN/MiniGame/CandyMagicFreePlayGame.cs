/*
 * Switches the slot machine into free play when a free-play result arrives. It disables the bottom
 * buttons, shows the free-play result panel and the free-spin object, and calls SetFreePlay(0). It
 * also broadcasts the more-bonus effect message. After 2.5 s it turns on the FxFreeGame effect
 * under the effects camera and exits.
 */
using UnityEngine;
using System;
using DALROVAN.Data;
using DALROVAN.MiniGame;

namespace DALROVAN.MiniGame
{
	public class CandyMagicFreePlayGame : MiniGame
    {
        [SerializeField]
        private GameObject _fxCamera;

        [SerializeField]
        private GameObject _freeSpinObject;

        [SerializeField]
        private GameObject _bottom;

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.CandyMagic_FreePlay;
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;

            Action fullScreenAction = () =>
            {
                SlotBase.Inst.DisEnableBottomBts();
                _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
                _freeSpinObject.SetActive(true);
                SlotBase.Inst.SetFreePlay(0);
                Messenger.Broadcast("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);
                StartCoroutine(Utilities.DelayAction(2.5f, () =>
                {
                    _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
                    ExitMiniGame();
                }));
            };
            // The lambda runs at once, so the whole setup happens inside OnMiniGameResult, and
            // only the effect and exit wait 2.5 s.
            fullScreenAction();
            return true;
        }
    }
}
