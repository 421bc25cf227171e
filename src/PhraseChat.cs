/*
 * Each child of this panel is a phrase button: a click sends that phrase through
 * OtherPlayersInRoom.ShowShortWords, then hides the panel and destroys it a second later.
 */
using UnityEngine;

public class PhraseChat : MonoBehaviour {

	void Start () {		
		foreach(Transform child in this.transform)
		{
			UIEventListener.Get(child.gameObject).onClick = ShortWordsOnClick;
		}
	}
	
	public void ShortWordsOnClick(GameObject go)
	{
		OtherPlayersInRoom.Instance.ShowShortWords( go);
		this.gameObject.SetActive(false);
		Destroy(this.gameObject,1.0f);
	}
	
	public void OnClose()
	{
		TweenScale tween = this.gameObject.GetComponent<TweenScale>();
		tween.PlayReverse();
		// The chat button returns after 0.5 s, once the reverse scale tween has had time to play.
		StartCoroutine(Utilities.DelayAction(0.5f, () => OtherPlayersInRoom.Instance.ShowPhraseChatBtn()));

	}
}
