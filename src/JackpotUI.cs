/*
 * Jackpot popup for one slot game. Start sets the icon sprite from _slotId, which must be assigned
 * before then, and OnClose destroys the popup after 0.4 seconds.
 */
using UnityEngine;

public class JackpotUI : MonoBehaviour {
    [SerializeField] UISprite _slotIcon;
    public string _slotId;


    void Start () {
        _slotIcon.spriteName = DataStoreAgent.getMainSpriteName(_slotId, false);
	}

    public void OnClose()
    {
        GameObject.Destroy(gameObject,0.4f);
    }
    void Update()
    {

    }
}
