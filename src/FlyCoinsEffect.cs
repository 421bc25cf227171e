/*
 * Plays a coin-collect effect. Coins fly one by one from a start transform to a target, and the
 * cash label then counts up to the user's current chip total. Instance loads the three effect
 * prefabs and gets the shared object from GameSingleton. FlyChipsTo stores the start, target,
 * label and old cash value in fields that the coin coroutines read. The coroutines start one coin
 * every interval, and each coin flashes at the start, flies an arc, flashes at the target and is
 * destroyed. The first coin to land pulses the target and updates the label, and the last one
 * stops the pulse.
 */
using UnityEngine;
using System.Collections;

public class FlyCoinsEffect : MonoBehaviour
{
	// chips
	private float _startSize = 0.3f;
	private float midSize = 0.45f;
	private float endSize = 0.7f;
	private float flyTime = 1.68f;
	private float interval = 0.1f;
	private int normalWinCoins = 5;
	static GameObject coinPrefab;
	static GameObject pfxCoinStarPrefab;
	static GameObject pfxCoinAperaturePrefab;
	static GameObject parentGO;
	private GameObject _myCoinImage;
	private UILabel _myCashLabel;
	private Transform _coinStarPos, _coinEndPos;
	private int _coinsCount;
	private int _lastMyCash;

	private float f1 =0.03f;
	private float f2 =0.1f;

	static private FlyCoinsEffect _ins = null;

	static public FlyCoinsEffect Instance()
	{
		if (null != _ins)
			return _ins;

		coinPrefab = Resources.Load<GameObject>("Fx/jinbi");
		pfxCoinStarPrefab = Resources.Load<GameObject>("Fx/CoinStar_dt");
		pfxCoinAperaturePrefab = Resources.Load<GameObject>("Fx/CoinAperture");

		_ins = (FlyCoinsEffect)GameSingleton.GetInstance("FlyCoinsEffect");

		return _ins;
	}
	
	public void FlyChipsTo(int lastCoin, Transform from, Transform to, UILabel label, int coinsCount = 5)
	{
		// The effect camera object becomes the parent of every coin, so it must exist under "UI
		// Root".
		parentGO = GameObject.Find("UI Root/effectCamera");

		_coinStarPos = from;
		_coinEndPos = to;
		_myCashLabel = label;
		_lastMyCash = lastCoin;
		_myCoinImage = _coinEndPos.gameObject;
		_coinsCount = coinsCount;
		StartCoroutine(FlyCoins(coinsCount));		
	}
	/// <summary>
	/// This overload leaves the start, target and parent from the last call in place, so the first
	/// overload must have run before it.
	/// </summary>
	public void FlyChipsTo(int lastCoin, UILabel label, int coinsCount = 5)
	{
		_myCashLabel = label;
		_lastMyCash = lastCoin;
		_coinsCount = coinsCount;
		StartCoroutine(FlyCoins(coinsCount));		
	}
	
	// flying chips technology with tween
	IEnumerator FlyCoins(int count)
	{	
		// Coins are started 0.1 s apart and fly at the same time; this loop does not wait for any
		// of them to land.
		for (int i = 1; i <= count; i++) {
			StartCoroutine(FlyOneCoin(i));
			yield return GameClock.WaitForSeconds(this, interval);
		}
	}
	
	IEnumerator FlyOneCoin(int which)
	{
		if (which == 1) {
			Messenger.Broadcast<string>("GAME_MSG_PLAY_WHEEL_GAME_SOUND", "AppeareCoin");
		}
		// star flash first
		yield return StartCoroutine(Utilities.PlayEffectCoroutine(_coinStarPos.gameObject, pfxCoinAperaturePrefab, false, 0.5f));
		
		// chips
		GameObject coin = (GameObject)Instantiate(coinPrefab);
		coin.transform.parent = parentGO.transform;
		// Earlier coins draw on top: with 5 coins, coin 1 gets order 55 and coin 5 gets 51.
		coin.GetComponent<Renderer>().sortingOrder = 50 + (_coinsCount + 1) - which;
		Vector3 backScale = new Vector3(0.3f, 0.3f, 0.3f);
		coin.transform.localPosition = Vector3.zero;
		coin.transform.localScale = backScale;
		coin.AddComponent<PauseTween>();
		Vector3[] path = new Vector3[4];
		path[0] = _coinStarPos.position;
		path[3] = _coinEndPos.position;
		float distance = Vector3.Distance(path[0], path[3]);
		// Two raised midpoints, at 37% and 70% of the way, give the arc; the raise is 3% and 10%
		// of the start-to-target distance.
		path[1] = Vector3.Lerp(path[0], path[3], 0.37f) + Vector3.up * distance * f1;
		path[2] = Vector3.Lerp(path[0], path[3], 0.7f) + Vector3.up * distance * f2;
		
		iTween.MoveTo(coin, iTween.Hash(
			"path", path,
			"time", flyTime,
			"easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(coin, backScale, 0.3f);
		iTween.ScaleTo(coin, iTween.Hash(
			"scale", backScale,
			"time", 0.2f,
			"delay", 0.3f,
			"easetype", iTween.EaseType.easeInQuad));
		// Shrinks to 0.7 of the 0.3 scale in the last 4/15 of the flight: with flyTime 1.68 s, it
		// starts at 1.232 s and lasts 0.448 s.
		iTween.ScaleTo(coin, iTween.Hash(
			"scale", backScale * endSize, 
			"time", flyTime * 4.0f / 15.0f,
			"delay", flyTime * 11.0f / 15.0f,
			"easetype", iTween.EaseType.easeOutQuad));
		
		// Waiting 0.1 s less than the flight lets the landing actions run just before the move
		// ends.
		yield return GameClock.WaitForSeconds(this, flyTime - 0.1f);
		coin.GetComponent<Renderer>().sortingOrder = 0;
		// my chip label
		if(which == 1) {
			// The target object must carry a PulseScale component.
			_myCoinImage.GetComponent<PulseScale>().Pulse();
			Messenger.Broadcast<string>("GAME_MSG_PLAY_WHEEL_GAME_SOUND", "EndFlyCoin");
			TweenMyChip();
		} else if (which == _coinsCount) {
			_myCoinImage.GetComponent<PulseScale>().StopPulse(false);
		}
		
		// target star flash after coin reaches
		yield return StartCoroutine(Utilities.PlayEffectCoroutine(_coinEndPos.gameObject, pfxCoinStarPrefab, false));
		
		// destroy coin
		Destroy(coin);
	}

	/// <summary>
	/// The label is first set to the final total and then tweened from the old cash value; the
	/// total is cast to int for the tween.
	/// </summary>
	public void TweenMyChip()
	{
		long currentAmount = DataStoreAgent.Instance().getUserChip();

		_myCashLabel.text = currentAmount.ToString("#,##0");
		_myCashLabel.TweenLabelNumber(_lastMyCash, (int)currentAmount, 0.2f, Holoville.HOTween.EaseType.EaseOutQuad,"#,##0");
	}
}
