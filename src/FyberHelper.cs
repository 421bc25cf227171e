/*
 * Start reads the app key and the player's uid into locals; the callback logs exception messages
 * sent from the native SDK as errors.
 */
using UnityEngine;

public class FyberHelper:MonoBehaviour {
    string m_fyberStr = "<FYBER_APP_KEY>";

    // Use this for initialization
    void Start ()
    {
        string str = m_fyberStr;
        string uid = DataStoreAgent.Instance().Uid;
    }  
    
    public void OnNativeExceptionReceivedFromSDK(string message)  
    {  
        Debug.LogError ("Recv Fyber Exception : " + message);
    }  
    
   }
