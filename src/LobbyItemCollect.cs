/*
 * Counts down to the next free-coins claim and claims the coins from the web service once it is
 * due. Reload sets EndTime to the stored last claim time plus the lobby's interval in minutes.
 * Update derives the status again each frame and writes either the countdown or COLLECT into the
 * child label. OnClick either prompts with the remaining time or sends the claim. Until Reload
 * runs, EndTime is DateTime.MinValue, so the item shows COLLECT.
 */
using System;
using UnityEngine;

// the timed free-coins button of the lobby
public class LobbyItemCollect : MonoBehaviour
{
    UILabel tokenCountLabel;
    LobbyItemCollectStatus status = LobbyItemCollectStatus.DownCount;

    public DateTime EndTime { get; private set; }

    void Awake()
    {
        tokenCountLabel = transform.FindChild("tokenCountLabel").GetComponent<UILabel>();
    }

    public void Reload()
    {
        int intervalMin = DataStoreAgent.Instance().GetLobbyData().freeChipsConf.intervalMin;
        EndTime = DataStoreAgent.Instance().GetLocalUserData().lastClaimFreeTime.ToUniversalTime().AddMinutes(intervalMin);
    }

    void Update()
    {
        if (status == LobbyItemCollectStatus.Disabled) return;
        TimeSpan dt = EndTime - DateTime.UtcNow;
        status = dt.TotalSeconds > 0 ? LobbyItemCollectStatus.DownCount : LobbyItemCollectStatus.Ready;
        if (status == LobbyItemCollectStatus.Ready)
            tokenCountLabel.text = "COLLECT";
        else
            tokenCountLabel.text = ((int)dt.TotalHours).ToString("D2") + ":" + dt.Minutes.ToString("D2") + ":" + dt.Seconds.ToString("D2");
    }

    void OnClick()
    {
        if (status == LobbyItemCollectStatus.Disabled) return;
        if (status == LobbyItemCollectStatus.DownCount)
        {
            LobbySceneCtrl.Instance().SetPromptLabel("Free coins in " + tokenCountLabel.text);
            return;
        }
        // Disabled makes Update and OnClick skip the item while the claim is pending, and the
        // callback sets DownCount again on both success and failure.
        status = LobbyItemCollectStatus.Disabled;
        DataStoreAgent ds = DataStoreAgent.Instance();
        WebServiceClient.Instance().ClaimFree(ds.Uid, ds.Skey, res =>
        {
            status = LobbyItemCollectStatus.DownCount;
            if (res == null || !res.succ)
            {
                LobbySceneCtrl.Instance().SetPromptLabel("Collect failed, try again later");
                return;
            }
            ds.modifyUserChip(ds.GetLobbyData().freeChipsConf.amount, false);
            ds.SetUserLastClaimTime(DateTime.UtcNow);
            Reload();
            LobbyManager.Instance().SendPurchasedCoins();
            WebServiceClient.Instance().SendUserAnalysisToServer("clkCollect coin " + ds.getUserChip());
        });
    }
}
