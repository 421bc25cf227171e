/*
 * Tiles a background texture downward to fill the height of this object's UIPanel by cloning a
 * template object at Start.
 */
using UnityEngine;

public class HelpBGTexture : MonoBehaviour {
	
	[SerializeField] private float textureHeight;
	[SerializeField] private GameObject textureGO;
	[SerializeField] private Vector3 startPosition = new Vector3(0, 0, 0);

	private int textureMount;

	void Start () {
		CreatBGTexture();
	}

	void onChange() {
	}

	void CreatBGTexture() {
		//产生的个数
		textureMount = Mathf.CeilToInt(gameObject.GetComponent<UIPanel>().GetWindowSize().y / textureHeight) + 1;
		//克隆产生
		for (int i = 1; i < textureMount; i++) {
			GameObject temp = Instantiate(textureGO) as GameObject;
			temp.transform.parent = textureGO.transform.parent;
			temp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			temp.transform.localPosition = new Vector3(0, textureGO.transform.localPosition.y - i*textureHeight, 0);

		}
	}
}
