/*
 * Click handler that opens the short-words panel through OtherPlayersInRoom, then hides its own
 * button.
 */
using UnityEngine;
using DALROVAN.Protocol;

public class BtnPhraseChat : MonoBehaviour {
    const int PLAYER_NUM = 6;
    void Awake()
    {
    }
    public void OnClick()
    {
        OtherPlayersInRoom.Instance.ShowShortWordsUI();
        this.gameObject.SetActive(false);
    }
}
