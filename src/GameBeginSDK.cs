/*
 * Bridges an Android SDK for login, play reporting, payment and a floating menu by calling named
 * Java methods on the static activity field of the class in FULL_CLASS_NAME. Each method looks up
 * the class and activity anew, then invokes one method with string arguments. The instance comes
 * from GameSingleton, and on quit the component logs out and then hides the floating menu.
 */
using UnityEngine;

public class GameBeginSDK : MonoBehaviour
{

    public GameBeginSDK() { }

	private static GameBeginSDK mInst;
	private static string FULL_CLASS_NAME = "com.tortezo.MainActivity";
	private static string JAVA_OBJ_NAME = "currentActivity";

	public static GameBeginSDK Inst
	{
		get{
			if( mInst == null )
				mInst = (GameBeginSDK)GameSingleton.GetInstance("GameBeginSDK");
			return mInst;
		}
	}

	public void GameBeginLogin()
	{
		// AndroidJavaClass works only in an Android player, so these calls need an Android build.
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		jObject.Call("GameBeginLogin");  
		jObject.Dispose(); jc.Dispose();
	}


	public void GameBeginLogout()
	{
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		jObject.Call("GameBeginLogout");  
		jObject.Dispose(); jc.Dispose();
	}

	public void GameBeginPlay(string id,string name,string level,string coin)
	{
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		jObject.Call("GameBeginPlay", id, name, level, coin);  
		jObject.Dispose(); jc.Dispose();
	}

	public void GameBeginPay(string order)
	{
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		// The Java method here is JavaGameBeginPay, and a fixed second string is passed with the
		// order.
		jObject.Call("JavaGameBeginPay", order, "asdffdsa");
		jObject.Dispose(); jc.Dispose();
	}

	public void FloatMenuOn()
	{
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		jObject.Call("FloatMenuOn");
		jObject.Dispose(); jc.Dispose();
	}

	public void FloatMenuOff()
	{
		AndroidJavaClass jc = new AndroidJavaClass(FULL_CLASS_NAME);  
		AndroidJavaObject jObject = jc.GetStatic<AndroidJavaObject>(JAVA_OBJ_NAME);  
		jObject.Call("FloatMenuOff");
		jObject.Dispose(); jc.Dispose();
	}

    void OnApplicationQuit()
    {
        GameBeginLogout();
        FloatMenuOff();
    }
}
