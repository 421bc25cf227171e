using UnityEngine;

public class UIBase : MonoBehaviour
{
    public UIBase()
    {
    }

    // Use this for initialization
    void Start()
    {

    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    public bool IsShowing()
    {
        return this.gameObject.activeSelf;
    }

    public void Show()
    {
    }

    public void Close()
    {

    }
}
