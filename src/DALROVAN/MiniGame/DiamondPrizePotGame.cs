/*
 * Shows the diamond prize pot. Start loads the stored Diamond_KBPOT value into the label. Each
 * accepted result with a positive TotalPayout sets the pot to TotalPayout plus BonusPayout and
 * counts the label up from BonusPayout over 0.5 s. The round exits after that same delay.
 */
using UnityEngine;
using DALROVAN.Data;
using System;
using Holoville.HOTween;

namespace DALROVAN.MiniGame
{
    public class DiamondPrizePotGame : MiniGame
    {
        [SerializeField]
        private UILabel _labelPrizePot;
       
        public long lPrizePot;
        long lData;
        float during = 0.5f;

        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.Diamond_PrizePot;
        }

        void Start()
        {
            //슬롯프로토에서 다이아몬드 복주머니 값을 가져옴
            if( SlotProtoHandler._getDataAck != null ) lData = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "Diamond_KBPOT");

            if (lData >= 0) lPrizePot = lData;
            else lPrizePot = 0;
            
            // Keeps only the low 31 bits so the value fits a non-negative int; for example,
            // 0x80000005 becomes 5.
            lPrizePot &= 0x7fffffff;

            _labelPrizePot.text = String.Empty;
            if (lPrizePot > 0) _labelPrizePot.text = lPrizePot.ToString("#,##0");
            else _labelPrizePot.text = "0";
        }

        protected override bool OnMiniGameResult( IMiniGameResult result,System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            if (result.TotalPayout > 0)
            {
                // 나온 금액을..더해줌
                lPrizePot = result.TotalPayout + result.BonusPayout;
                // Both ends are cast to int; BonusPayout 100 with TotalPayout 900 counts from 100
                // to 1000.
                HOTweenExt.TweenLabelNumber(_labelPrizePot, (int)result.BonusPayout, (int)lPrizePot, during, EaseType.Linear, "#,##0");
            }
            // The exit waits for the tween length whether or not a payout occurred.
            StartCoroutine(Utilities.DelayAction( during, () => ExitMiniGame()));
            
            return true;
        }
    }
}
