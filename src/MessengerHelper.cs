/*
 * Keeps one MessengerHelper that survives scene loads and calls Messenger.Cleanup whenever it is
 * disabled; main returns the instance that Awake set, or else finds or creates one.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    private void Awake()
    {
        _instance = this;
        this.useGUILayout = false;
        DontDestroyOnLoad(this);
    }

    private static MessengerHelper _instance;

    public static MessengerHelper main
    {
        get
        {
            if (_instance == null)
            {
                // Reuses an existing object named MessengerHelper before creating a new one.
                GameObject obj = GameObject.Find("MessengerHelper");
                if (obj == null)
                    _instance = new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
                else
                    _instance = obj.GetComponent<MessengerHelper>();
            }

            return _instance;
        }
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
