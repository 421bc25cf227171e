/*
 * Runs the wheel bonus round after a slot spin. OnMiniGameResult copies up to three tile-type-10
 * reel items into buttons under the main camera, and InitBonusWheel flies each of those buttons to
 * the centre. When the last flight ends, BonusHoTweenAnimFinishCallback hides the bottom UI and
 * queues a new wheel that receives the result by message. Animation events on _gameMain call
 * SlotGameMainOutAnimEnd, which reveals the wheel parts and the spin button, and slotEnd, which
 * hides the root and calls ExitMiniGame. DisplayResult and OnContinueWheelGame are driven by
 * messages: one shows the payout dialog and the other swaps in a fresh wheel and adds a further
 * bonus to the total.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;
using DALROVAN.MiniGame;
using Holoville.HOTween;

public class Classic7WheelGame : MiniGame
{
	/// <summary>
	/// Bottom bar; its MyInfo, uibg and freePlayMiniResult children are found by name, so those
	/// child names must exist under it.
	/// </summary>
	[SerializeField]
	GameObject		_bottom;		        // 하단
	[SerializeField]
	GameObject		_gameMain;		        // 겜메인
	[SerializeField]
	GameObject		bonusPrefeb;		    // 보너스 버튼
	/// <summary>
	/// Template cloned whenever a wheel is shown; the first clone copies the prefab's own local
	/// position.
	/// </summary>
	[SerializeField]
	GameObject		wheelPrefab;			// 대형 슬롯 머신    
	[SerializeField]
	GameObject		_gameResult;            // 결과창
	[SerializeField]
	GameObject		_bakcGameBtn;		    // 버튼	
	/// <summary>
	/// Parent for the copied bonus buttons; ListLineData positions are applied to them as local
	/// positions under this camera.
	/// </summary>
	[SerializeField]
	GameObject		mainCamera;		        // 메인 카메라    
	[SerializeField]
	GameObject		_wheelCamera;	        // 휠 카메라
	[SerializeField]
	GameObject		_light;
	[SerializeField]
	UIButton		_btnSpin;
	[SerializeField]
	UILabel			_resultLabel;		    // 보상 라벨
    [SerializeField]
    UILabel         _totalWinLabel;
	[SerializeField]
	public AnimationCurve animCurve;
	
	//----------------------------
	string _strWheelEnterAnim = "whellMainStart";
	string _strBlackBtnEnterAnim = "buttonLeft_start";
	string _resultDlgEnterAnim = "scaleTo1";
	string _resultDlgExitAnim ="scaleTo0";
	//----------------------------
	// 생성캐슬 들어가는 채비 끝날때 보너스 버튼 위치 배열..
	List<Vector3>		bonusButtonTrans = new List<Vector3>(); 
	// 생성되는 버튼 가지고있음 
	List<GameObject>	bonusGameObject = new List<GameObject>(); 
	/// <summary>
	/// Current wheel instance. It is replaced by BonusHoTweenAnimFinishCallback and
	/// OnContinueWheelGame, hidden by DisplayResult and destroyed one second after ExitWheelGame.
	/// </summary>
	GameObject			_wheelObj = null;

	/// <summary>
	/// Child objects of the current wheel, found by name in SlotGameMainOutAnimEnd.
	/// </summary>
	GameObject			_wheelBodyGO;	//메인판
	GameObject			_blackBtnsRoot;
	GameObject			_yellowBtnsRoot;

	/// <summary>
	/// Payout per multiplier step, taken once per result so later spins can rebuild BonusPayout
	/// from a new Multiplier.
	/// </summary>
	int					_betUnit;
    float               _miniBGAlpha;	//외부미니게임 배경 알파

	/// <summary>
	/// Total payout shown in the result dialog; TweenMyCash counts the total label from _lastMyCash
	/// up to this value.
	/// </summary>
	long				_myCash;
	long				_lastMyCash;
	//------------------
	// 이펙트 삭제 ..

	private void DeleteBonusBtn()
	{
		// 버튼 이펙트 삭제 ..		
		for( int i = 0; i < bonusGameObject.Count; ++i )
		{
            // Unity's Destroy is deferred to the end of the frame, so the list is cleared at once
            // while the objects disappear slightly later.
            UnityEngine.Object.Destroy(bonusGameObject[i]);			
		}
		bonusGameObject.Clear();
	}

	/// <summary>
	/// Registers the handlers that let the wheel request a continued spin and the result dialog.
	/// </summary>
	protected override void Awake()
	{      
		base.Awake();
        _resuldId = MiniGameResultId.Classic7_Wheel;

		Messenger.AddListener<System.Action>( "CONTINUE_WHEEL_GAME", OnContinueWheelGame ); 
		Messenger.AddListener( "GAME_MSG_DISPLAY_WHEEL_RESULT", DisplayResult ); 
    }

	/// <summary>
	/// Returns false with no setup when the base rejects the result; otherwise it builds the bonus
	/// buttons and starts their flight.
	/// </summary>
	protected override bool OnMiniGameResult( IMiniGameResult result,System.Action next )
	{
        if (!base.OnMiniGameResult(result, next)) return false;
        
		// The zero check avoids dividing by zero. Integer division drops the remainder, so
		// BonusPayout 250 with Multiplier 3 gives a unit of 83.
		_betUnit = _result.Multiplier != 0 ? _result.BonusPayout / _result.Multiplier : 0;

		//보너스 배열 초기화..
		bonusGameObject.Clear();
		bonusButtonTrans.Clear();
		// s counts the copied buttons and caps them at three.
		int s = 0;
		// Scans reels 0 to 4 and, on each reel, the items at indices 2, 3 and 4.
		for ( int i = 0; i < 5; ++i )
		{
			for( int j = 0; j < 3; ++j )
			{
				ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
				reelItem.SetSortingOrder( 36 );
				
				int itemType = reelItem.GetTileType();

				// Only tile type 10 items get the choice highlight and a button copy.
				if( itemType == 10 )
				{
					// 보너스 발견 
					{
					
						reelItem.ShowChoice( 0.5f );

						// j는 가로줄 위치랑 대응되게 하면됨 ..
						List<Vector3> listData = SlotBase.Inst.ListLineData[ ( j + 2 ) % 3 ];
						// 버튼위치.. 
						Vector3 itemVector = listData[ i  + 1 ];
                        // Once three copies exist, break leaves only this reel's row loop. Later
                        // type-10 tiles are still highlighted by ShowChoice above, but they break
                        // again before any copy is made.
                        if (s < 3)
                        {
                            // The copy keeps the reel item's look. Its scale of 0.6 times 320
                            // gives 192 by 192 in camera-local units.
                            GameObject bonusButton = (GameObject)GameObject.Instantiate(reelItem.gameObject);
                            bonusButton.transform.parent = mainCamera.transform;
                            bonusButton.transform.localPosition = new Vector3(itemVector.x, itemVector.y, itemVector.z);
                            bonusButton.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                            bonusButton.transform.localScale *= 320f;
                            // 활성화..(찾아서 보고 리셋 시키려면 활성화가 되어있어야함.
                            bonusButton.GetComponent<ReelItem>().SetSortingOrder(36);
                            bonusButton.SetActive(true);
                            bonusGameObject.Add(bonusButton);
                            bonusButtonTrans.Add(itemVector);
                            s++;
					    }
						else
						{
							break;
						}
					}
				}
			}	
		}
		// The handlers are assigned with =, so a new result replaces the earlier callbacks instead
		// of stacking them.
		AnimEventListener.Get( _gameMain ).onSlotAnim = ( o ) => { slotEnd( _gameMain ); };
		AnimEventListener.Get( _gameMain ).onEndAnim = this.SlotGameMainOutAnimEnd;

        Messenger.Broadcast<string, bool>( "GAME_MSG_PLAY_SOUND", "StartWheelMiniGame", false );

		// Runs after the lists are filled. With no type-10 tiles, no coroutine starts and the
		// finish callback is never reached.
		InitBonusWheel();

        return true;
	}	

	/// <summary>
	/// Handles GAME_MSG_DISPLAY_WHEEL_RESULT and swaps the wheel view for the result dialog.
	/// </summary>
	void DisplayResult()
	{		
		Messenger.Broadcast<string, bool>( "GAME_MSG_PLAY_SOUND", "WheelMiniGameBigwin", false );
		// 돌림판 버튼 비활성 .
		_btnSpin.gameObject.SetActive( false );
		
		_wheelCamera.SetActive( false );
		_light.SetActive( false );
		_wheelObj.SetActive( false );
		_gameResult.SetActive( true );

		// Multiplier is shown scaled by 0.1. Multiplier 25, BonusPayout 400 and LineNum 20 give
		// the label 2.5 x 400 x 20.
		float paytableValue = _result.Multiplier* 0.1f;
        _totalWinLabel.text = string.Empty;
		_resultLabel.text = ( paytableValue + " x " + _result.BonusPayout + " x " + _result.LineNum );
		_myCash = _result.TotalPayout;

        // 결과창 확인버튼 가지고 나옴 
		UIEventListener.Get( _bakcGameBtn ).onClick = ( go ) => { ExitWheelGame( go ); };

		PlayAnimtorByName( _gameResult, _resultDlgEnterAnim );
        // The count-up starts 0.5 s after the dialog's scale-in begins and lasts 0.5 s.
        StartCoroutine(Utilities.DelayAction( 0.5f, () => { TweenMyCash( _myCash, 0.5f ); } ));
	}

	/// <summary>
	/// Bound to the dialog button. It closes the dialog and plays slotInAnim; 0.5 s later the
	/// bottom bar fades in over 2 s and its children and the spin button come back.
	/// </summary>
	void ExitWheelGame( GameObject go )
	{
		PlayAnimtorByName( _gameResult, _resultDlgExitAnim );
		
		// 철창나오면서 결과창 꺼짐
		Animation anim = _gameMain.GetComponent< Animation >( );
		anim.Play( "slotInAnim" ); 
		
		StartCoroutine( Utilities.DelayAction( 0.5f, () => {
			_bottom.SetActive( true );
			
			TweenAlpha tween = _bottom.AddComponent< TweenAlpha >();
			tween.from = 0f;
			tween.to = 1f;
			tween.duration = 2f;
			tween.PlayForward();
			
			SlotBase.Inst.EnableBottomBts();
			_bottom.transform.FindChild( "MyInfo" ).gameObject.SetActive( true );
			_bottom.transform.FindChild( "uibg" ).gameObject.SetActive( true );
			_btnSpin.gameObject.SetActive( true );
		} ) );

		// 결과에 대한 업적 호출
		float paytableValue = _result.Multiplier * 0.1f * _result.BonusPayout;
		if( paytableValue >= 200f )
		{
			StartCoroutine( Utilities.DelayAction( 2f, () => 
				Messenger.Broadcast< int, long >( "ach_callback", 15, 1 ) )  );
		}
		
		// The wheel is destroyed with a 1 s delay while the dialog exit and slotInAnim run;
		// _wheelObj keeps pointing at it until then.
		UnityEngine.Object.Destroy( _wheelObj, 1f );
		Resources.UnloadUnusedAssets();
	}   

	/// <summary>
	/// Bound to _gameMain's onSlotAnim event; hides the dialog and game root, then hands control
	/// back through ExitMiniGame.
	/// </summary>
	void slotEnd( GameObject obj )
	{		
		_gameResult.SetActive( false );
		_gameRoot.SetActive( false );

		ExitMiniGame();		
	}
	
	
	// 처음에 플래시 처럼 튀어나옴
	IEnumerator BonusHotweenAnim( Transform tf, int index )
	{
        // 어디까지 가는지..탑의
        Vector3 moveTo = new Vector3(0f, 0f, 1);
        
        // Moves the button to local (0,0,1) under the main camera and scales it to 960 over 1 s,
        // five times the 192 it started at.
        TweenParms parms = new TweenParms().Prop("localPosition", moveTo).Ease(EaseType.Linear);
        parms.Prop( "localScale", new Vector3( 960, 960, 1 ) ).Ease( EaseType.Linear );
        
        HOTween.To(tf, 1.0f, parms);
		
		// 잠시 wait ...
		yield return new WaitForSeconds( 1.0f );
        // 보너스 끝나고 다시 메서드 호출합니다 ㅠㅠ   .       
		if( index == bonusGameObject.Count -1 )
		{
			// Only the coroutine for the last button triggers the next stage. All flights start in
			// the same frame and last 1 s, so they end together.
			BonusHoTweenAnimFinishCallback();
		}
	}

	// 보너스..
	void InitBonusWheel()
	{
		// One coroutine per button, all started in this frame.
		for( int i = 0; i < bonusGameObject.Count; ++ i )
		{
			StartCoroutine( BonusHotweenAnim( bonusGameObject[i].transform, i ) );
		}		
	}

	/// <summary>
	/// Clears the buttons, plays slotOutAnim, locks the bottom UI and spin button, then shows the
	/// wheel root, camera and light before creating the wheel.
	/// </summary>
	void BonusHoTweenAnimFinishCallback()
	{
		// 애니메이션 처리후 보너스 버튼 .
		DeleteBonusBtn();

        // 철창나오면서 겜모두 꺼짐
        Animation anim = _gameMain.GetComponent<Animation>();
        anim.Play("slotOutAnim");

        // 하단 비활성화..
        SlotBase.Inst.DisEnableBottomBts();
        _bottom.transform.FindChild("MyInfo").gameObject.SetActive(false);
        _bottom.transform.FindChild("uibg").gameObject.SetActive(false);
        _bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(false);
        _btnSpin.gameObject.SetActive(false);

        // 두번째로 넘어갈때 스핀불가..
        _gameRoot.SetActive(true);
        _wheelCamera.SetActive(true);
        _light.SetActive(true);

        // A wheel left over from an earlier pass is removed at once, so only one instance exists
        // when the new one is made.
        if (_wheelObj != null)
        {
            DestroyImmediate(_wheelObj);
            _wheelObj = null;
        }

        // Creation is queued on the dispatcher, so _wheelObj stays null until this action runs;
        // SlotGameMainOutAnimEnd reads _wheelObj and needs it set by then.
        Dispatcher.main.dispatchAsync(() =>
        {
            // 돌림판 미리 찍어놓기 왜냐하면 창이 튀어나오는 것때매 .. 찍고 4초뒤에
            _wheelObj = (GameObject)Instantiate(wheelPrefab);
            _wheelObj.transform.parent = _gameRoot.transform;
            // After reparenting to the game root, the clone takes the prefab's own local position.
            _wheelObj.transform.localPosition = new Vector3(wheelPrefab.transform.localPosition.x, wheelPrefab.transform.localPosition.y, wheelPrefab.transform.localPosition.z);
            _wheelObj.SetActive(true);
            // 휠 결과값 넘겨줌 여기서
            Messenger.Broadcast<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", _result, _nextAction);
        });
    }

	/// <summary>
	/// Handles CONTINUE_WHEEL_GAME. It builds a replacement wheel and destroys the old one; on the
	/// next dispatcher pass it activates the new wheel, re-enables spinning and re-sends the
	/// result.
	/// </summary>
	void OnContinueWheelGame( System.Action _action )
	{
        //-------------------------
        GameObject wheelObj = (GameObject)Instantiate(wheelPrefab);
		wheelObj.transform.parent = _gameRoot.transform;
		// Position and scale are read from _wheelObj before it is destroyed below, so this order
		// must stay as it is.
		wheelObj.transform.localPosition = new Vector3( _wheelObj.transform.localPosition.x, _wheelObj.transform.localPosition.y, _wheelObj.transform.localPosition.z );
		wheelObj.transform.localScale = new Vector3( _wheelObj.transform.localScale.x, _wheelObj.transform.localScale.y, _wheelObj.transform.localScale.z );
		if( _wheelObj != null )
		{
			UnityEngine.Object.DestroyImmediate( _wheelObj );
			_wheelObj = null;
		}
        //여기로 오면서 결과값이 갱신 그래서 form에 wheelInitLayer에 결과값 주려면 여기서만 .
        Dispatcher.main.dispatchAsync(() =>
        {
            _wheelObj = wheelObj;
            _wheelObj.SetActive(true);
            _wheelCamera.SetActive(true);
            _light.SetActive(true);
            _btnSpin.gameObject.SetActive(true);
            Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);

            //보너스 값이 달라져서 값 넣어주면서 다시 후부.. ㅠㅠ
            _result.BonusPayout = _betUnit * _result.Multiplier;
            _result.TotalPayout += _result.BonusPayout;
            // 휠 결과값 넘겨줌 여기서
            Messenger.Broadcast<IMiniGameResult, Action>("GAME_MSG_WHEEL_INITIALIZE", _result, _nextAction);
        });
        //-------------------------
    }

	/// <summary>
	/// Bound to _gameMain's onEndAnim. It needs _wheelObj to exist with children named wheelMain,
	/// blackButton and yellowButton.
	/// </summary>
	void SlotGameMainOutAnimEnd( GameObject go )
	{
		//Main 트랜스폼 가져옴.
		Transform wheelMain_tf = _wheelObj.transform.FindChild( "wheelMain" );
		Transform blackButton_tf = _wheelObj.transform.FindChild( "blackButton" );
		Transform yellowButton_tf = _wheelObj.transform.FindChild( "yellowButton" );

		//Main GameObject 가져옴.
		_wheelBodyGO = wheelMain_tf.gameObject;
		_wheelBodyGO.SetActive( true );

		_blackBtnsRoot = blackButton_tf.gameObject;
		_blackBtnsRoot.SetActive( true );
		
		_yellowBtnsRoot = yellowButton_tf.gameObject;
		
        //블랙/휠 버튼 애니메이션 재생
		PlayAnimtorByName( _wheelBodyGO, _strWheelEnterAnim );
		// The wheel enters first, the black buttons follow 0.5 s later, and the spin button is
		// enabled at 1.5 s.
		StartCoroutine( Utilities.DelayAction( 0.5f, () => PlayAnimtorByName( _blackBtnsRoot, _strBlackBtnEnterAnim ) ) );
		StartCoroutine( Utilities.DelayAction( 1.5f, () => { 
			_btnSpin.gameObject.SetActive( true );
		    Messenger.Broadcast<bool>("GAME_MSG_BUTTON_STATE_SPIN", true);
		} ) );
	}

	/// <summary>
	/// Plays a state by name on the object's Animator, so the object must carry one.
	/// </summary>
	void PlayAnimtorByName( GameObject go, string animName )
	{
		Animator ani = go.GetComponent< Animator >();
		ani.Play( animName );
	}
	
	/// <summary>
	/// Shows val at once, then the tween counts the label from _lastMyCash to _myCash; in
	/// DisplayResult's call, val and _myCash are the same value.
	/// </summary>
	void TweenMyCash( long val, float during = 0.5f )
	{		
        _totalWinLabel.text = val.ToString("#,##0");

        HOTweenExt.TweenLabelLongNumber(_totalWinLabel, _lastMyCash, _myCash, during, EaseType.EaseOutQuad, "#,##0");
	}
}
