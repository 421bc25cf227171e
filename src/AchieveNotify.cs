/*
 * Shows a finished achievement and claims its reward as soon as it appears. Show splits the
 * comma-separated coin list, fills the labels and credits chips, then plays an animation whose
 * first and middle events stop it once their star number equals the earned star count. Counts
 * other than 1 or 2 let it play to the end.
 */
using System;
using UnityEngine;

public class AchieveNotify : MonoBehaviour
{
    private Animator _anim;
    public GameObject _animGO;
    private string[] _coins;
    public UILabel _coinLabel;
    public GameAchievement.AchivementItem _achItem;
    public GameAchievement.AchieveStatusItem _achStatItem;
    private bool isClicked;
    public UILabel _nameLabel;

    public void OnClaimReward()
    {
        _achStatItem.status = 1;
        GameAchievement.Instance.updateAchieveItemStatus(_achStatItem.achieveID, 1, _achStatItem.star,
            (int) _achStatItem.numer);
        // Star counts start at 1, so star 2 reads the second coin entry.
        int num = int.Parse(_coins[_achStatItem.star - 1]);
        DataStoreAgent.Instance().modifyUserChip(num, true);
        // In the Lobby scene the lobby tweens the balance, while elsewhere a broadcast carries the
        // credited amount.
        if ("Lobby" == Application.loadedLevelName)
        {
            LobbyManager.Instance().TweenMyChip();
        }
        else
        {
            Messenger.Broadcast("PLUS_MYCASH_ANIMATION", (long) num);
        }
    }

    public void OnClose()
    {
        base.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(base.gameObject, 1f);
    }

    private void OnEndAnim(GameObject go)
    {
    }

    private void OnOneStar(GameObject go)
    {
        StopAnim(go, 1);
    }

    private void OnTwoStar(GameObject go)
    {
        StopAnim(go, 2);
    }

    public void Show()
    {
        _coins = _achItem.coins.Split(new char[] {','});
        base.gameObject.SetActive(true);
        _nameLabel.text = _achItem.name;
        _coinLabel.text = _coins[_achStatItem.star - 1];
        // The claim runs here rather than on a click, and needs _coins set first.
        OnClaimReward();
        _anim = base.gameObject.GetComponentInChildren<Animator>();
        AnimEventListener.Get(_animGO).onStartAnim = new AnimEventListener.VoidDelegate(OnOneStar);
        AnimEventListener.Get(_animGO).onMiddleAnim = new AnimEventListener.VoidDelegate(OnTwoStar);
        AnimEventListener.Get(_animGO).onEndAnim = new AnimEventListener.VoidDelegate(OnEndAnim);
        _anim.Play("chengjiuwancheng");
    }

    private void StopAnim(GameObject go, int starNum)
    {
        if (starNum == _achStatItem.star)
        {
            // A speed of zero freezes the animation on the event's frame.
            _anim.speed = 0f;
        }
    }
}
