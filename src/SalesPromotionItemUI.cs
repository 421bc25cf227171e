/*
 * Displays one day's row in a sales promotion tab, selected by `_tabIndex` and `_dayIndex`, using
 * data from `SalesPromotionLogic`. `SetItemLabel` writes the info and coin texts. `SetItemStatus`
 * reads a status code, shows the matching "stat" child button and sets its click handler: 0 buys,
 * 1 claims, and 2 or 3 disable the button. A successful claim moves the row to status 2 and
 * updates the finished count and the player's chips. `SetRefresh` marks the row dirty so the next
 * `Update` reruns both setters.
 */
using System.Collections.Generic;
using UnityEngine;

public class SalesPromotionItemUI : MonoBehaviour
{
    private UILabel _infoLabel;
    private UILabel _coinsLabel;
    private UILabel allChipLabel;
    private UILabel percentLabel;
    private UILabel priceLabel;

    public int _tabIndex;
    public int _dayIndex;

    private int _status;
    private bool bSyncClick = false;
    private bool dirty;
    List<Transform> _statusBtn = new List<Transform>();
    private UILabel _anniuLabel;
    private UIButton receiveBtn;
    UISprite uiSpr;

    void Awake() {
        // Both labels are cached here because `Start` and any later refresh write to them.
        _infoLabel = transform.FindChild("infoLabel").GetComponent<UILabel>();
        _coinsLabel = transform.FindChild("coinsLabel").GetComponent<UILabel>();
    }

    void Start() {
        SetItemLabel();
        SetItemStatus();
    }

    public void SetItemLabel() {
        float progress = SalesPromotionLogic.Instance.GetItemProgress(_tabIndex, _dayIndex);
        float finishCondition = SalesPromotionLogic.Instance.GetItemFinishCondition(_tabIndex);
        _coinsLabel.text = SalesPromotionLogic.Instance.GetSalesItemBonusCoins(_tabIndex, _dayIndex).ToString("#,##0");
        // The day number is one-based, so `_dayIndex` 0 shows as day 1, followed by the progress
        // and the finish condition.
        _infoLabel.text = string.Format(SalesPromotionLogic._InfoStr, _dayIndex + 1, progress, finishCondition);
    }

    public void SetItemStatus() {
        _status = SalesPromotionLogic.Instance.GetItemStatus(_tabIndex, _dayIndex);
        SetStatusBtn(_status);
        // `onClick` is assigned with `=`, so repeated refreshes replace the handler instead of
        // stacking handlers. Codes outside 0 to 3 still show their "stat" button but leave its
        // handler and enabled state unchanged.
        switch (_status) {
        case 0:
          UIEventListener.Get(receiveBtn.gameObject).onClick = OnBuyClick;
          break;
        case 1:
          UIEventListener.Get(receiveBtn.gameObject).onClick =  OnClaimClick;
          break;
        case 2:
            receiveBtn.isEnabled = false; 
            break;
        case 3:
            receiveBtn.isEnabled = false; 
            break;
        }
    }

    void SetStatusBtn(int stat) {
        // The previous button is hidden before the new one is looked up; on the first call,
        // `receiveBtn` is still null and nothing is hidden.
        if (receiveBtn != null) receiveBtn.gameObject.SetActive(false);
        // Each status code needs a child named after it, for example "stat2" for status 2; a
        // missing child makes `GetComponent` fail on null.
        receiveBtn = transform.FindChild("stat" + stat).GetComponent<UIButton>();
        receiveBtn.gameObject.SetActive(true);
    }

    public void OnBuyClick(GameObject go) {
      if (bSyncClick) return;
      bSyncClick = true;
      LobbySceneCtrl.Instance().HandleBuyClick();
      bSyncClick = false;
    }

    public void OnClaimClick(GameObject go) {
        SalesPromotionLogic.Instance.UpdateCliamItem(_tabIndex, _dayIndex, coins => {
          // Only a positive coin amount updates the row; otherwise the callback leaves the claim
          // button as it was.
          if (coins > 0) {
            _status = 2;
            SetStatusBtn(_status);
            receiveBtn.isEnabled = false;
            SalesPromotionLogic.Instance.UpdateFinishedItemCount(_tabIndex);
            SalesPromotionUI.Instance.SetFinishedItemCount(_tabIndex);
            // The chips are added locally before the lobby refresh and the chip tween, so both
            // show the new total.
            DataStoreAgent.Instance().modifyUserChip(coins, true);
            LobbySceneCtrl.Instance().UpdateLobby();
            LobbyManager.Instance().TweenMyChip();
          }
        });
    }

    /// <summary>
    /// Requires `SetItemStatus` to have run already, because `receiveBtn` is null before the first
    /// `SetStatusBtn` call.
    /// </summary>
    public void SetButtonStatus(bool st) { receiveBtn.isEnabled = st; }

    // Update is called once per frame
    void Update() {
        // Both setters reread from `SalesPromotionLogic`, so a refresh reflects whatever state it
        // holds at that frame.
        if (dirty) {
            SetItemLabel();
            SetItemStatus();
            dirty = false;
        }
    }

    public void SetRefresh(bool value) {
        dirty = value;
    }
}
