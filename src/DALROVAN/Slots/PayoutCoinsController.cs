/*
 * Flies coin sprites from the win label to the balance icon when a bonus payout message arrives.
 * OnBonusPayout resolves the scene objects, picks a coin count from the win-to-bet multiple and
 * starts FlyCoins, which launches one FlyOneCoin coroutine per coin. Each coin plays an aperture
 * effect and follows a curved path with scale pops. The first coin to land starts the icon pulse,
 * the sound and the balance refresh, and the last one stops the pulse.
 */
using UnityEngine;
using System.Collections;

namespace DALROVAN.Slots
{
	public class PayoutCoinsController : MonoBehaviour
	{
		[SerializeField]
		private Transform coinEnd;
		[SerializeField]
		private Transform coinStart;
		[SerializeField]
		private GameObject _myCoinImage;
		[SerializeField]
		private Transform _coinStarPosTrans;
		private Transform _myInfoGO;
		private int _winCoins;
		private GameObject pfxCoinStarPrefab;
		private GameObject pfxCoinAperaturePrefab;
		private GameObject coinPrefab;

		[SerializeField]
		private int bigWinCoins = 10;
		[SerializeField]
		private float endCurve = 0.22f;
		[SerializeField]
		private float _startSize = 0.5f;
		[SerializeField]
		private float endSize = 0.7f;
		[SerializeField]
		private float flyTime = 1.68f;
		[SerializeField]
		private int megaWinCoins = 20;
		[SerializeField]
		private float interval = 0.1f;
		[SerializeField]
		private float midSize = 0.5f;
		[SerializeField]
		private int normalWinCoins = 5;
		[SerializeField]
		private float startCurve = 0.27f;

		private int _totalWinCoin;

		void Awake()
		{
			Messenger.AddListener<int, int>("GAME_MSG_BONUS_PAYOUT_COIN",OnBonusPayout);
		}

		private void OnBonusPayout(int totalWinCoin,int totalBet)
		{
			// Scene lookup and effect loading run only while _myInfoGO is null. If no UIRoot
			// exists yet, it stays null and the lookup is retried on the next payout.
			if(_myInfoGO ==null)
			{
                coinPrefab = Resources.Load<GameObject>("Fx/jinbi");
				pfxCoinStarPrefab = Resources.Load<GameObject>("Fx/CoinStar");
				pfxCoinAperaturePrefab = Resources.Load<GameObject>("Fx/CoinAperture");


				UIRoot ur = GameObject.FindObjectOfType<UIRoot>();
				if (ur != null)
				{
					_myInfoGO = ur.transform.FindChild("mainCamera/Bottom/MyInfo");
					coinEnd =  _myInfoGO.FindChild("CoinImage");
					_myCoinImage = coinEnd.gameObject;
					_coinStarPosTrans = _myInfoGO.FindChild("CoinStarPos");

					coinStart = ur.transform.FindChild("mainCamera/GameMain/WinInfo/WinLabel");
				}
			}

			_totalWinCoin = totalWinCoin;
			_winCoins = normalWinCoins;
			// Integer division truncates: a win of 255 on a bet of 10 gives 25. That value is
			// checked against the mega threshold first, then big, and otherwise the normal count
			// stays.
			long coinMul = totalWinCoin /totalBet;
			if (coinMul >=(SlotBase.Inst.Wins._mega))
				_winCoins = megaWinCoins;
			else if (coinMul >= (SlotBase.Inst.Wins._big))
				_winCoins = bigWinCoins;
			StartCoroutine(FlyCoins(_winCoins));
		}
		public void Send()
		{
			_winCoins = normalWinCoins;
			StartCoroutine(FlyCoins(_winCoins));
		}

		/// <summary>
		/// Starts coins interval seconds apart without waiting for each one to finish, so several
		/// coins are in flight at once.
		/// </summary>
		private IEnumerator FlyCoins(long count)
		{
			for (int i = 1; i <= count; i++)
			{
				StartCoroutine(FlyOneCoin(i));
				yield return GameClock.WaitForSeconds(this, interval);
			}
		}

		public void InitData(Transform startPosTransform, Transform coinImageTransform, GameObject payoutCoinImage)
		{
			this.coinStart = startPosTransform;
			this.coinEnd = coinImageTransform;
			this._myCoinImage = payoutCoinImage;
			this._coinStarPosTrans = startPosTransform;
		}

		private IEnumerator FlyOneCoin(int which)
		{
			if (which == 1)
				Messenger.Broadcast<string,bool>("GAME_MSG_PLAY_SOUND","AppeareCoin",false);
			yield return StartCoroutine (Utilities.PlayEffectCoroutine (coinStart.gameObject, pfxCoinAperaturePrefab));

			GameObject coin = GameObject.Instantiate (coinPrefab) as GameObject;

			// Earlier coins draw above later ones: with 5 coins, coin 1 gets order 5 and coin 5
			// gets order 1.
			coin.GetComponent<Renderer>().sortingOrder =_winCoins+1-which;
			coin.transform.parent = coinStart;
			Vector3 backScale = new Vector3(coin.transform.localScale.x, coin.transform.localScale.y, coin.transform.localScale.z);
			coin.transform.localPosition = Vector3.zero;
			coin.AddComponent<PauseTween>();

			// Path
			Vector3[] path = new Vector3[4];
			path [0] = coinStart.transform.position;
			path [3] = coinEnd.transform.position;
			// The two control points bend the path. A start at (0,0,0) and an end at (0,10,0) give
			// dist 10, path[1] at (2.7,2.7,0) and path[2] at (-2.2,6.8,0).
			float dist = Vector3.Distance(path[0] , path[3]);
			// center
			path [1] = Vector3.Lerp (path [0], path [3], 0.27f) + Vector3.right*dist*startCurve;
			path [2] = Vector3.Lerp (path [0], path [3], 0.68f) + Vector3.left*dist*endCurve;
			iTween.MoveTo (coin, iTween.Hash (
				"path", path,
				"time", flyTime, 
				"easetype", iTween.EaseType.easeInOutSine
			));

			// Scale grows to 1.3x over 0.3s and returns over the next 0.2s. It then shrinks to
			// endSize starting at 11/15 of flyTime, so it ends together with the move.
			iTween.ScaleTo(coin,backScale * 1.3f ,0.3f);
			iTween.ScaleTo(coin,iTween.Hash("scale",backScale,"time",0.2f,"delay",0.3f,"easetype",iTween.EaseType.easeInQuad));
			iTween.ScaleTo(coin,iTween.Hash ("scale",backScale*endSize,"time",flyTime * 4 / 15,"delay",flyTime * 11 / 15,"easetype",iTween.EaseType.easeOutQuad));

			// Wakes 0.1s before the move tween ends, so the arrival steps begin just as the coin
			// lands.
			yield return GameClock.WaitForSeconds(this, flyTime-0.1f);
			coin.GetComponent<Renderer>().sortingOrder =0;
			
			if (which == 1)
			{
				_myCoinImage.GetComponent<PulseScale>().Pulse();
				Messenger.Broadcast<string,bool>("GAME_MSG_PLAY_SOUND","EndFlyCoin",false);
				Dispatcher.main.dispatchAsync(()=>{
					Messenger.Broadcast("REFRESH_MYCASH_ANIMATION");
				});
			}
			else if (which == _winCoins)
			{
				// _winCoins is read when each coin arrives, so the pulse stops when the coin whose
				// number equals the current count lands.
				_myCoinImage.GetComponent<PulseScale>().StopPulse(false);
			}

			yield return StartCoroutine(Utilities.PlayEffectCoroutine(_coinStarPosTrans.gameObject,pfxCoinStarPrefab));
			GameObject.Destroy (coin);
		}
	}
}
