using UnityEngine;

public class S10WheelGameResult : MonoBehaviour {

	[SerializeField]
	private UILabel _winInfoLabel;
	[SerializeField]
	private UILabel _winResultLable;

	[SerializeField]
	private AnimationCurve animCurve;

	[SerializeField]
	private float duration = 2f;
	[SerializeField]
	private float delay = 0.5f;

	[SerializeField]
	private float moveToY = 288f;

	private int _multiple;
	private int _betPerLine;

	private System.Action _callback;

	private Vector3 oldPos;
	private Vector3 moveTo;
	void Awake()
	{
		oldPos = transform.localPosition;
		Messenger.AddListener<DALROVAN.Data.IMiniGameResult, System.Action>("GAME_MSG_END_SPIN_WHEEL", OnEndSpinWheel);

		//back 
		foreach (Transform child in transform)
		{
			if (string.Compare(child.name, "backMainGameBtn") == 0)
			{
				UIEventListener.Get(child.gameObject).onClick = OnBackMainGameClick;
			}
			else if (string.Compare(child.name, "continueWheelGameBtn") == 0)
			{
				UIEventListener.Get(child.gameObject).onClick = OnContinueWheelGameClick;
			}
		}
	}

	void OnEnable()
	{
		transform.localPosition = oldPos;
	}

	void OnBackMainGameClick (GameObject button)
	{
		Messenger.Broadcast("EXIT_WHEEL_GAME");
		StartCoroutine(HOTweenExt.MoveToEffect(gameObject.transform,
		                                       animCurve,
		                                       oldPos,
		                                       duration,
		                                       delay,
		                                       false));
	}

	void OnContinueWheelGameClick(GameObject button)
	{
		Messenger.Broadcast<System.Action>("CONTINUE_WHEEL_GAME", _callback);
		Dispatcher.main.dispatchAsync(()=>{
			gameObject.SetActive(false);
		});
	}

	void OnEndSpinWheel(DALROVAN.Data.IMiniGameResult result, System.Action action)
	{
		
		if (result.Multiplier >= 500)
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "WheelMiniGameBigwin", false);
		else
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "WheelMiniGameWin", false);

		moveTo = new Vector3(oldPos.x, moveToY, oldPos.z);
		StartCoroutine(HOTweenExt.MoveToEffect(gameObject.transform,
			animCurve,
            moveTo,
            duration,
            delay,
            true));

		_multiple = result.Multiplier;
		_betPerLine = result.Multiplier != 0 ? result.BonusPayout / result.Multiplier : 0;
		_winResultLable.text = result.BonusPayout.ToString("#,##0");
		_winInfoLabel.text = "line:" + _betPerLine;
		_winInfoLabel.text += " x ";
		_winInfoLabel.text += _multiple;

		_callback = action;
	}
}
