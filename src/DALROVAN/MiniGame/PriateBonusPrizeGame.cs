/*
 * Plays the bonus-prize celebration for a pirate slot result. Start reads the pot and percent
 * values from DataManager. OnMiniGameResult sends an ach_callback message, clears the pot and
 * energy displays after 0.5 s and spawns a box effect. It then starts a gold counter from 0 to
 * TotalPayout at 1.5 s and exits at 7 s after destroying that counter.
 */
using UnityEngine;

namespace DALROVAN.MiniGame
{
    public class PriateBonusPrizeGame : MiniGame
    {
        [SerializeField]
        private GameObject _gameMain;
        [SerializeField]
        private GameObject _fxCamera;
        [SerializeField]
        private GameObject _prefabBox;
        [SerializeField]
        private GameObject _prfabGoldNumber;
        
        [SerializeField]
        private UILabel _labelPrizePot;
        [SerializeField]
        private UILabel _lableEnergyPercent;
        [SerializeField]
        private UISprite _spritePercent;

        private long lPrizePot = 0;
        private long lPercent = 0;
        private GameObject _goldNumber;

        protected override void Awake()
        {
            base.Awake();
            _resuldId = DALROVAN.Data.MiniGameResultId.Pirate_BonusPrize;
        }

        void Start()
        {
            lPrizePot = DALROVAN.Data.DataManager.Instance.GetGameDataLong(DataKeys.Pot_S3);
            // Masks the pot to its low 31 bits, dropping the sign bit and the upper half; a stored
            // 0x100000005 becomes 5.
            lPrizePot &= 0x7FFFFFFF;

            lPercent = DALROVAN.Data.DataManager.Instance.GetGameDataLong(DataKeys.Percent_S3);
        }
       
        protected override bool OnMiniGameResult(DALROVAN.Data.IMiniGameResult result, System.Action next)
        {
            if (!base.OnMiniGameResult(result, next)) return false;

            Messenger.Broadcast<int,long>("ach_callback", 20,1L); 

            StartCoroutine(Utilities.DelayAction(0.5f, () =>
            {
                _labelPrizePot.text = string.Empty;
                _lableEnergyPercent.text = string.Empty;
                _spritePercent.fillAmount = 0;

            }));

            CreateParticle(_fxCamera, _prefabBox);

            StartCoroutine(Utilities.DelayAction(1.5f, () =>
            {
                // The counter is created 1.5 s in, after the displays are cleared at 0.5 s.
                TweenGoldNumber(_fxCamera, _prfabGoldNumber, 0, result.TotalPayout);
            }));

            // Invoked at once, so the 7 s exit timer runs alongside the other timers. The 3.5 s
            // count starting at 1.5 s ends at 5 s, which leaves the final amount on screen for 2
            // s.
            System.Action cb = () =>
            {
                float delayExit = 7.0f;
                StartCoroutine(Utilities.DelayAction(delayExit, () => { Destroy(_goldNumber); ExitMiniGame(); }));
            };

            cb(); 
            return true;
        }
        
        /// <summary>
        /// Creates the counter label centred on the camera at unit scale and keeps it in
        /// _goldNumber, so the exit timer can destroy it.
        /// </summary>
        void TweenGoldNumber(GameObject camera, GameObject prefab, int from, int to)
        {
            GameObject obj = GameObject.Instantiate(prefab) as GameObject;
            _goldNumber = obj;
            UILabel uiLabel = obj.GetComponent<UILabel>();
            obj.transform.parent = camera.transform;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            obj.SetActive(true);
            uiLabel.TweenLabelNumber(from, to, 3.5f);
        }

        /// <summary>
        /// Flies a transform along a three-point iTween path from its position, through the world
        /// origin, to the WinLabel in 0.8 s, shrinking it to 0.6. iTween is asked to call
        /// OnTweenComplete with 0 on this object when the move ends.
        /// </summary>
        void MoveCoinToWInLabel(Transform startPosTran)
        {
            Vector3[] vector = new Vector3[3];
            Transform endPos = _gameMain.transform.FindChild("WinInfo/WinLabel");

            vector[0] = startPosTran.position;
            vector[2] = endPos.position;

            vector[1] = new Vector3(0f, 0f, 0f);

            iTween.MoveTo(startPosTran.gameObject, iTween.Hash("path", vector, "time", 0.8f, "oncomplete", "OnTweenComplete", "oncompletetarget", this.gameObject, "oncompleteparams", 0, "easetype", iTween.EaseType.easeInOutSine));
            iTween.ScaleTo(startPosTran.gameObject, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 1.0f), "time", 0.8f, "easetype", iTween.EaseType.linear));
        }

        void OnTweenComplete(int index)
        {
        }

        /// <summary>
        /// Keeps the instance inactive until it is parented, centred and scaled by 150, so it
        /// becomes active with its final transform.
        /// </summary>
        void CreateParticle(GameObject camera, GameObject prefab)
        {
            GameObject obj = GameObject.Instantiate(prefab) as GameObject;
            obj.SetActive(false);
            obj.transform.parent = camera.transform;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localScale = new Vector3(150, 150, 150);
            obj.SetActive(true);
        }
    }
}
