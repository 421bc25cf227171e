/*
 * Shows a prize pot and an energy percentage for a pirate mini-game, and animates both as results
 * arrive. Start loads the two values from the server acknowledgement's persistData when there is
 * one, and otherwise from locally stored game data. It then writes them to the labels and the fill
 * sprite. OnMiniGameResult adds any payout to the pot, passes an energy animation to whichever
 * listener handles REFRESH_MYENERGY_ANIMATION, and then leaves the mini-game.
 */
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
    public class PriatePrizePotGame : MiniGame
    {
        [SerializeField]
        private GameObject _gameMain;
        [SerializeField]
        private UILabel _labelPrizePot;
        [SerializeField]
        private UILabel _lableEnergyPercent;
        [SerializeField]
        private UISprite _spritePercent;

        public long lPrizePot;
        public long lPercent;

        protected override void Awake()
        {
            base.Awake();

            _resuldId = MiniGameResultId.Pirate_PrizePot;

            GameManager manager = GameManager.Instance;
        }

        // Use this for initialization
        void Start()
        {
            lPrizePot = 0;
            if (SlotProtoHandler._getDataAck != null)
            {
                lPrizePot = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "pot");
                lPercent   = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "percent");
            }
            else
            {
                long lOldHoard = DataManager.Instance.GetGameDataLong(DataKeys.Pot_S3);
                // A negative stored pot is ignored, so the pot stays at 0.
                if (lOldHoard >= 0)
                    lPrizePot = lOldHoard;

                lPercent = DataManager.Instance.GetGameDataLong(DataKeys.Percent_S3);
            }

            // Keeps only the low 31 bits, so the pot is non-negative and fits the int casts used
            // by the label tween.
            lPrizePot &= 0x7fffffff;
            if (lPrizePot > 0)
                _labelPrizePot.text = lPrizePot.ToString("#,##0");
            else
                _labelPrizePot.text = "0";


            if( lPercent > 0)
               _lableEnergyPercent.text = lPercent.ToString() + "%";
            else
               _lableEnergyPercent.text = "0%";

            // Percent maps to fill linearly: 45 gives 0.45.
            _spritePercent.fillAmount = lPercent / 100.0f;
         }


        protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
        {
            // When the base class rejects the result, nothing is animated and false is returned.
            if (!base.OnMiniGameResult(result, next))
                return false;                      

            if (result.TotalPayout > 0)
            {
                lPrizePot += result.TotalPayout;
                // Counts the label up from the old pot to the new one over half a second.
                HOTweenExt.TweenLabelNumber(_labelPrizePot, (int)(lPrizePot - result.TotalPayout), (int)lPrizePot, 0.5f, Holoville.HOTween.EaseType.Linear, "#,##0");                
            }
            if (result.Multiplier > 0)
            {
                // Runs only when a listener invokes it, and lPercent keeps its old value until
                // then.
                System.Action sFullStar = ()=>{
                    HOTweenExt.TweenLabelNumber(_lableEnergyPercent, (int)lPercent, result.BonusPayout, 0.5f, Holoville.HOTween.EaseType.Linear, "0'%'");
                    // The fill tween takes percent times ten, so going from 45% to 60% tweens 450
                    // to 600.
                    int iT = (int)lPercent*10;
                    int iN = result.BonusPayout*10;
                    HOTweenExt.TweenFillAmount(_spritePercent, iT, iN, 0.5f, Holoville.HOTween.EaseType.EaseOutQuad);
                    lPercent =   result.BonusPayout;  
                 };
                Messenger.Broadcast<System.Action>("REFRESH_MYENERGY_ANIMATION", sFullStar);
                Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "FoundFish", false);
            }

            System.Action showTip = () =>{
                float delay = 0.0f;

                // A bonus of 100 or more resets pot and percent and delays the exit by 2 seconds;
                // otherwise the exit is scheduled with no delay.
                if( result.BonusPayout >= 100)//maxValue
                {
                    lPrizePot = 0;
                    lPercent  = 0;
                    delay = 2.0f;
                }

                StartCoroutine(Utilities.DelayAction(delay, () => ExitMiniGame()));
            };
            showTip();

            return true;
        }


    }
}
