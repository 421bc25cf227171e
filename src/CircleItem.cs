/*
 * Holds one lobby entry's data alongside the scene object that shows it.
 */
using UnityEngine;
// 大厅管理控制列表类
public class CircleItem
{

    public LobbyItemData _lobbyItemData;
    public GameObject _objectItem;

    // 构造函数
    public CircleItem()
    {
    }
}
