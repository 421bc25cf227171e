/*
 * A lobby item component holding its LobbyItemType, with an empty Awake that subclasses may
 * override.
 */
using UnityEngine;

// what LobbyItemData.type holds
public enum LobbyItemType
{
    ComingSoon = 0,
    SOCIAL = 1,
    Collect = 2,
    Slot = 3,
    Promo = 4,
    LastSlot = 5,
}

public class LobbyItemBase : MonoBehaviour
{
    public LobbyItemType type;

    protected virtual void Awake()
    {
    }
}
