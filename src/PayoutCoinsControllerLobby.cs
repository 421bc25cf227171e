/*
 * Animates a burst of coins flying from a start transform to an end transform, then updates a chip
 * count label. SendFreeChips and FlyChipsTo both start FlyCoins, which launches one FlyOneCoin
 * coroutine per coin, spaced by interval. Each coin reads coinStart, coinEnd, _coinStarPos and
 * _winCoins when it runs, so these shared fields must be set before the flight, and a new call
 * during a flight redirects later coins. Only the first coin plays the sounds and triggers the
 * label update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PayoutCoinsControllerLobby : MonoBehaviour
{
    private UnityEngine.Transform coinEnd;
    [SerializeField]
    private GameObject coinPrefab;
    [SerializeField]
    private UnityEngine.Transform coinStart;
    [SerializeField]
    private GameObject pfxCoinStarPrefab;
    [SerializeField]
    private GameObject pfxCoinAperaturePrefab;
    private UILabel _myCashLabel;
    private UnityEngine.Transform _coinStarPos;
    private int _winCoins;
    private int _lastMyCash;
    

    [SerializeField]
    private float _startSize = 0.5f;
    [SerializeField]
    private float endSize = 0.7f;
    [SerializeField]
    private float flyTime = 1.68f;
    [SerializeField]
    private float interval = 0.1f;
    [SerializeField]
    private float midSize = 0.5f;
    [SerializeField]
    private int normalWinCoins = 5;
    private readonly Vector3 backScale = new Vector3(320f, 320f, 320f);

    private void Start()
    {
        // In the Lobby scene, the end target and star-effect position come from the scene
        // controller. Elsewhere they stay unset until FlyChipsTo supplies them.
        if (string.Equals(Application.loadedLevelName, "Lobby"))
        {
            coinEnd = LobbySceneCtrl.Instance().CoinImage;
            _coinStarPos = LobbySceneCtrl.Instance()._CoinStarPos;
        }

    }

    public void SendFreeChips()
    {
        _winCoins = normalWinCoins;
        base.StartCoroutine(FlyCoins(_winCoins));

    }

	/// <summary>
	/// lastCoin is the count the label tweens up from. label must be set here for TweenMyChip to
	/// work outside the Lobby scene.
	/// </summary>
	public void FlyChipsTo(int lastCoin, Transform from, Transform to, UILabel label)
	{
		_coinStarPos = from;
		coinStart = from;
		coinEnd = to;
		_myCashLabel = label;
		_lastMyCash = lastCoin;
		_winCoins = normalWinCoins;
		base.StartCoroutine(FlyCoins(_winCoins));
	}

    private IEnumerator FlyCoins(long count)
    {
        // With the defaults of 5 coins and 0.1 s spacing, the coins start at 0, 0.1, 0.2, 0.3 and
        // 0.4 s.
        for (var i = 1; i <= count; i++)
        {
            base.StartCoroutine(FlyOneCoin(i));
            yield return GameClock.WaitForSeconds(this, interval);
        }
    }

    private IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    private IEnumerator FlyOneCoin(int which)
    {
        if (which == 1) Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "AppeareCoin", false);
       
        yield return StartCoroutine(Utilities.PlayEffectCoroutineTest(coinStart.gameObject, pfxCoinAperaturePrefab, false, 1f, null, true));
        
        GameObject coin = UnityEngine.Object.Instantiate<GameObject>(coinPrefab);
        // Earlier coins get higher sorting orders and so draw on top. With 5 coins, coin 1 gets 5
        // and coin 5 gets 1.
        coin.GetComponent<Renderer>().sortingOrder = _winCoins + 1 - which;
        coin.transform.parent = coinStart;
        coin.transform.localPosition= Vector3.zero;
        coin.transform.localScale = new Vector3(150, 150, 150);

        coin.AddComponent<PauseTween>();
        Vector3[] path = new Vector3[3];
        path[0] = coinStart.transform.position;
        path[2] = coinEnd.transform.position;
        float dist = Vector3.Distance(path[0], path[2]);
        path[1] = Vector3.Lerp(path[0], path[2], 0.5f);
        iTween.MoveTo(coin, iTween.Hash(new object[] { "path", path, "time", flyTime, "easetype", iTween.EaseType.easeInOutSine }));
        iTween.ScaleTo(coin, backScale * 0.42f, 0.15f);
        object[] objArray = new object[] { "scale", backScale * midSize, "time", 0.1f, "delay", 0.15f, "easetype", iTween.EaseType.easeInQuad };
        iTween.ScaleTo(coin, iTween.Hash(objArray));
        // The final grow starts at 11/15 of flyTime and lasts 4/15 of it, so it ends with the
        // move. With a flyTime of 1.68 s, it runs from 1.232 s for 0.448 s, reaching a scale of
        // 320 times 0.7 = 224.
        object[] objArray2 = new object[] { "scale", backScale * endSize, "time", (flyTime * 4f) / 15f, "delay", (flyTime * 11f) / 15f, "easetype", iTween.EaseType.easeOutQuad };
        iTween.ScaleTo(coin, iTween.Hash(objArray2));
        yield return GameClock.WaitForSeconds(this, flyTime - 0.1f);
        coin.GetComponent<Renderer>().sortingOrder = 0;
        if (which == 1)
        {
            Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "EndFlyCoin", false);
			if (string.Equals(Application.loadedLevelName, "Lobby")) LobbyManager.Instance().TweenMyChip();
			else TweenMyChip();
        }

        yield return StartCoroutine(Utilities.PlayEffectCoroutineTest(_coinStarPos.gameObject, pfxCoinStarPrefab, false, 1f, null, true));

        // Destroy coin
        UnityEngine.Object.Destroy(coin);
    }

	public void TweenMyChip()
	{
		long chip = DataStoreAgent.Instance().getUserChip();
		_myCashLabel.text = chip.ToString ("#,##0");
		HOTweenExt.TweenLabelNumber(_myCashLabel, _lastMyCash, (int)chip, 0.2f, Holoville.HOTween.EaseType.EaseOutQuad, "#,##0");
	}
}
