/*
 * Root UI controller that works out the UI's active width, height and aspect from the UIRoot's
 * active height and the screen size. It can also show the frame rate and these sizes on a child
 * label. Awake saves the UIRoot in a static field, and until then the static getters return 0.
 */
using UnityEngine;

public class uiRootCtrl : MonoBehaviour {

	public float f_UpdateInterval = 0.5F;
	
	private float f_LastInterval;
	private int i_Frames = 0;
	private float f_Fps;
    public bool showFPS = false;

    private UILabel utilLabel;

    private static UIRoot uiRoot = null;

    public static float getActiveUIAspect() {
        int nWinWidth = getActiveUIWidth ();
        int nWinHeight = getActiveUIHeight ();

        // With no UIRoot, both sizes are 0 and this returns NaN.
        return ((float)nWinWidth/(float)nWinHeight);
    }
    public static int getActiveUIWidth() {
        if (null == uiRoot) return 0;
        // Example: active height 640 on a 1920x1080 screen gives a factor of 0.5926, so the width
        // is ceil(1137.8) = 1138.
        float activeAspect = uiRoot.activeHeight / (float)Screen.height;
        return Mathf.CeilToInt(Screen.width  * activeAspect);
    }
    public static int getActiveUIHeight() {
        if (null == uiRoot) return 0;
        return uiRoot.activeHeight;
    }

    void Awake () {
        // Needs a child named "utilLabel" with a UILabel; without it, this throws.
        utilLabel = transform.FindChild("utilLabel").GetComponent<UILabel>();
        uiRoot = GetComponent<UIRoot>();
	}

	void Start () {
		
	}
	
	void Update () {

		if(showFPS == true)
		{
			i_Frames++;
			// The frame rate is averaged over windows of at least f_UpdateInterval seconds of real
			// time.
			if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval) {
				f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
				i_Frames = 0;
				f_LastInterval = Time.realtimeSinceStartup;
			}
            utilLabel.text = string.Empty + f_Fps.ToString("f2") + "\n" +
                Screen.currentResolution.width + "*" + Screen.currentResolution.height + "\n" +
                getActiveUIWidth() + "*" + getActiveUIHeight() + "\n" +
                getActiveUIAspect();
		}
	}
}
