using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S10DragWheel : MonoBehaviour
{
	[SerializeField]
	private bool attachToCenterOfMass;
	[SerializeField]
	private GameObject _gameResult;
	[SerializeField]
	private GameObject _wheelGameObj;

	private GameObject _firingPinObj;
	private MotionMethod motionMethod;
	private SpringJoint springJoint;

	[SerializeField]
	private Camera _wheelCamera;

	#region WheelGame
	private float _wheelDegree;
	private Transform _transform;
	private Rigidbody mRb;
	private Rigidbody _firingPinRB;
	private HingeJoint _hingeJoint;
	public ForceMode m_ForceMode;
	private bool _spinedWhell;
	private bool _rotating;
	private Vector3 vecPos = new Vector3(1.9f, 18.5f, -0.4f);
	private float velocityMultiplier = 200f;
	private float moveMultipler = 5f;
	private float _startTime;
	private float _lastDegree;
	private Quaternion _origin = new Quaternion(0f, 0f, 0f, 1f);

	[SerializeField]
	private float spring = 50.0f;
	// The dampness of the attracted object
	// At 0, the movement will never stop
	// At 1, the movement will stop quickly
	[SerializeField]
	private float damper = 5.0f;
	// Rigidbody drag
	[SerializeField]
	private float drag = 10.0f;
	// Rigidbody angular drag
	[SerializeField]
	private float angularDrag = 5.0f;
	[SerializeField]
	private float distance = 0.2f;

	private bool _setMass;

	public int _bonusMultiple = 50;
	private int _bonusWheelDegree = 70;

	private int _baseBet;

	#endregion

	#region CameraEffect
	[SerializeField]
	private float wheelOldY = 20f;

	[SerializeField]
	private float exitWheelY = 26.6f;
	[SerializeField]
	private float exitDuring = 0.5f;
	[SerializeField]
	private float moveToY = 22.6f;
	[SerializeField]
	private float fielOfView = 31f;
	[SerializeField]
	private float during = 3f;
	[SerializeField]
	private float delay = 0.1f;

	public AnimationCurve movetoAnimCurve;
	public AnimationCurve exitMovetoAnimCurve;

	private bool _exitGaming;
	#endregion

	private System.Action _callBackSpined;
	private DALROVAN.Data.IMiniGameResult _result;

	[SerializeField]
	private float resultDelay = 1.5f;

	[SerializeField]
	private float exitDelay;

	void Awake()
	{
		Messenger.AddListener<DALROVAN.Data.IMiniGameResult, System.Action>("GAME_MSG_WHEEL_INITIALIZE", OnWheelGameInit);
		Messenger.AddListener("GAME_MSG_DO_SPIN", OnSpin);
		Messenger.AddListener("EXIT_WHEEL_GAME", OnExitWheelGame);
		_transform = transform;
	}

	void OnDestroy()
	{
		Messenger.RemoveListener<DALROVAN.Data.IMiniGameResult, System.Action>("GAME_MSG_WHEEL_INITIALIZE", OnWheelGameInit);
		Messenger.RemoveListener("GAME_MSG_DO_SPIN", OnSpin);
		Messenger.RemoveListener("EXIT_WHEEL_GAME", OnExitWheelGame);
	}

	void Start()
	{
		mRb = GetComponent<Rigidbody>();
		//reset
		_wheelDegree = Random.Range(0, 359);
		if (7 < _wheelDegree % 20 && _wheelDegree % 20 < 13)
		{
			if (_wheelDegree % 20 < 10)
				_wheelDegree -= 3;
			else
				_wheelDegree += 3;
		}

		mRb.MoveRotation(Quaternion.Euler(0, 0, _wheelDegree));

		if (springJoint == null)
		{
			GameObject go = new GameObject("RigidbodyDragger");
			go.transform.parent = transform;
			Rigidbody body = go.AddComponent<Rigidbody>();
			springJoint = go.AddComponent<SpringJoint>();
			body.isKinematic = true;
		}
	} 

	void EndSpinWheel()
	{
		StartCoroutine(DelayAction(resultDelay, ()=>{
			_gameResult.SetActive(true);
			Messenger.Broadcast<DALROVAN.Data.IMiniGameResult, System.Action>("GAME_MSG_END_SPIN_WHEEL", _result, _callBackSpined);
		}));
	}

	public void OnWheelGameInit(DALROVAN.Data.IMiniGameResult result, System.Action action)
	{
		_exitGaming = false;

		_bonusMultiple = result.Multiplier;
		_result = result;
		_callBackSpined = action;
		_baseBet = result.Multiplier != 0 ? result.BonusPayout / result.Multiplier : 0;


		ResetWheelData();
	}

	public void OnExitWheelGame()
	{
		_exitGaming = true;
		Vector3 vec = _wheelCamera.transform.localPosition;
		Vector3 exitVec = new Vector3(vec.x, exitWheelY, vec.z);
		StartCoroutine(WheelCameraEffect(_wheelCamera,
		                                 exitVec,
		                                 fielOfView,
		                                 exitDuring,
		                                 exitDelay,
		                                 true));
	}

	IEnumerator WheelCameraEffect(Camera cam, Vector3 moveTo, float viewScaleTo, float duration, float delay, bool isExit)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);

		AnimationCurve animCurve = movetoAnimCurve;
		if (isExit)
			animCurve = exitMovetoAnimCurve;

		float startTime = Time.time;
		float startScale = cam.fieldOfView;
		Vector3 startPos = cam.transform.localPosition;
		while (Time.time < startTime + duration)
		{
			float par = (Time.time - startTime) / duration;
			Vector3 delta = moveTo - startPos;
			Vector3 dst = startPos + delta * animCurve.Evaluate(par);
			cam.transform.localPosition = dst;

			float deltaView = viewScaleTo - startScale;
			float dstView = startScale + deltaView * animCurve.Evaluate(par);

			cam.fieldOfView = dstView;
			yield return null;
		}

		if (isExit)
		{
			cam.transform.localPosition = new Vector3(moveTo.x, wheelOldY, moveTo.z);
			_wheelGameObj.SetActive(false);
			Messenger.Broadcast("Exit_Bonus_Wheel");
		}
    }

	void OnSpin()
	{
		DoSpin();
	}
	void DoSpin()
	{
		if (_exitGaming)
			return;

		Messenger.Broadcast("GAME_MSG_WHEEL_SPIN_BUTTON_STATE");
		Vector3 vec = _wheelCamera.transform.localPosition;
		Vector3 moveto = new Vector3(vec.x, moveToY, vec.z);
		Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollWheel", false);
		StartCoroutine(WheelCameraEffect(_wheelCamera,
		                                 moveto,
		                                 fielOfView,
		                                 during,
		                                 delay,
		                                 false));

		ResetWheelData();
		_spinedWhell = true;
		_rotating = true;
	}

	void ResetWheelData()
	{
		_spinedWhell = false;
		_lastDegree = -360f;
		
		_setMass = false;
		
		_spinedWhell = false;
		
		_setMass = false;
		
		_rotating = false;
		
		_startTime = Time.time;
		
		_bonusWheelDegree = GetRandomDegreeByMultiple(_bonusMultiple);
		
		Transform wedge = transform.parent.Find("wedge");
		_firingPinObj = wedge ? wedge.gameObject : null;

		if (_firingPinObj)
		{
			_firingPinRB = _firingPinObj.GetComponent<Rigidbody>();
			_hingeJoint = _firingPinObj.GetComponent<HingeJoint>();
		}
		else
		{
			Debug.LogError("is your fault!!!!!!!");
		}
	}

	int GetRandomDegreeByMultiple(int multiple)
	{
		if (multiple == 0)
			multiple = 100;

		List<int> degreeList = new List<int>();
		int index = 0;
		for (index = 0; index <= PandoraConst.wheelPayDegree.GetUpperBound(0); index++)
		{
			if (PandoraConst.wheelPayDegree[index, 0] == 0)
				break;
			
			if (PandoraConst.wheelPayDegree[index, 0] == multiple)
				degreeList.Add((int)PandoraConst.wheelPayDegree[index, 1]);
		}

		int degree = degreeList[0];
		int count = degreeList.Count;
		if (count > 1)
		{
			int selectedIndex = Random.Range(0, degreeList.Count);
			degree = degreeList[selectedIndex];
		}
		return degree;
	}

	void FixedUpdate()
	{
		if (_rotating == false)
		{
			return;
		}
		
		_wheelDegree = (Quaternion.Angle(_transform.localRotation, _origin));
		if (_transform.localRotation.w < 0)
		{
			if (_transform.localRotation.z > 0)
			{
				_wheelDegree = 360f - _wheelDegree;
			}
		}
		else
		{
			if (_transform.localRotation.z < 0)
			{
				_wheelDegree = 360f - _wheelDegree;
			}
		}
		
		_wheelDegree = 360f - _wheelDegree;

		if (!_setMass)
		{
			float num2 = 0f;
			float num1 = 0f;
			if (Time.time - _startTime > 6f)
			{
				_firingPinRB.mass = 0.3f;
				
				_lastDegree = (float)_wheelDegree;
				_setMass = true;
				
			}
			else
			{
				if (Time.time - _startTime < 0.2f)
				{
					num1 = 50f;
					num2 = num2 * 1f;
				}
				else
				{
					if (Time.time - _startTime < 0.4f)
					{
						num1 = 250f;
						num2 = num2 * 1f;
					}
					else
					{
						if (Time.time - _startTime < 0.6f)
						{
							num1 = 500f;
							num2 = num2 * 1f;
						}
						else
						{
							if (Time.time - _startTime < 0.8f)
							{
								num1 = 800f;
								num2 = num2 * 1f;
							}
							else
								if (Time.time - _startTime < 0.85f)
							{
								num1 = 1000f;
								num2 = num2 * 1f;
							}
							else
										if (Time.time - _startTime < 1 )
							{
								num1 = 10000f;
								num2 = num2 * 1f;
							}
			
							else
							{
								num2 = 500000f;
								num1 = 10f;
							}
						}
						
					}
					
				}
				
				mRb.AddForceAtPosition(new Vector3(-num1, -num2, 0f), vecPos);
				mRb.AddTorque(Vector3.up * 0f);
				
			}
			
			return;
		}
		
		float delta = (float)(_wheelDegree - _lastDegree);
		
		if ((float)_wheelDegree < _lastDegree)
			delta = (float)(360 + _wheelDegree - _lastDegree);
		
		
		if (delta < 2)
		{
			float scrrDis = (_bonusWheelDegree - _wheelDegree + 360)%360;
			
			//correct
			if (_wheelDegree > _bonusWheelDegree + 5 && _wheelDegree < _bonusWheelDegree + 10)
			{
				if (delta > 0.8f)
					mRb.angularDrag = 10;

				float wm = 12;
				
				if (delta > 1.2)
					wm = 16;
				
				JointSpring a = new JointSpring()
				{
					damper = 0.6f,
					spring = 8f
				};
					
				_hingeJoint.spring = a;
				_firingPinRB.mass = wm;
				_rotating = false;

				EndSpinWheel();
				return;
			}
			
			//behind  borther
			if (scrrDis > 90 && scrrDis < 351)
			{
				mRb.AddForceAtPosition(new Vector3(-50, -100, 0), vecPos);

				_firingPinRB.mass = 0.1f;
				JointSpring a = new JointSpring()
				{
					damper = 0.15f,
					spring = 2f
				};

				_hingeJoint.spring = a;
				
				
				_firingPinRB.drag = 0f;
			}
			else if (scrrDis > 60) // ahead brother 
			{
				
				if (delta > 1.8f)
					mRb.AddForceAtPosition(new Vector3(50, 10, 0), vecPos);
				else
				if (delta > 1.4f)
					mRb.AddForceAtPosition(new Vector3(50, -50, 0), vecPos);
				else
					mRb.AddForceAtPosition(new Vector3(50, -80, 0), vecPos);
				
				_firingPinRB.mass = 0.15f;
			}
			else if (scrrDis > 30 ) //behind == 
			{
				if (delta < 1.3f)
				{
					mRb.AddForceAtPosition(new Vector3(-5, -40, 0), vecPos);
					_firingPinRB.mass = 0.1f;
				}
				else
				mRb.AddForceAtPosition(new Vector3(-5, -30, 0), vecPos);
			}
			else if (scrrDis > 10 ) //behind brother
			{
				if (delta > 5f)
				{
					_firingPinRB.mass = 1.5f;
				}
				else
					if (delta > 1.3f && scrrDis < 20)
				{
					_firingPinRB.mass = 0.5f;
				}
				else
				{
					_firingPinRB.drag = 100;
					
					_firingPinRB.mass = 0.1f;
					if (scrrDis > 15)
					{
						if (delta < 1)
							mRb.AddForceAtPosition(new Vector3(-20,-15, 0), vecPos);
						else
							mRb.AddForceAtPosition(new Vector3(-10,-5, 0), vecPos);
					}
					else
					{
						if (delta < 0.5)
							mRb.AddForceAtPosition(new Vector3(-20, -10, 0), vecPos);
						else
							mRb.AddForceAtPosition(new Vector3(-5,-2, 0), vecPos);
					}
					
					JointSpring a = new JointSpring()
					{
						damper = 0.1f,
						spring = 2f
					};
					
					_hingeJoint.spring = a;
					
					_firingPinRB.drag = 0f;

				}
			}
			else
			{
				float wm = 12;
				
				if (delta > 1.2f)
					wm = 16;
				
				if (_bonusWheelDegree >= 350)
				{
					if (((_wheelDegree > _bonusWheelDegree + 2.1)
					     && (_wheelDegree < _bonusWheelDegree + 10.1))
					    || ((_wheelDegree > 0)
					    && (_wheelDegree < 8.1f)))
					{
						
						if (delta > 0.8f)
							mRb.angularDrag = 10;
						
						JointLimits limit = new JointLimits()
						{
							max = 35
						};
						
						_hingeJoint.limits = limit;
						
						_firingPinRB.mass = wm;
						JointSpring a = new JointSpring()
						{
							damper = 0.5f,
							spring = 7f
						};
						
						_hingeJoint.spring = a;
						_rotating = false;
						
						EndSpinWheel();
						return ;
					}
				}
				else
				if ((_wheelDegree > _bonusWheelDegree + 2 && _wheelDegree < _bonusWheelDegree + 18))
				{
					
					JointLimits limit = new JointLimits()
					{
						max = 35
					};
					
					_hingeJoint.limits = limit;

					JointSpring a = new JointSpring()
					{
						damper = 0.5f,
						spring = 7f
					};
					
					_hingeJoint.spring = a;
					
					if (delta > 0.8f)
						mRb.angularDrag = 10;
					
					_firingPinRB.mass = wm;
					_rotating = false;
					
					EndSpinWheel();
					return;
				}
				
				if (_wheelDegree > _bonusWheelDegree + 8 && _wheelDegree < _bonusWheelDegree + 15)
				{
					
					if (delta > 0.8f)
						mRb.angularDrag = 10;

					JointSpring a = new JointSpring()
					{
						damper = 0.5f,
						spring = 7f
					};
					
					_hingeJoint.spring = a;
					
					_firingPinRB.mass = 20;
					_rotating = false;
					
					EndSpinWheel();

				}
			}

			if (delta < 1 && _wheelDegree > _bonusWheelDegree + 5 && _wheelDegree < _bonusWheelDegree + 10)
			{
				float wm = 20;

				if (delta > 1.2)
					wm = 16;

				JointSpring a = new JointSpring()
				{
					damper = 0.5f,
					spring = 7f
				};

				_hingeJoint.spring = a;
				_firingPinRB.mass = wm;
				_rotating = false;

				EndSpinWheel();
				return;
			}
		}
		_lastDegree = (float)_wheelDegree;
		

		if ((Time.time - _startTime) > 15)
		{
			Debug.LogError("wheel not to dest dgree, current : " + _wheelDegree + " , dest: " + _bonusWheelDegree);
			_rotating = false;
			EndSpinWheel();
		}
	}

	IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		callback();
	}

	void Update()
	{
		if (_spinedWhell)
		{
			return;
		}

		if (!Input.GetMouseButtonDown(0))
			return;
	
		Camera mainCamera = FindCamera();

		RaycastHit hit;
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);

		if (!Physics.Raycast(ray, out hit, 1000f))
			return;
		
		if (!hit.rigidbody || hit.rigidbody.isKinematic)
			return;
		
		if (springJoint == null)
		{
			GameObject go = new GameObject("RigidbodyDragger");
			go.transform.parent = transform;
			Rigidbody body = go.AddComponent<Rigidbody>();
			springJoint = go.AddComponent<SpringJoint>();
		}

		springJoint.transform.position = hit.point;
		
		if (attachToCenterOfMass)
		{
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
		
		StartCoroutine(DragObject(hit.distance));
    }

	private IEnumerator DragObject(float distance)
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

	void OnCollisionEnter(Collision collisionInfo)
	{
	}

	void OnCollisionStay(Collision collisionInfo)
	{

	}

	void OnCollisionExit(Collision collisionInfo)
	{

	}

}
