/*
 * Pulses x and y scale between the scale taken in Awake and targetPulseScale, restarting each
 * cycle while runContinuously is set. StopPulse puts the Awake scale back.
 */
using UnityEngine;

public class PulseScale : MonoBehaviour
{

	private Vector3 pulseStartScale;

	public float targetPulseScale = 1.2f;
	public float pulseSpeed = 0.5f;
	public bool runContinuously = true;

	private bool isPulsing = false;
	private float pulseTime = 0;

	public bool pulseOnAwake = false;


	void Awake()
	{
		pulseStartScale = transform.localScale;
		if (pulseOnAwake)
			Pulse();
	}
	
	void Update()
	{
		if (isPulsing)
		{
			if (pulseTime > 2)
			{
				transform.localScale = new Vector3(pulseStartScale.x,pulseStartScale.y,pulseStartScale.z);
				if (runContinuously == false)
					isPulsing = false;
				else
					pulseTime = 0;
			}
			else
			{
				// PingPong rises from 0 to 1 and falls back as pulseTime goes from 0 to 2. With
				// pulseSpeed 0.5, one cycle takes 4 seconds.
				float p = Mathf.PingPong(pulseTime,1);
				transform.localScale = new Vector3(Mathf.Lerp(pulseStartScale.x,targetPulseScale,p),Mathf.Lerp(pulseStartScale.y,targetPulseScale,p),pulseStartScale.z);
				pulseTime += Time.deltaTime * pulseSpeed;
			}
		}
	}

	public void Pulse()
	{
		isPulsing = true;
		pulseTime = 0;
	}


	public void SetContinuous(bool state)
	{
		runContinuously = state;
	}

	public void StopPulse(bool destroy = true)
	{
		// With the default true the component is removed. With false it stays, so Pulse can
		// restart it.
		transform.localScale = pulseStartScale;
		if (destroy)
			DestroyObject(this);
		else
		{
			runContinuously = false;
			isPulsing = false;
			pulseTime = 0;
		}
	}
	
}
