/*
 * A lobby button that links the player's Facebook account to the game server and, once linked,
 * opens an invite-friends dialog. Writing `status` marks the item dirty, and `Update` then applies
 * the sprite, the button's enabled state and the secondary collider once for that change. In the
 * Connect state, `OnClick` disables the item and logs in through the social kit. `ProcessConnect`
 * then stores the Facebook id and token locally and asks the web service to connect them; success
 * grants the configured chip reward and loads the name and picture, while failure rolls the stored
 * values back. In the Invite state, the item stays disabled until the invite dialog's close
 * callback sets it back to Invite.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LobbyItemSocial : LobbyItemBase
{
  /// <summary>
  /// Backing field for `status`; assigning through the property instead also sets `dirty`, so
  /// direct writes here would not refresh the visuals.
  /// </summary>
  private LobbyItemSocialStatus _status;
  private UISprite bgSprite;
  private UIButton button;
  /// <summary>
  /// Set by the `status` setter and cleared by `Update` after the visuals are applied, so several
  /// status changes within one frame produce a single refresh for the last one.
  /// </summary>
  private bool dirty = false;
  private DALROVANSocialKitFacebook socialKit;
  /// <summary>
  /// Enabled only while the status is Disabled, and turned off again in the Connect and Invite
  /// branches of `Update`.
  /// </summary>
  private Collider secondaryCollider;

  public LobbyItemSocialStatus status
  {
    get { return _status; }
    set
    {
      _status = value;
      dirty = true;
    }
  }

  protected override void Awake()
  {
    type = LobbyItemType.SOCIAL;
    // Going through the property sets `dirty`, so the first `Update` paints the item even though
    // Connect is the default state.
    status = LobbyItemSocialStatus.Connect;

    bgSprite = GetComponent<UISprite>();
    button = GetComponent<UIButton>();
    socialKit = DALROVANSocialKitFacebook.Inst();
    // A missing key gives 0 through `GetValueOrDefault` and leaves the item in Connect; a stored 1
    // from an earlier successful link starts it in Invite.
    if (LocalStorageHelper.GetMiscIntConf("last_user_use_fb").GetValueOrDefault() == 1) status = LobbyItemSocialStatus.Invite;

    //connect disabled状态时本身collider为关闭，次级collider开启，方便清理connect需要全部清理，这里独立一个预制体负责状态二.
    secondaryCollider = transform.FindChild("secondaryCollider").GetComponent<Collider>();
  }

  void Update()
  {
    // The Disabled branch changes only the button and collider, so the last Connect or Invite
    // sprite stays visible while disabled.
    if (dirty) {
      if (status == LobbyItemSocialStatus.Connect) {
        bgSprite.spriteName = "facebook";
        button.normalSprite = "facebook";
        button.isEnabled = true;

        secondaryCollider.enabled = false;
      } else if (status == LobbyItemSocialStatus.Invite) {
        bgSprite.spriteName = "friends";
        button.normalSprite = "friends";
        button.isEnabled = true;

        secondaryCollider.enabled = false;
      } else if (status == LobbyItemSocialStatus.Disabled) {
        //按钮设置为disabled状态，potal那边就不会触发点击
        button.isEnabled = false;

        secondaryCollider.enabled = true;
      }

      dirty = false;
    }
  }

  /// <summary>
  /// Saves the Facebook id and token before calling the server, so they are already stored when the
  /// server answers. On failure, the callback logs out and resets all three keys (flag 0, empty id
  /// and token), undoing the save.
  /// </summary>
  void ProcessConnect(Action<bool, string> onFinish)
  {
    //标记最后一次用户连接的方式
    LocalStorageHelper.UpdateMiscIntConf("last_user_use_fb", 1);
    LocalStorageHelper.UpdateMiscStringConf("last_user_fbid", socialKit.GetMyUid());
    //标记用户最后一次fb的访问token，以后登录后会用得到
    LocalStorageHelper.UpdateMiscStringConf("last_user_fbtoken", socialKit.getAccessToken());

    WebServiceClient.Instance().ConnectSocial(DataStoreAgent.Instance().Uid, DataStoreAgent.Instance().Skey, socialKit.GetMyUid(), socialKit.getAccessToken(),
      result => {
        // Only a non-null result with `retcode` 0 counts as success; a null result takes the
        // failure path.
        if (result != null && result.retcode == 0) { //succ
          onFinish(true, null);
        } else {
          socialKit.Logout();
          LocalStorageHelper.UpdateMiscIntConf("last_user_use_fb", 0); //因为连接失败所以记为0，下次启动还会采用guest身份连接
          LocalStorageHelper.UpdateMiscStringConf("last_user_fbid", String.Empty);
          LocalStorageHelper.UpdateMiscStringConf("last_user_fbtoken", String.Empty);

          // With a null result, the error message stays null, and `OnClick` then shows no prompt.
          string tmp = null;
          if (result != null) tmp = result.message;
          onFinish(false, tmp);
        }
      }
      );
  }

  public void OnClick()
  {
    if (status == LobbyItemSocialStatus.Connect) {
      Debug.Log("onClick social will connect");

      // Switching to Disabled first means further taps do nothing while login and the server call
      // are pending, because `OnClick` acts only in the Connect and Invite states.
      status = LobbyItemSocialStatus.Disabled;

      socialKit.Login(result => {
        if (result == SKLoginResult.SUCCESS) {

          //连接到服务器
          ProcessConnect((succ, errMsg) => {
            if (succ) {
              // The reward is added before the scene check, so it is granted even if the player
              // has left the Lobby scene by the time the server answers.
              DataStoreAgent.Instance().modifyUserChip(DataStoreAgent.Instance().GetLobbyData().socialConnectConf.reward, false);

              // The status moves to Invite and the chip tween plays only when the Lobby scene is
              // loaded at callback time.
              if ("Lobby" == Application.loadedLevelName) {
                status = LobbyItemSocialStatus.Invite;
                LobbyManager.Instance().TweenMyChip();
              }

              //fb连接服务器成功，log一下
              var ka = DALROVANAnalyticsKitBase.Instace();
              ka.LogEvent("connect_fb_succ", new Dictionary<string, string>() { { "from", "lobby" } });

              // The name is stored even when it is null, but the lobby label is refreshed only for
              // a non-null name in the Lobby scene; the picture callback below follows the same
              // rule.
              socialKit.GetMyName(myName => {
                DataStoreAgent.Instance().name = myName;
                if (myName != null && Application.loadedLevelName == "Lobby") LobbyManager.Instance().UpdateMyName();
              });
              socialKit.GetMyPicture(tex => {
                DataStoreAgent.Instance().UpdateMyHead(tex);
                if (tex != null && Application.loadedLevelName == "Lobby") LobbySceneCtrl.Instance().myHead.mainTexture = tex;
              });
            } else {
              status = LobbyItemSocialStatus.Connect;
              if (errMsg != null &&  "Lobby" == Application.loadedLevelName) LobbySceneCtrl.Instance().SetPromptLabel(errMsg, 6f);
            }
          });
          return;
        }

        //登录失败（也许玩家取消登录）
        if ("Lobby" == Application.loadedLevelName) {
          LobbySceneCtrl.Instance().SetPromptLabel("Facebook Login Failed!", 6f);
          status = LobbyItemSocialStatus.Connect; //允许继续尝试连接Facebook
        }
      });
    } else if (status == LobbyItemSocialStatus.Invite) {
      UIRoot uiRoot = UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
      GameObject g = Resources.Load("Prefabs/inviteFriends") as GameObject;
      GameObject gClone = NGUITools.AddChild(uiRoot.gameObject, g);
      // The item is disabled while the dialog is open; the callback passed to `Show` sets it back
      // to Invite when the dialog calls it.
      status = LobbyItemSocialStatus.Disabled;
      InviteFriends invite = gClone.GetComponent<InviteFriends>();
      invite.Show(() => status = LobbyItemSocialStatus.Invite);

      return;
    }
  }

  private void OnLobbyBGClick(GameObject go)
  {
    LobbySceneCtrl.Instance().SetMenuViewActive(true);
  }
}
