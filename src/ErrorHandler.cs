/*
 * Shows a network-error popup under the scene's UIRoot for codes 200 and 208, and ignores every
 * other code. OnError also reports a "spin_outTime" event to the web service and to Umeng. It then
 * suppresses the popup within 60 seconds of the last one. OnErrorWithMsg shows the popup without
 * that check. Both methods restart the 60-second window through the shared static timestamp.
 */
using System;
using UnityEngine;

using DALROVAN.Protocol;
using DALROVAN.Protocol.slot;

public class ErrorHandler : MonoBehaviour {
    const string _errorPrefebPath = "Prefabs/networkErroUI";
    const float OUT_TIME_ERROR_INTERVAL = 60;
    static ErrorHandler _inst;
    public static ErrorHandler Instance
    {
        get
        {
            // Creates a host GameObject on first access.
            if(_inst == null) _inst = new GameObject("ErrorHandler").AddComponent<ErrorHandler>();
            return _inst;
        }
    }
    /// <summary>
    /// Time.time of the last popup. A value of 0 means none has been shown yet, which the check
    /// treats as no throttling.
    /// </summary>
    static float _outTimeErrorStart;

    void Awake()
    {
      
    }
    /// <summary>处理错误类型</summary>
    public static void OnError(int errorCode)
    {
		switch(errorCode)
		{
			case 200:
			case 208:
				WebServiceClient.Instance().SendUserAnalysisToServer("spin_outTime");
				Umeng.Analytics.Event("spin_outTime");
				// If the last popup was at 100s, a timeout at 130s is skipped and one at 160s
				// shows again. The analytics above are sent in both cases.
				if(_outTimeErrorStart != 0 && Time.time < _outTimeErrorStart + OUT_TIME_ERROR_INTERVAL) 
			    {
			        break;
			    }
                GameObject goErroPrefeb = Resources.Load<GameObject>(_errorPrefebPath);
                UIRoot uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
                // Without a UIRoot in the scene, no popup appears and the timestamp stays
                // unchanged, so the next error tries again.
                if(uiRoot!=null)
                {
                    GameObject erro = NGUITools.AddChild(uiRoot.gameObject,goErroPrefeb);
                    erro.transform.localScale = new Vector3(3.1f,3.1f,1);
                    _outTimeErrorStart = Time.time;
                }
				break;
		}
	}
    public static void OnErrorWithMsg(int errorCode,string msg)
    {
        switch(errorCode)
        {
            case 200:
            case 208:
                GameObject goErroPrefeb = Resources.Load<GameObject>(_errorPrefebPath);
                UIRoot uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
                if(uiRoot!=null)
                {
                    GameObject erro = NGUITools.AddChild(uiRoot.gameObject,goErroPrefeb);
                    erro.transform.localScale = new Vector3(3.1f,3.1f,1);
                    _outTimeErrorStart = Time.time;
                }
                break;
        }
    }
    public void OnGameError(int errorCode)
    {
      
    }
}
