/*
 * Popup whose only behaviour is closing: OnClose destroys it after 0.4 seconds.
 */
using UnityEngine;


public class JackpotNetUI : MonoBehaviour {


    void Start ()
    {

    }
	void Update () {
	
	}
    public void OnClose()
    {
        GameObject.Destroy(gameObject,0.4f);
    }


}
