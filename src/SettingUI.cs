using UnityEngine;
using Facebook.Unity;

public class SettingUI : MonoBehaviour
{
    private const string INVITE_TITLE = "Send invitation to friends";
    private const string INVITE_CONTENT = "Come play slot game with me!";
    public UISprite btnSound;

    private static SettingUI _instance;

    private bool isSoundOn = true;
    private DALROVANSocialKitFacebook sk;

    public static SettingUI Inst
    {
        get
        {
            if (null == _instance)
            {
                GameObject go = PrefebFactory.CreateInRoot("settingUI");
                _instance = go.GetComponent<SettingUI>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        UIEventListener.Get(btnSound.gameObject).onClick = BtnSoundClick;
    }

    public bool IsShowing()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void Show()
    {
        isSoundOn = SoundManager.Inst.isSoundOn;
        if (isSoundOn) btnSound.spriteName = "on";
        else btnSound.spriteName = "off";
        if(!this.gameObject.activeInHierarchy)
            this.gameObject.SetActive(true);
    }

    public void Close()
    {
        _instance = null;
        GameObject.Destroy(gameObject, 0.4f);
    }

    public void BtnSoundClick(GameObject go)
    {
        isSoundOn = !isSoundOn;
        if (isSoundOn) btnSound.spriteName = "on";
        else btnSound.spriteName = "off";
        SoundManager.Inst.isSoundOn = isSoundOn;
        LobbyManager.Instance().SetAudio(isSoundOn);
    }

    public void BtnRateClick()
    {
#if UNITY_ANDROID
        string cha = "settsRate coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(cha);
        DALROVANAnalyticsKitBase.Instace().BeginLogEvent("rateDlgPopup_onRate");
        Application.OpenURL("market://details?id=com.example.app");
#elif UNITY_IPHONE
        Application.OpenURL("https://itunes.apple.com/us/app/id0000000000?ls=1&mt=8");
#endif
        Close();
    }

    public void OnInviteFriends()
    {
        string cha = "settsInviteFrind coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(cha);
        sk = DALROVANSocialKitFacebook.Inst();
        System.Action<int> invite =
                (fbResult)=>
                {
                    if( fbResult == 0 )
                    {
                        FB.AppRequest(
                            INVITE_CONTENT,
                            null,
                            null,
                            null,
                            100,
                            "invite"+DataStoreAgent.Instance().inviteCode,
                            INVITE_TITLE,
                            delegate(IAppRequestResult result) { 
                                Close();
                                if (!string.IsNullOrEmpty(result.Error)) 
                                    Debug.LogError("send invitation err "+result.Error);
                            }
                        );
                    }
                };
        if(!sk.hasLoggedIn())
            sk.Login(invite);
        else
            invite(0);
    }

    public void BtnContectUSClick()
    {
        string cha = "settsContectUS coin " + DataStoreAgent.Instance().getUserChip();
        WebServiceClient.Instance().SendUserAnalysisToServer(cha);
        Application.OpenURL("https://www.facebook.com/examplepage/");
        Close();
    }
}
