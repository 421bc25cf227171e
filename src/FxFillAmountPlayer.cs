/*
 * Animates a sprite's fill amount in discrete steps, splitting the range up to fillFullAmount into
 * shutAmout equal steps. Setting fillAdd, fillLess or resetFill from outside makes the next Update
 * move the step counter and compute a new wantFillAmount. These flags are one-shot and are cleared
 * once handled. While fxActive is set, each frame moves the fill toward the target at speed units
 * per second. The goFx objects switch on once the fill rises past fxOnFillAmout, and switch off
 * once it drops to fxOffFillAmount.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (Animation))]
public class FxFillAmountPlayer : MonoBehaviour {
	public float speed = 1.0f;
	public GameObject[] goFx;
	public float fxOnFillAmout;
	public float fxOffFillAmount;
	public float wantFillAmount;
	public float fillFullAmount;
	public int shutAmout;
	public bool fxActive;
	public bool fillAdd;
	public bool fillLess;
	public bool shootFx;
	public bool resetFill;

	private int CurrentAmount;	

	private float fillTemp;

	// Use this for initialization
	void Start ()
	{
		GetComponent<UISprite>().fillAmount=0.0f;
		fillTemp=0.0f;
		if(CurrentAmount==0)
			CurrentAmount=shutAmout;
		initFill();

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(fillAdd){
			NumberAdd();
		}

		if(fillLess){
			NumberLess();
		}

		if(resetFill){
			CurrentAmount=shutAmout;
			initFill();
			resetFill=false;
		}

		if(fxActive)
		{
			if(wantFillAmount-GetComponent<UISprite>().fillAmount>0.0f)
			{
				fillAmountAdd();
				
				if (fillTemp>=fxOnFillAmout)
					fxOn();
				
				if(fillTemp>=wantFillAmount)
				{
					fxActive=false;
				}
			}
			else if(wantFillAmount-GetComponent<UISprite>().fillAmount<0.0f)
			{
				fillAmountLess();
				
				if (fillTemp<=fxOffFillAmount)
					fxOff();
				
				if(fillTemp<=wantFillAmount)
				{
					fxActive=false;
				}
			}
		}
	}

	private void NumberAdd(){
		// Example: fillFullAmount 1 and shutAmout 4 give steps of 0.25, so three steps target
		// 0.75.
		float fillPerAmount=fillFullAmount/shutAmout;
		CurrentAmount++;

		if(CurrentAmount>=shutAmout)
				CurrentAmount=shutAmout;

		wantFillAmount=(CurrentAmount)*fillPerAmount;
		fxActive		=		true;
		fillAdd			=		false;
	}

	private void NumberLess(){
		float fillPerAmount=fillFullAmount/shutAmout;
		CurrentAmount--;

		if(CurrentAmount<=0)
				CurrentAmount=0;

		wantFillAmount=(CurrentAmount)*fillPerAmount;
		fxActive		=		true;
		fillLess		=		false;
	}
	
	private void fillAmountAdd()
	{
		if(fillTemp<1.0f)
		{
			// Each frame adds deltaTime times speed, so the last step can end slightly past
			// wantFillAmount before fxActive stops movement.
			fillTemp=GetComponent<UISprite>().fillAmount+Time.deltaTime*speed;
			GetComponent<UISprite>().fillAmount=fillTemp;
		}
	}
	
	private void fillAmountLess()
	{
		if(fillTemp>0.0f)
		{
			fillTemp=GetComponent<UISprite>().fillAmount-Time.deltaTime*speed;
			GetComponent<UISprite>().fillAmount=fillTemp;
		}
	}

	
	private void fxOn()
	{
		foreach(GameObject fxlist in goFx){
			fxlist.SetActive(true);
		}
	}

	
	private void fxOff()
	{
		foreach(GameObject fxlist in goFx){
			fxlist.SetActive(false);
		}
	}

	public void ShootingFx(){
		if(shootFx){
			Debug.Log("shooting Fx");
		}
	}
	
	private void initFill()
	{
		wantFillAmount=fillFullAmount/shutAmout*CurrentAmount;
		fxActive=true;
	}
		
	private void OnFinished()
	{
	}
}
