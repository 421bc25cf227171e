/*
 * Owns one share panel that is created on demand after a big win (SlotBase) and kept across scene loads. OnShare
 * does nothing unless the social kit reports a login; the first call loads the SharePanel prefab
 * under the mini-game node, later calls reactivate it, and both broadcast GAME_MSG_ON_WINS so the
 * panel's view can set itself up.
 */
using UnityEngine;

public class SNSShareManger : MonoBehaviour 
{
    const string CLASS_NAME = "SNSShareManger";
    private static GameObject _gameObj = null;
    private static SNSShareManger _instance = null;
    private static DALROVANSocialKitFacebook sk;

    public static SNSShareManger Instance()
    {
        if (null != _instance)
            return _instance;

        GameObject gameObj = new GameObject(CLASS_NAME);
        _instance = gameObj.AddComponent<SNSShareManger>();

        DontDestroyOnLoad(gameObj);
        return _instance;
    }

    void Awake()
    {

    }


    public void OnShare(long win, bool isPostToTimeline)
    {
        sk = DALROVANSocialKitFacebook.Inst();
        if (!sk.hasLoggedIn())
            return ;
        if (_gameObj != null)
        {
            _gameObj.SetActive(true);
            Messenger.Broadcast<long, bool>("GAME_MSG_ON_WINS", win, isPostToTimeline);
            return;
        }

        Transform trans = Utilities.GetUIRootTransform();
        Transform miniGameBg = trans.FindChild("mainCamera/MiniGame");
        Transform miniGame1 = miniGameBg.FindChild("MiniGameBG/MiniGameBGRoot");
        GameObject shareGO = Resources.Load<GameObject>("Prefabs/SharePanel");
        // The panel is activated before the broadcast so that its view's Awake has already
        // registered the listener; broadcasting first would reach nobody on the first share.
        _gameObj = (GameObject)GameObject.Instantiate(shareGO);
        _gameObj.transform.parent = miniGameBg;
        _gameObj.transform.localScale = new Vector3(1, 1, 1);
        _gameObj.SetActive(true);
        Messenger.Broadcast<long, bool>("GAME_MSG_ON_WINS", win, isPostToTimeline);
    }
}
