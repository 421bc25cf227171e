/*
 * One tournament card. TournamentUI fills its labels and _slotId, and clicking the slot icon turns
 * on tournament mode and then loads that slot's scene.
 */
using UnityEngine;

public class TournamentUIItem2 : MonoBehaviour
{
    public UISprite _slotIcon;
    public UILabel _prizePoolLabel;
    public UILabel _entryFeeLabel;
    public UILabel _timeLabel;
    public UILabel _playersLebal;
    public string _slotId;

    void Awake()
    {
        UIEventListener.Get(_slotIcon.gameObject).onClick = OnSlotClick;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnSlotClick(GameObject go)
    {
        // This is set before LoadScene is called, so the flag is already true when the load
        // starts.
        HitMillionsCasinoSDK._isInTourmament = true;
        DataStoreAgent.Instance().LoadScene(_slotId, 1);
    }
}
