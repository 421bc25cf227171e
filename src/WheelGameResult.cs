/*
 * Shows the wheel's win panel: when the wheel broadcasts its result, the panel plays a win sound,
 * slides up and fills its labels. Its two child buttons either exit the wheel game and slide the
 * panel back, or pass the stored callback on to continue and hide the panel.
 */
using UnityEngine;
using DALROVAN.Data;

public class WheelGameResult : MonoBehaviour {
	
	
	[SerializeField]
	private float duration = 2.0f;
	
	[SerializeField]
	private float delay = 0.5f;
	
	[SerializeField]
	private float moveToY = 288.0f;
	[SerializeField]
	private UILabel _winInfoLabel;
	[SerializeField]
	private UILabel _winResultLable;
	[SerializeField]
	private  AnimationCurve animCurve;
	
	private int _multiple = 0;
	private int _betPerLine = 0;
	
	private System.Action _callback;
	
	
	private Vector3 oldPos;
	private Vector3 moveTo;
	
	void Awake(){
		// Resting position, restored on every enable so the panel starts hidden below.
		oldPos = this.transform.localPosition;
		Messenger.AddListener<IMiniGameResult, System.Action>("GAME_MSG_END_SPIN_WHEEL", OnEndSpinWheel);
		// Buttons are found among direct children by exact name, so renaming a child disconnects
		// its handler.
		foreach(Transform trans in this.transform)
		{
			
			if(string.Compare(trans.name, "backMainGameBtn") == 0)
			{
				UIEventListener.Get(trans.gameObject).onClick = OnBackMainGameClick;
			}
			else if(string.Compare(trans.name, "continueWheelGameBtn") == 0)
			{
				UIEventListener.Get(trans.gameObject).onClick = OnContinueWheelGameClick;
			}
		}
	}

	void OnEnable()
	{
		this.transform.localPosition = oldPos;
	}
	
	void OnBackMainGameClick(GameObject button)
	{
		Messenger.Broadcast("EXIT_WHEEL_GAME");
		
		StartCoroutine(HOTweenExt.MoveToEffect(this.gameObject.transform,animCurve, oldPos, duration, delay, false));
	}
	
	void OnContinueWheelGameClick(GameObject button)
	{
		
		Messenger.Broadcast<System.Action>("CONTINUE_WHEEL_GAME", _callback);
		
		// Hiding is deferred through the dispatcher, so the broadcast's listeners run while this
		// object is still active.
		Dispatcher.main.dispatchAsync(
			delegate ()
			{
				this.gameObject.SetActive(false);
			});
	}
	
	
	void OnEndSpinWheel(IMiniGameResult result, System.Action action)
	{
		
		// Multipliers of 500 or more get the big-win sound.
		if(result.Multiplier >= 500)
		{
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "WheelMiniGameBigwin", false);
			
		}
		else
		{
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "WheelMiniGameWin", false);
			
		}
		moveTo = new Vector3(oldPos.x, moveToY, oldPos.z);
		StartCoroutine(HOTweenExt.MoveToEffect(this.gameObject.transform,animCurve, moveTo, duration, delay, true));
		_multiple = result.Multiplier;
		_betPerLine = result.Multiplier != 0 ? result.BonusPayout / result.Multiplier : 0;
		// Formatted with thousands separators, e.g. 12345 shows as "12,345"; payout 5000 with
		// multiplier 50 gives the info text "line:100 x 50".
		_winResultLable.text = result.BonusPayout.ToString("#,##0");
		_winInfoLabel.text = "line:" + _betPerLine.ToString() ;
		_winInfoLabel.text += " x ";
		_winInfoLabel.text += _multiple.ToString();
		
		_callback = action;
		
	}
	
}
