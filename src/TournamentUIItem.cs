/*
 * Turns a tournament list entry into a button. Clicking its slot icon sets the SDK's tournament
 * flag, then asks DataStoreAgent to load the scene for this entry's slot id.
 */
using UnityEngine;

public class TournamentUIItem : MonoBehaviour
{
    public UISprite _slotIcons1;
    public UILabel _prizePoolLabels;
    public UILabel _timeLabels;
    public UILabel _playersLebals;
    public UILabel _titleLabel;
    public UISlider _timeSliders;

    public string _slotId;
    public GameObject _lockGO;
    public GameObject _downloadGO;
    /// <summary>
    /// 启动
    /// </summary>
    void Awake()
    {
        // Assigning onClick replaces any handler set before. _slotIcons1 must be assigned in the
        // Inspector, or this throws.
        UIEventListener.Get(_slotIcons1.gameObject).onClick = OnSlotClick;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Icon点击
    /// </summary>
    public void OnSlotClick(GameObject go)
    {

        // The flag is set before the scene load is requested.
        HitMillionsCasinoSDK._isInTourmament = true;

        DataStoreAgent.Instance().LoadScene(_slotId, 1);
    }
}
