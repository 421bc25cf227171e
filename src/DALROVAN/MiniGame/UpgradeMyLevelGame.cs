/*
 * Level-up mini game. When the base class accepts a result, it shows the new level and coin
 * reward, picks one reward panel, plays effects and sound, and closes itself after three seconds.
 * Closing credits TotalPayout to the user's chips, broadcasts the cash and experience animations
 * and exits the mini game. It reads the _result kept by the base class.
 */
using UnityEngine;
using DALROVAN.Data;
using System;

namespace DALROVAN.MiniGame
{
    public class UpgradeMyLevelGame : MiniGame
    {
        [SerializeField]
        public UILabel _labelLevel;
        [SerializeField]
        public UILabel _labelBonusCoin;
        [SerializeField]
        public UILabel _labelBetUnit;
        [SerializeField]
        public UILabel _labelAutoTimes;
        [SerializeField]
        private GameObject _coinsRoot;
        [SerializeField]
        private GameObject _betUnitRoot;
        [SerializeField]
        private GameObject _autoRoot;
        [SerializeField]
        private GameObject _continueButton;
        [SerializeField]
        private GameObject _fxPolychromePrefab;
        [SerializeField]
        private GameObject _pfxCoinStarPrefab;
        
        
        private GameObject bigWinCheer;
        private GameObject apreture;
        protected override void Awake()
        {
            base.Awake();
            _resuldId = DALROVAN.Data.MiniGameResultId.UpgradeLevel;
            // Loaded once and passed to PlayEffect on each level-up.
            bigWinCheer = Resources.Load("Vfx/lihua_paizi", typeof(GameObject)) as GameObject;
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
        {
            if (!base.OnMiniGameResult(result, next))
                return false;
            ShowUpgradeLevel(result);
            return true;
        }

        public void ShowUpgradeLevel(IMiniGameResult result)
        {
            // The result's Multiplier serves as the level number for the label and for both
            // analytics calls.
            _labelLevel.text = result.Multiplier.ToString();
            _labelBonusCoin.text = result.TotalPayout.ToString("#,##0");
            Umeng.GA.SetUserLevel(result.Multiplier);
            Umeng.GA.FinishLevel(_labelLevel.text);
            Utilities.PlayEffect(_gameRoot, bigWinCheer, false, 20);
            Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "MegaWin", false);
            // Only one reward panel is shown, chosen in priority order: the auto-times panel when
            // ListData[4] is above zero, else the bet-unit panel when ListData[3] is above zero,
            // else the coins panel.
            if (result.ListData [4] > 0) {
                _labelAutoTimes.text = result.ListData [4].ToString ();
                _autoRoot.SetActive (true);
                _betUnitRoot.SetActive (false);
                _coinsRoot.SetActive (false);
            } else if (result.ListData [3] > 0) {
                _labelBetUnit.text = result.ListData [3].ToString ();
                _betUnitRoot.SetActive (true);
                _autoRoot.SetActive (false);
                _coinsRoot.SetActive (false);
            } else {
                _coinsRoot.SetActive (true);
                _betUnitRoot.SetActive (false);
                _autoRoot.SetActive (false);
            }
            // An effect left from an earlier level-up is destroyed first so that only one exists.
            if(apreture!=null)
                GameObject.DestroyObject(apreture);
            apreture = GameObject.Instantiate(_fxPolychromePrefab) as GameObject;

            if (apreture != null)
            {
                // Child renderers get sorting order 50 so the effect draws above renderers with a
                // lower order.
                for (int i = 0; i < apreture.transform.childCount; i++)
                {
                    var childTramsform = apreture.transform.GetChild(i);
                    var childRenderer = childTramsform.GetComponent<Renderer>();
                    if (childRenderer != null)
                    {
                        childRenderer.sortingOrder = 50;
                    }
                }
                // Placed 210 units up under _gameRoot, turned -90 degrees about X and shrunk to
                // one hundredth of its prefab scale.
                apreture.transform.parent = _gameRoot.transform;
                apreture.transform.localPosition = new Vector3(0, 210, 0);
                apreture.transform.Rotate(new Vector3(-90f, 0, 0));
                apreture.transform.localScale = apreture.transform.localScale * 0.01f;
            }
            if (apreture != null)
                apreture.SetActive(true);
            _gameRoot.SetActive(true);
            var coinTransform = this.transform.FindChild("UpgradLevelRoot/free/CoinImage");
            StartCoroutine(Utilities.PlayEffectCoroutine(coinTransform.gameObject, _pfxCoinStarPrefab, false, 1));

            // The close path runs by itself after 3 seconds; onContinueButtonClick does not use
            // its argument.
            StartCoroutine(Utilities.DelayAction(3f,()=>onContinueButtonClick(gameObject)));

        }
        void onContinueButtonClick(GameObject btn)
        {
            // Sends 2 and the level to the ach_callback listeners before the delayed close. The
            // zero-second delay defers the rest to a coroutine.
            Messenger.Broadcast<int, long>("ach_callback", 2, _result.Multiplier);
            StartCoroutine(Utilities.DelayAction(0f, () =>
            {
                _gameRoot.SetActive(false);
                // Coins are credited only here, on close, so the amount shown earlier is not in
                // the chip count until then.
                DataManager.Instance.ModifyUserChip(_result.TotalPayout, null);
                Messenger.Broadcast<long>("PLUS_MYCASH_ANIMATION", _result.TotalPayout);
                if (apreture != null)
                {
                    GameObject.DestroyObject(apreture);
                    apreture = null;
                }
                Messenger.Broadcast<bool>("REFRESH_MYEXP_ANIMATION", true);
                ExitMiniGame();
            }));
            
        }
    }
}
