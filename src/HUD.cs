/*
 * Keeps a static reference to the UI root so other code can read the UI's virtual width, height
 * and aspect, and measures frames per second over fixed real-time intervals. The static getters
 * return 0 until Awake has run.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

using H_System_Action = global::System.Action;
using H_System_BitConverter = global::System.BitConverter;
using H_System_Collections_Generic_Dictionary_TKEY_TVALUE = global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>;
using H_System_Convert = global::System.Convert;
using H_System_Int32 = global::System.Int32;
using H_System_String = global::System.String;
using H_System_UInt32 = global::System.UInt32;
using H_UnityEngine_GUIContent = global::UnityEngine.GUIContent;
using H_UnityEngine_GUIStyle = global::UnityEngine.GUIStyle;
using H_UnityEngine_GUIStyleState = global::UnityEngine.GUIStyleState;
using H_UnityEngine_LayerMask = global::UnityEngine.LayerMask;
using H_UnityEngine_MonoBehaviour = global::UnityEngine.MonoBehaviour;
using H_UnityEngine_Object = global::UnityEngine.Object;

public class HUD : MonoBehaviour
{
    public bool showFPS;
    public GUIStyle style;
    private static HUD _ins;
    private float f_Fps;
    private int i_Frames;
    private static UIRoot uiRoot;

    public static HUD Instance()
    {
        return _ins;
    }

    private void Awake()
    {
        _ins = this;
        uiRoot = GetComponent<UIRoot>();
        style.fontSize = 40;
    }

    private float f_LastInterval;
    public float f_UpdateInterval = 0.5f;

    private void Start()
    {
        f_LastInterval = Time.realtimeSinceStartup;
    }


    public static float getActiveUIAspect()
    {
        int width = getActiveUIWidth();
        int height = getActiveUIHeight();
        return width / (float)height;
    }

    public static int getActiveUIWidth()
    {
        if (null == uiRoot)
            return 0;

        // The width is scaled by the height ratio. A 2048 by 1536 screen with an active height of
        // 768 gives a factor of 0.5 and a width of 1024, so the aspect is 1024 / 768 ≈ 1.33.
        float factor = (float)uiRoot.activeHeight / Screen.height;
        return Mathf.CeilToInt(Screen.width * factor);
    }

    public static int getActiveUIHeight()
    {
        if (null == uiRoot)
            return 0;

        return uiRoot.activeHeight;
    }

    void OnGUI()
    {
        string tex;
    }

    void Update()
    {
        ++i_Frames;

        // Real time ignores the time scale. After each interval the rate is recomputed, so 30
        // frames over 0.51 s gives about 58.8, and counting restarts.
        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);

            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
    }
}
