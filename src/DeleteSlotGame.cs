/*
 * Confirmation dialog for deleting one downloaded slot game. Its fields must be set before Start,
 * which shows the name followed by " ?". Confirming deletes the stored bundle for the id and
 * version, marks the lobby item as downloadable again, and destroys the dialog after 0.5 seconds.
 */
using UnityEngine;


public class DeleteSlotGame : MonoBehaviour {
    /// <summary>
    /// 要删除的单个游戏,通过这个属性设置删除的游戏名等属性
    /// </summary>
    [SerializeField]
    UILabel _slotNameLabel;
    public LobbyItemSlot item;
    public string _slotName;
    public string _slotId;
    public int _ver;

    void Start () {
        _slotNameLabel.text = _slotName+" ?";
    }
    /// <summary>
    /// 点击删除单个游戏事件
    /// </summary>
    public void OnDeleteSlotGame()
    {
        LocalStorageHelper.DeleteGameAssetBundle(_slotId,_ver);
        item.SetDownloadFlagState(true);
		GameObject.Destroy(gameObject,0.5f);
    }
    /// <summary>退出删除游戏窗口 </summary>
    public void OnClose()
    {
        GameObject.Destroy(gameObject);
    }
}
