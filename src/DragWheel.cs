/*
 * Runs a bonus wheel mini-game: the wheel Rigidbody is pushed by scripted forces until it settles
 * at a target angle taken from a pay table, and a hinged pin called "wedge" is tuned along the
 * way. Messenger events drive it: initialize stores the result and resets state, a spin event or a
 * mouse drag starts the spin, and exit pulls the camera away. Each spin starts with
 * ResetWheelData, which records the start time and picks the target angle. FixedUpdate then runs a
 * six-second drive phase, then a settle phase that steers the wheel toward the target. When the
 * wheel stops or fifteen seconds pass, EndSpinWheel shows the result panel and broadcasts the
 * outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;




public class DragWheel : MonoBehaviour {
	[SerializeField]
	private bool attachToCenterOfMass;
	[SerializeField]
	private float spring = 50.0f;
	[SerializeField]
	private float damper = 5.0f;
	[SerializeField]
	private float drag = 10.0f;
	[SerializeField]
	private float angularDrag = 5.0f;
	[SerializeField]
	private float distance = 0.2f;

	[SerializeField]
	private GameObject _gameResult;
	[SerializeField]
	private GameObject _wheelGameObj;
	
	
	private GameObject _firingPinObj;

	private MotionMethod motionMethod;
	private SpringJoint springJoint;
	
	private float _wheelDegree;
	private Transform _transform;
	private Rigidbody mRb;
	/// <summary>
	/// World-space point passed to every AddForceAtPosition call; because it is off the wheel's
	/// axis, the forces turn the wheel.
	/// </summary>
	private Vector3 vecPos = new Vector3(1.9f, 18.5f, -0.4f);
	
	private float velocityMultiplier = 200.0f;
	
	private float moveMultipler = 5.0f;
	
	[SerializeField]
	private Camera _wheelCamera;
	/// <summary>
	/// Identity rotation that FixedUpdate measures the wheel's angle against.
	/// </summary>
	private Quaternion _origin = new Quaternion(0, 0, 0, 1.0f);



	private Rigidbody _firingPinRB;
	private HingeJoint _hingeJoint;

	public ForceMode m_ForceMode;
	
	public int _bonusMultiple = 50;

	/// <summary>
	/// Target stop angle in degrees, replaced from the pay table on every ResetWheelData.
	/// </summary>
	private int _bonusWheelDegree = 70;
	
	/// <summary>
	/// Set once a spin starts; while true, Update ignores clicks so a spinning wheel cannot be
	/// grabbed again.
	/// </summary>
	private bool _spinedWhell = false;
	
	
	private bool _rotating = false;
	private float _startTime = 0;

	/// <summary>
	/// Wheel angle at the previous physics step, used to get degrees moved per step during the
	/// settle phase.
	/// </summary>
	private float _lastDegree = 0;
	/// <summary>
	/// False during the six-second drive phase and true during the settle phase.
	/// </summary>
	private bool _setMass = false;

	[SerializeField]
	private float wheelOldY = 20;
	[SerializeField]
	private float exitWheelY = 26.6f;
	[SerializeField]
	private float exitDuring = 0.5f;
	[SerializeField]
	private float moveToY = 22.6f;
	[SerializeField]
	private float fielOfView = 31.0f;
	[SerializeField]
	private float during = 3.0f;
	[SerializeField]
	private float delay = 0.1f;
	[SerializeField]
	private float resultDelay = 1.5f;

	private int _baseBet = 0;

	private System.Action _callBackSpined;
	
	private IMiniGameResult _result;
	public AnimationCurve movetoAnimCurve;
	public AnimationCurve exitMovetoAnimCurve;
	
	[SerializeField]
	private float exitDelay;

	/// <summary>
	/// Set by OnExitWheelGame and cleared by OnWheelGameInit; while true, DoSpin does nothing.
	/// </summary>
	private bool _exitGaming = false;


	
	#region  MONO METHOD
	void Awake () {
		// Listeners are added in Awake so they exist before any other object broadcasts in Start.
		Messenger.AddListener<IMiniGameResult, System.Action>("GAME_MSG_WHEEL_INITIALIZE", OnWheelGameInit);
		Messenger.AddListener("GAME_MSG_DO_SPIN", OnSpin);
		Messenger.AddListener("EXIT_WHEEL_GAME", OnExitWheelGame);
		_transform = transform;
	}
	
	void OnDestroy()
	{
		Messenger.Cleanup();
	}

	#endregion
	
	#region Member Methods



	// Use this for initialization
	void Start () {
		mRb = GetComponent<Rigidbody>();
		
		// The int overload gives 0 to 358.
		_wheelDegree = UnityEngine.Random.Range(0, 359);

		// Angles whose position inside a 20-degree band falls between 7 and 13 are moved 3 degrees
		// away from 10, e.g. 128 (8 in band) becomes 125 and 131 (11 in band) becomes 134.
		if(_wheelDegree % 20.0f > 7.0f && _wheelDegree % 20.0f < 13.0f)
		{
			if(_wheelDegree % 20.0f < 10)
			{
				_wheelDegree -= 3.0f;
			}
			else
			{
				_wheelDegree +=3.0f;
			}
		}
		mRb.MoveRotation(Quaternion.Euler (0, 0, _wheelDegree));
		// Child object whose kinematic Rigidbody and SpringJoint act as the mouse handle during a
		// drag.
		if (!springJoint)
		{
			GameObject go = new GameObject("RigidbodyDragger");
			go.transform.parent = transform;
			Rigidbody body = go.AddComponent<Rigidbody>();
			springJoint = go.AddComponent<SpringJoint>();
			body.isKinematic = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		
		if(_spinedWhell)
			return;

		// Drag handling starts only on the frame the left button goes down.
		if(!Input.GetMouseButtonDown(0))
		{
			return;
		}

	
		Camera mainCamera = FindCamera();
	
		RaycastHit hit;
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
		if (!Physics.Raycast(ray, out hit, 1000)) return;
		// Only a non-kinematic body can be pulled by the spring, so other hits are ignored.
		if (!hit.rigidbody || hit.rigidbody.isKinematic) return; 
		
		if (!springJoint)
		{
			GameObject go = new GameObject("RigidbodyDragger");
			go.transform.parent = transform;
			Rigidbody body = go.AddComponent<Rigidbody>();
			springJoint = go.AddComponent<SpringJoint>();
		}
		
		
		
		springJoint.transform.position = hit.point;
		if (attachToCenterOfMass)
		{
			// Pulls toward the hit body's center of mass, converted into the dragger's local
			// space, instead of toward the clicked point.
			Vector3 anchor = transform.TransformDirection(hit.rigidbody.centerOfMass) + hit.rigidbody.transform.position;
			anchor = springJoint.transform.InverseTransformPoint(anchor);
			springJoint.anchor = anchor;
		}
		else
		{
			springJoint.anchor = Vector3.zero;
		}
		
		springJoint.spring = spring;
		springJoint.damper = damper;
		springJoint.maxDistance = distance;
		springJoint.connectedBody = hit.rigidbody;
		
		// The hit distance is kept so the handle stays at that depth along later mouse rays.
		StartCoroutine(DragObject(hit.distance));
		
	}
	
	
	/// <summary>
	/// Waits dTime seconds, then runs the callback once; EndSpinWheel uses it to delay the result.
	/// </summary>
	IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		
		callback();
	}

	

	/// <summary>
	/// Moves the camera's local position and field of view from their current values toward the
	/// targets along an AnimationCurve. On exit, it then puts the camera back at wheelOldY, hides
	/// the wheel and broadcasts "Exit_Bonus_Wheel".
	/// </summary>
	IEnumerator WheelCameraEffect(Camera cam, Vector3 moveTo, float viewScaleTo, float duration, float delay, bool isExit)
	{
		if(delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}

		AnimationCurve animCurve = movetoAnimCurve;

		if(isExit)
		{
			animCurve = exitMovetoAnimCurve;
		}
		

		

		
		
		float startTime = Time.time;
		float startScale = cam.fieldOfView;
		Vector3 startPos = cam.transform.localPosition;
		while((Time.time < startTime + duration))
		{
			// Progress runs from 0 to just under 1, e.g. 1.5 s into a 3 s effect gives 0.5, which
			// the curve maps to the blend weight.
			float par = (Time.time-startTime)/duration;
			
			Vector3 dst = startPos + (moveTo-startPos) * animCurve.Evaluate(par);
			
			cam.transform.localPosition = dst;
			
			float delta = viewScaleTo - startScale;
			
			float dstView = startScale + delta * animCurve.Evaluate(par);
			cam.fieldOfView = dstView;
			
			yield return null;
		}

		if(isExit)
		{
			// After exit, only Y is reset to wheelOldY, so the next zoom starts from the resting
			// height.
			cam.transform.localPosition = new Vector3(moveTo.x, wheelOldY, moveTo.z);
			_wheelGameObj.SetActive(false);
			Messenger.Broadcast("Exit_Bonus_Wheel");
		}
	}
	
	/// <summary>
	/// Starts the state of the game.
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	public void OnWheelGameInit(IMiniGameResult result, System.Action action)
	{
		_exitGaming = false;
		_bonusMultiple = result.Multiplier;
		_result = result;
		_callBackSpined = action;
		// Integer division gives the bet per line, e.g. payout 5000 with multiplier 50 gives 100;
		// a zero multiplier gives 0.
		_baseBet = result.Multiplier != 0 ? result.BonusPayout / result.Multiplier : 0;
		ResetWheelData();
	}

	public void OnExitWheelGame()
	{
		_exitGaming = true;
		Vector3 oldMoveTo = _wheelCamera.transform.localPosition;
		Vector3 exitMoveTo = new Vector3(oldMoveTo.x, exitWheelY, oldMoveTo.z);
	
		
		// Zooms out with the exit curve; the wheel object is hidden when the effect finishes.
		StartCoroutine(WheelCameraEffect(_wheelCamera, exitMoveTo, fielOfView, exitDuring, exitDelay, true));

		
	
	}
	
	void EndSpinWheel()
	{
		// After resultDelay seconds, the result panel is shown, and WheelGameResult receives the
		// result and callback through the broadcast.
		StartCoroutine(DelayAction(resultDelay, 
		                           delegate() 
		                           { 
			_gameResult.SetActive(true);
			Messenger.Broadcast<IMiniGameResult, System.Action>("GAME_MSG_END_SPIN_WHEEL", _result , _callBackSpined);
		}));
	}
	
	
	
	void OnSpin()
	{
		DoSpin();
	}
	
	void DoSpin()
	{
		
		// Once exit has begun, no new spin may start.
		if(_exitGaming)
			return;


		Messenger.Broadcast("GAME_MSG_WHEEL_SPIN_BUTTON_STATE");

		Vector3 oldMoveTo = _wheelCamera.transform.localPosition;
		Vector3 moveTo = new Vector3(oldMoveTo.x, moveToY, oldMoveTo.z);

		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollWheel", false);
		StartCoroutine(WheelCameraEffect(_wheelCamera, moveTo, fielOfView, during, delay, false));

	
		// ResetWheelData clears _spinedWhell and _rotating and restarts the timer, so both flags
		// must be set after it.
		ResetWheelData();
			
		_spinedWhell = true;
		_rotating = true;
	}
	
	void ResetWheelData()
	{
		_spinedWhell = false;
		// The -360 value is overwritten when the drive phase ends, before the first velocity is
		// measured.
		_lastDegree = - 360;
		_setMass = false;
	
		_spinedWhell = false;
		_setMass = false;
		
		_rotating = false;
		_startTime = Time.time;
		// A multiplier of 0 is looked up as 100 inside GetRandomDegreeByMultiple.
		_bonusWheelDegree = GetRandomDegreeByMultiple(_bonusMultiple);
		// The pin is a sibling named "wedge"; FixedUpdate uses its Rigidbody and HingeJoint, and
		// if it is missing, references from an earlier call are kept.
		Transform wedge = this.transform.parent.Find("wedge");
		_firingPinObj = wedge ? wedge.gameObject : null;
		if(_firingPinObj)
		{
			_firingPinRB = _firingPinObj.GetComponent<Rigidbody>();
			_hingeJoint = _firingPinObj.GetComponent<HingeJoint>();
		}
		else
		{
			Debug.LogError("is your fault!!!!!!!");
		}
	}
	
	/// <summary>
	/// Collects every stop angle in the pay table whose row matches the multiplier and picks one
	/// uniformly. The table must hold at least one matching row before its first zero-multiplier
	/// row, since the first candidate is read unconditionally.
	/// </summary>
	int GetRandomDegreeByMultiple(int multiple)
	{
		if(multiple == 0)
			multiple = 100;
		
		List<int> candidate = new List<int>();
		for(int i = 0;i <= PandoraConst.wheelPayDegree.GetUpperBound(0);++i)
		{
			// A row whose multiplier is 0 marks the end of the used rows.
			if(PandoraConst.wheelPayDegree[i, 0] == 0)
			{
				break;
			}
			else if(PandoraConst.wheelPayDegree[i, 0] == multiple)
				candidate.Add((int)PandoraConst.wheelPayDegree[i, 1]);
		}
		
		int resultDegree = candidate[0];
		
		int nCount = candidate.Count;
		if(nCount > 1)
		{
			int index = UnityEngine.Random.Range(0, candidate.Count);
			resultDegree = (int) candidate[index];
		}
		
		return resultDegree;
	}

	void FixedUpdate(){
		if(!_rotating)
			return;
		// Quaternion.Angle gives only 0 to 180, so the signs of w and z decide which way the wheel
		// turned; with the final flip, a +90° z rotation gives 270 and a -90° one gives 90, always
		// in [0, 360).
		_wheelDegree = Quaternion.Angle(_transform.localRotation, _origin);
		
		if(_transform.localRotation.w< 0.0f)
		{
			if(_transform.localRotation.z > 0.0f)
				_wheelDegree = 360.0f - _wheelDegree;
		}
		else
		{
			if(_transform.localRotation.z < 0.0f)
				_wheelDegree = 360.0f - _wheelDegree;
		}
		_wheelDegree = 360.0f - _wheelDegree;
		
		if(!_setMass)
		{
			float velY = 0;
			float velX = 0;
			// After six seconds the drive stops, the pin gets a light mass, and the current angle
			// seeds the velocity measurement.
			if((Time.time - _startTime) > 6.0f)
			{
				_firingPinRB.mass = 0.3f;
				_lastDegree = _wheelDegree;
				_setMass = true;
			}
			else
			{
				// During the first second the push grows in steps from 50 to 10000 along X; after
				// that a large downward Y force with a small X force is applied until the six
				// seconds end.
				if((Time.time - _startTime) < 0.2f)
				{
					velX = 50.0f;
					velY *= 1.0f;
				}
				else if((Time.time - _startTime) < 0.4f)
				{
					velX = 250.0f;
					velY *= 1.0f;
				}
				else if((Time.time - _startTime) < 0.6f)
				{
					velX = 500.0f;
					velY *= 1.0f;
				}
				else if((Time.time - _startTime) < 0.8f)
				{
					velX = 800.0f;
					velY *= 1.0f;
				}
				else if((Time.time - _startTime) < 0.85f)
				{
					velX = 1000.0f;
					velY *= 1.0f;
				}
				else if((Time.time - _startTime) < 1.0f)
				{
					velX = 10000.0f;
					velY *= 1.0f;
				}
				else
				{
					velY = 500000.0f;
					velX = 10.0f;
				}
				mRb.AddForceAtPosition(new Vector3(- velX, - velY, 0),vecPos);
				mRb.AddTorque(Vector3.up * 0.0f);
			}
			
			
		}
		else
		{
             
			// Degrees moved since the last step, wrapping past 360, e.g. last 358 and now 1 gives
			// 360 + 1 - 358 = 3.
			float velocity = (_wheelDegree - _lastDegree);
			
			if(_wheelDegree < _lastDegree)
				velocity = (360 + _wheelDegree - _lastDegree);
			
			// Steering happens only when the wheel moves less than 2 degrees per step; faster
			// steps just update _lastDegree.
			if(velocity < 2.0f)
			{
				// Degrees still to travel upward to the target, e.g. target 70 and current 40
				// gives 30, and current 80 gives 350.
				float differ = (_bonusWheelDegree - _wheelDegree+360)%360;
				
				// Just past the target, the wheel is stopped: a firmer hinge spring and a heavy
				// pin (16 if faster than 1.2, else 12) hold it.
				if(_wheelDegree > (_bonusWheelDegree + 5)  &&
				   _wheelDegree < (_bonusWheelDegree + 10) )
				{
					if(velocity  > 0.8f)
						mRb.angularDrag = 10.0f;
					
					float weight = 12;
					
					if(velocity > 1.2)
						weight = 16;
					
					JointSpring spring = new JointSpring();
					
					spring.damper = 0.6f;
					spring.spring = 8.0f;
					_hingeJoint.spring = spring;
					_firingPinRB.mass = weight;
					
					
					_rotating = false;
					EndSpinWheel();
					
					return;
				}
				else if(differ > 90 && differ < 351)
				{	
					// Far from the target (91 to 350 degrees), the wheel is pushed hard, and the
					// pin is made light and soft so it slows the wheel little.
					mRb.AddForceAtPosition(new Vector3( -50.0f, -100, 0), vecPos);
					_firingPinRB.mass = 0.1f;
					
					JointSpring spring = new JointSpring();
					spring.damper = 0.15f;
					spring.spring = 2.0f;
					_hingeJoint.spring = spring;
					_firingPinRB.drag = 0;
				}
				else if(differ > 60 )
				{

					// Reached with differ above 60 up to 90 or at least 351; the push's downward
					// part grows as velocity falls, and the pin mass is 0.15.
					if(velocity > 1.8f)
						mRb.AddForceAtPosition(new Vector3(50, 10, 0), vecPos);
					else if(velocity > 1.4f)
						mRb.AddForceAtPosition(new Vector3(50, -50, 0), vecPos);
					else
						mRb.AddForceAtPosition(new Vector3(50, - 80, 0), vecPos);
					
					_firingPinRB.mass = 0.15f;
				}
				else if(differ > 30)
				{
					// From 31 to 60 degrees out, small pushes are used; below 1.3 degrees per step
					// the push is stronger and the pin lighter.
					if(velocity < 1.3f)
					{
						mRb.AddForceAtPosition(new Vector3( -5, -40, 0), vecPos);
						_firingPinRB.mass = 0.1f;
					}
					else
						mRb.AddForceAtPosition(new Vector3( -5, -30, 0), vecPos);
				}
				else if(differ > 10)
				{
					if(velocity > 5)
						_firingPinRB.mass = 1.5f;
					else if(velocity > 1.3f && differ < 20)
						_firingPinRB.mass = 0.5f;
					else
					{
						// Within 11 to 30 degrees of the target at low speed, a small push is
						// chosen by distance and speed, and the hinge spring is softened.
						_firingPinRB.drag = 100;
						_firingPinRB.mass = 0.1f;
						if(differ > 15)
						{
							if(velocity < 1)
								mRb.AddForceAtPosition(new Vector3(-20, -15, 0), vecPos);
							else
								mRb.AddForceAtPosition(new Vector3(-10, -5, 0), vecPos);
						}
						else
						{
							if(velocity < 0.5)
								mRb.AddForceAtPosition(new Vector3(-20, -10, 0), vecPos);
							else
								mRb.AddForceAtPosition(new Vector3(-5, -2, 0), vecPos);
						}
						
						JointSpring spring = new JointSpring();
						spring.damper = 0.1f;
						spring.spring = 2.0f;
						_hingeJoint.spring = spring;
						_firingPinRB.drag = 0;

					}
				}
				else
				{
					float weight = 12;
					if(velocity > 1.2f)
						weight = 16;
					
					// Targets at 350 or more need a second window just above 0, because angles
					// past 360 wrap to 0.
					if(_bonusWheelDegree >= 350)
					{
						if((_wheelDegree > (_bonusWheelDegree + 2.1) &&  _wheelDegree < (_bonusWheelDegree + 10.1)) 
						   ||(_wheelDegree > (0 )    && _wheelDegree < (8.1f)))
						{
							if(velocity  > 0.8f)
								mRb.angularDrag = 10.0f;
							
							JointLimits limits = new JointLimits();
							
							limits.max = 35;
							_hingeJoint.limits = limits;
							
							_firingPinRB.mass = weight;
							
							JointSpring spring = new JointSpring();
							
							spring.damper = 0.5f;
							spring.spring = 7.0f;
							_hingeJoint.spring = spring;
							_rotating = false;
							EndSpinWheel();
							
							return;
						}
					}
					else if(_wheelDegree > (_bonusWheelDegree + 2) &&  _wheelDegree < (_bonusWheelDegree + 18))
					{
						
						JointLimits limits = new JointLimits();
						limits.max = 35;
						_hingeJoint.limits = limits;
						
						JointSpring spring = new JointSpring();
						spring.damper = 0.5f;
						spring.spring = 7.0f;
						_hingeJoint.spring = spring;
						
						if(velocity  > 0.8f)
							mRb.angularDrag = 10.0f;
						
						_firingPinRB.mass = weight;
						_rotating = false;
						EndSpinWheel();
						return;
					}
					
					if(_wheelDegree > (_bonusWheelDegree + 8) &&  _wheelDegree < (_bonusWheelDegree + 15))
					{
						
						if(velocity  > 0.8f)
							mRb.angularDrag = 10.0f;
						
						JointSpring spring = new JointSpring();
						spring.damper = 0.5f;
						spring.spring = 7.0f;
						_hingeJoint.spring = spring;
						
						_firingPinRB.mass = 20;
						_rotating = false;
						EndSpinWheel();
						
					}
				}
				
				// Final stop check at under 1 degree per step just past the target, with a pin
				// mass of 20.
				if(velocity < 1.0f && _wheelDegree > (_bonusWheelDegree + 5.0f) &&  _wheelDegree < (_bonusWheelDegree + 10.0f))
				{
					float weight = 20;
					if(velocity > 1.2)
						weight  = 16;
					
					JointSpring spring = new JointSpring();
					
					spring.damper = 0.5f;
					spring.spring = 7.0f;
					_hingeJoint.spring = spring;
					
					_firingPinRB.mass = weight;
					
					_rotating = false;
					EndSpinWheel();
					return;
				}
				
			}
			
			// Reached only when the wheel was not stopped this step.
			_lastDegree = _wheelDegree;
		}
		
		// After 15 seconds the spin ends wherever the wheel is, so the result is always shown.
		if(Time.time - _startTime > 15.0f)
		{
			Debug.LogError("wheel not to dest dgree, current : " + _wheelDegree + " , dest: " + _bonusWheelDegree);
			
			_rotating = false;
			
			EndSpinWheel();
			
		}
			
	}
	
	void OnCollisionEnter(Collision collisionInfo) {
		
	}	
	
	void OnCollisionStay(Collision collisionInfo) {
		
	}	
	
	void OnCollisionExit(Collision collisionInfo) {
		
	}
	
	/// <summary>
	/// While the button is held, the handle follows the mouse ray at the first hit depth, with the
	/// grabbed body's drag raised. On release, the body's old drag values come back, the body is
	/// released, and a spin starts.
	/// </summary>
	IEnumerator DragObject(float distance)
	{
		float oldDrag = springJoint.connectedBody.drag;
		float oldAngularDrag = springJoint.connectedBody.angularDrag;
		
		springJoint.connectedBody.drag = drag;
		springJoint.connectedBody.angularDrag = angularDrag;
		Camera mainCamera = FindCamera();
		while (Input.GetMouseButton(0))
		{
			
			Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			springJoint.transform.position = ray.GetPoint(distance);
			
	
			
			yield return null;
		}
		
		if (springJoint.connectedBody)
		{
			springJoint.connectedBody.drag = oldDrag;
			springJoint.connectedBody.angularDrag = oldAngularDrag;
			springJoint.connectedBody = null;
		}
		
		DoSpin();
	}
	
	/// <summary>
	/// Uses a Camera on this object if one exists, otherwise the scene's main camera.
	/// </summary>
	Camera FindCamera()
	{
		if (GetComponent<Camera>())
		{
			return GetComponent<Camera>();
		}
		else
		{
			return Camera.main;
		}
	}
	
#endregion

}
