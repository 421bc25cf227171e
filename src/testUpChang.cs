using UnityEngine;

public class testUpChang : MonoBehaviour
{
    public float speed = 1f;

	// Use this for initialization
	void Start ()
    {
    }

	// Update is called once per frame
	void Update ()
    {
        gameObject.GetComponent<UISprite>().fillAmount += Time.deltaTime * speed;
	}
}
