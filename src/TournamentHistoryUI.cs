using UnityEngine;

public class TournamentHistoryUI : MonoBehaviour
{
    public GameObject _itemPrefeb;
    public GameObject _rootGO;
    private const int ITEM_COUNT = 5;

    void Awake()
    {
        for (int i = 0; i < ITEM_COUNT; i++)
        {
            GameObject gObject = NGUITools.AddChild(_rootGO, _itemPrefeb);
            gObject.SetActive(true);
        }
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
