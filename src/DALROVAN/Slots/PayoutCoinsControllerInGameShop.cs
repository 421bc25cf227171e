/*
 * Plays the same coin flight as the payout controller for a fixed normalWinCoins count, started
 * only through Send, with effect prefabs set in the inspector. Coins start from this object's own
 * transform unless InitStartPos or InitData redirect them. Each coin's arrival drives the icon
 * pulse, the sounds and the balance refresh.
 */
using UnityEngine;
using System.Collections;

namespace DALROVAN.Slots {


	public class PayoutCoinsControllerInGameShop : MonoBehaviour
	{
		[SerializeField]
		private Transform coinEnd;
		[SerializeField]
		private GameObject coinPrefab;
		[SerializeField]
		private Transform coinStart;
		[SerializeField]
		private GameObject pfxCoinStarPrefab;
		[SerializeField]
		private GameObject pfxCoinAperaturePrefab;
		
		[SerializeField]
		private GameObject _myCoinImage;
		[SerializeField]
		private Transform _coinStarPosTrans;
		private int _winCoins;

		[SerializeField]
		private float endCurve = 0.22f;
		[SerializeField]
		private float endSize = 0.7f;
		[SerializeField]
		private float flyTime = 1.68f;
		[SerializeField]
		private float interval = 0.1f;
		[SerializeField]
		private int normalWinCoins = 5;
		[SerializeField]
		private float startCurve = 0.27f;

		private void Start(){
			// Replaces any inspector start with this object. A start passed to InitStartPos or
			// InitData before Start runs is therefore overwritten.
			coinStart = this.transform;
		}

		public void Send()
		{
			_winCoins = normalWinCoins;
			StartCoroutine(FlyCoins(_winCoins));
		}
		
		private IEnumerator FlyCoins(long count)
		{
			for (int i = 1; i <= count; i++)
			{
				StartCoroutine(FlyOneCoin(i));
				yield return GameClock.WaitForSeconds(this, interval);
			}
		}

		/// <summary>
		/// Swaps the start point and returns the previous one, which can be passed back later to
		/// restore it.
		/// </summary>
		public Transform InitStartPos(Transform startPosTransform){
			Transform oldPos = this.coinStart;
			this.coinStart = startPosTransform;
			return oldPos;
		}

		/// <summary>
		/// Uses the start transform as the star effect anchor as well, so arrival stars play at the
		/// start point and not at the icon.
		/// </summary>
		public void InitData(Transform startPosTransform, Transform coinImageTransform, GameObject payoutCoinImage)
		{
			this.coinStart = startPosTransform;
			this.coinEnd = coinImageTransform;
			this._myCoinImage = payoutCoinImage;
			this._coinStarPosTrans = startPosTransform;
		}

		IEnumerator DelayAction(float dTime,System.Action callback)
		{
			yield return new WaitForSeconds (dTime);
			callback ();
		}

		private IEnumerator FlyOneCoin(int which)
		{
			if (which == 1)
				Messenger.Broadcast<string,bool>("GAME_MSG_PLAY_SOUND","AppeareCoin",false);
			yield return StartCoroutine (Utilities.PlayEffectCoroutine (coinStart.gameObject, pfxCoinAperaturePrefab));
			
			GameObject coin = GameObject.Instantiate (coinPrefab) as GameObject;

			// Order counts down from the coin total, which keeps earlier coins above later ones
			// until each lands and drops to zero.
			coin.GetComponent<Renderer>().sortingOrder =_winCoins+1-which;
			coin.transform.parent = coinStart;
			Vector3 backScale = new Vector3(coin.transform.localScale.x, coin.transform.localScale.y, coin.transform.localScale.z);
			coin.transform.localPosition = Vector3.zero;
			coin.AddComponent<PauseTween>();
			
			// Path
			Vector3[] path = new Vector3[4];
			path [0] = coinStart.transform.position;
			path [3] = coinEnd.transform.position;
			// The control points sit at 27% and 68% of the way. They are pushed right by
			// startCurve and left by endCurve, each times the distance, which gives an S-shaped
			// path.
			float dist = Vector3.Distance(path[0] , path[3]);
			
			// center
			path [1] = Vector3.Lerp (path [0], path [3], 0.27f) + Vector3.right*dist*startCurve;
			path [2] = Vector3.Lerp (path [0], path [3], 0.68f) + Vector3.left*dist*endCurve;
			iTween.MoveTo (coin, iTween.Hash (
				"path", path,
				"time", flyTime, 
				"easetype", iTween.EaseType.easeInOutSine
			));
			
			// The three scale tweens overlap in time: a 0.5s pop at launch, then a shrink over the
			// last 4/15 of flyTime.
			iTween.ScaleTo(coin,backScale * 1.3f ,0.3f);
			iTween.ScaleTo(coin,iTween.Hash("scale",backScale,"time",0.2f,"delay",0.3f,"easetype",iTween.EaseType.easeInQuad));
			iTween.ScaleTo(coin,iTween.Hash ("scale",backScale*endSize,"time",flyTime * 4 / 15,"delay",flyTime * 11 / 15,"easetype",iTween.EaseType.easeOutQuad));
			
			yield return GameClock.WaitForSeconds(this, flyTime-0.1f);
			coin.GetComponent<Renderer>().sortingOrder =0;
			
			// Only the first coin to arrive starts the pulse and the balance refresh. Later coins
			// land on an icon that is already pulsing.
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
				_myCoinImage.GetComponent<PulseScale>().StopPulse(false);
			}
			
			yield return StartCoroutine(Utilities.PlayEffectCoroutine(_coinStarPosTrans.gameObject,pfxCoinStarPrefab));
			GameObject.Destroy (coin);
		}
		
	}

}
