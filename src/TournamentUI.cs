/*
 * Builds a horizontal row of tournament cards from the shared model and refreshes each card's
 * countdown every frame. Awake registers the static instance and regenerates the model's entries.
 * The first Show, while the scroll root is inactive, creates one card per entry; later calls slide
 * the existing cards in again. Update pairs model entries with cards by list index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TournamentUI : MonoBehaviour
{
    private static TournamentUI _inst;

    public GameObject _viewGO;
    public GameObject _itemPrefeb;
    public GameObject _scrollViewRoot;
    public List<ToutnamentItem> toutnamentItems;
    public List<TournamentUIItem2> _items;

    /// <summary>
    /// Cards are snapped back to this position when the slide-in is replayed.
    /// </summary>
    private Vector3 _pos = new Vector3(700, 0, 0);
    /// <summary>
    /// Card i rests at x = -360 + 220 * i, so five cards sit at -360, -140, 80, 300 and 520.
    /// </summary>
    private int _startX = -360;
    private int _itemWidth = 220;
    private StringBuilder sb = new StringBuilder();
    private float par;
    private TimeSpan span;
    private DateTime expireTime;

    public static TournamentUI Inst
    {
        get { return _inst; }
    }

    void Awake()
    {
        _inst = this;
        ToutnamentModel.Inst.GenTestData();
        toutnamentItems = ToutnamentModel.Inst._toutnamentItems;
    }

    void OnEnable()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        // Narrower than about 16:9 squeezes the view horizontally by ratio / 1.77; a 4:3 screen
        // gives 1.333 / 1.77, about 0.75 on x, with height untouched.
        if (ratio < 1.77f)
        {
            float num = ratio / 1.77f;
            _viewGO.transform.localScale = new Vector3(num, 1, 1);
        }
        else
        {
            _viewGO.transform.localScale = Vector3.one;
        }
    }

    public void Show()
    {
        // An active root means the cards already exist, so each one is moved back to _pos and
        // tweened to its slot over 0.3 s, starting 0.2 s after the previous card.
        if (_scrollViewRoot.activeInHierarchy)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].gameObject.transform.localPosition = _pos;
                Vector3 endPos = new Vector3(_startX + i * _itemWidth, 0, 0);
                StartCoroutine(HOTweenExt.MoveToEffect(
                    _items[i].gameObject.transform, endPos, 0.3f, i * 0.2f));
            }
        }
        else
        {
            for (int i = 0; i < toutnamentItems.Count; i++)
            {
                GameObject item = NGUITools.AddChild(_scrollViewRoot, _itemPrefeb);
                item.name = i.ToString();
                // A new card starts 700 units right of its slot: card 2 starts at 780 and slides
                // to 80.
                item.transform.localPosition = new Vector3(_startX + i * _itemWidth + 700, 0, 0);
                Vector3 endPos = new Vector3(_startX + i * _itemWidth, 0, 0);
                item.SetActive(true);
                StartCoroutine(HOTweenExt.MoveToEffect(item.transform, endPos, 0.3f, i * 0.2f));

                TournamentUIItem2 itemCom = item.GetComponent<TournamentUIItem2>();
                itemCom._slotId = toutnamentItems[i].slotId;
                itemCom._slotIcon.spriteName = DataStoreAgent.getMainSpriteName(toutnamentItems[i].slotId, false);
                itemCom._prizePoolLabel.text = toutnamentItems[i].prizePool.ToString("#,##0");
                itemCom._playersLebal.text = toutnamentItems[i].players.ToString();
                itemCom._entryFeeLabel.text = toutnamentItems[i].enterFee.ToString();

                _items.Add(itemCom);
            }

            // Activating the root here sends the next Show into the replay branch.
            _scrollViewRoot.SetActive(true);
        }
    }

    void Update()
    {
        // Bounding by both counts writes nothing while _items is shorter than the model, such as
        // before Show has built the cards.
        for (int i = 0; i < toutnamentItems.Count && i < _items.Count; i++)
        {
            sb.Remove(0, sb.Length);
            // The expiry string was written with DateTime.ToString, and here it is parsed back
            // with the same current-culture rules.
            expireTime = DateTime.Parse(toutnamentItems[i].expireTime);
            span = expireTime - DateTime.Now;

            // Uses floored total minutes, not the hour-bounded Minutes part, so 75 minutes 7
            // seconds left shows 75:07.
            sb.Append(Mathf.FloorToInt((float)span.TotalMinutes).ToString("D2"));
            sb.Append(":");
            sb.Append(span.Seconds.ToString("D2"));

            par = (float)span.TotalSeconds / toutnamentItems[i].timeInSecond;
            _items[i]._timeLabel.text = sb.ToString();
        }
    }

    public void OnCloseClick()
    {
        LobbySceneCtrl.Instance().BackFromToutnament();
    }
}
