/*
 * Lobby gift button. On start it shrinks itself to fit narrow screens, and when clicked it opens
 * the gifts promotion and logs the click. Awake sets the static instance.
 */
using UnityEngine;

using H_System_DateTime = global::System.DateTime;
using H_System_Int64 = global::System.Int64;
using H_UnityEngine_Vector3 = global::UnityEngine.Vector3;

public class GiftsCtrl : MonoBehaviour
{
    private const float acceptableUIAspectMin = 1.778f;
    private static GiftsCtrl _instance;
    public static GiftsCtrl Instance
    {
        get
        {
            return _instance;
        }
    }

    private GiftItemData _gid;
    public Texture2D _gidTexture;
    private UISprite _sprite_heti;
    private UISprite _sprite_gaizi;
    private UILabel _lableTip;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        float aspect = HUD.getActiveUIAspect();
        // The scale is the UI aspect divided by 1.778, capped at 1. A 4:3 UI gives 1.333 / 1.778 ≈
        // 0.75, while any wider UI stays at full size.
        float scale = aspect / acceptableUIAspectMin;
        if (scale > 1f)
            scale = 1f;
        transform.localScale = Vector3.one * scale;

        UIEventListener.Get(gameObject).onClick = HandleGiftsClick;
    }

    public void HandleGiftsClick(GameObject button)
    {
        DataStoreAgent.Instance().ShowPromo("giftsClick");
        DALROVANAnalyticsKitBase.Instace().LogEvent("open_gifts", new System.Collections.Generic.Dictionary<string, string> { { "from", "lobby" } });
    }

    public bool IsShowing()
    {
        // Uses activeSelf, so this is true even when a parent is hidden.
        return gameObject.activeSelf;
    }
}
