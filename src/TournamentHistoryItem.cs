using UnityEngine;

public class TournamentHistoryItem : MonoBehaviour
{
    [SerializeField]
    private UISprite _slotIcon;
    [SerializeField]
    private UILabel _timeLabels;
    [SerializeField]
    private UILabel _placeLabels;
    

    private Transform anchorTarget;

    private UISprite uiSpr;

    void Awake()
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
}
