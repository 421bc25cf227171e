/*
 * Free-game mini game. Once the base class accepts a result, it disables the bottom buttons, shows
 * the free-play panels and gives the result's BonusPayout to SlotBase as the free-play count.
 * After 2.5 seconds it shows the free-game effect and exits.
 */
using UnityEngine;
using DALROVAN.Data;
using System;

namespace DALROVAN.MiniGame
{
	public class BonusFreeGame : MiniGame
	{
        [SerializeField]
        private GameObject _fxCamera;
        [SerializeField]
        private GameObject _freeSpinObject;//界面上freespin那一摊儿东西
        [SerializeField]
        private GameObject _bottom;

		protected override void Awake ()
		{
            base.Awake();
			_resuldId = DALROVAN.Data.MiniGameResultId.BonusFreeGame;
		}
        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            // A false return from the base class stops here and leaves the scene untouched.
            if (!base.OnMiniGameResult(result, next))
                return false;
            SlotBase.Inst.DisEnableBottomBts();
            _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
            _freeSpinObject.SetActive(true);
            SlotBase.Inst.SetFreePlay(result.BonusPayout);
            Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);
            //延时2.5奖励
            StartCoroutine(Utilities.DelayAction(2.5f,()=>{
                _fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
                ExitMiniGame();    
            }));
            
            return true;
        }
	}
}
