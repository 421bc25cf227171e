/*
 * Plays chained particle effects from debug OnGUI buttons or the OnFx overloads. CreateFxEffects
 * spawns a start effect, then after FxMiddleWaitTime a middle effect with an optional counting
 * label, then after FxEndWaitTime an end effect. Each is parented under FxCameraOrRootGO when it
 * is set. FlyFlowEffects and the red-rose variant move the middle effect along a curved four-point
 * path between the fly markers and spawn the end effect on arrival. FxStart, FxMiddle and FxEnd
 * hold the latest spawned objects so onDestroy can remove them.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween.Plugins;
using Holoville.HOTween;

public class FxTest : MonoBehaviour
{
    public GameObject FxStartPrefeb;
    public float FxStartWaitTime;
    public GameObject FxMiddlePrefeb;
    public float FxMiddleWaitTime;
    public GameObject FxEndPrefeb;
    public float FxEndWaitTime;
    private GameObject FxStart;
    private GameObject FxMiddle;
    private GameObject FxEnd;

    //摄像机或者GameObject
    public GameObject FxCameraOrRootGO;

    //开始和结束位置
    public Vector3 FxStartPosition = new Vector3(0f, 0f, 0f);
    public Vector3 FxStartScale = new Vector3(1f, 1f, 1f);
    public Vector3 FxMiddlePosition = new Vector3(0f, 0f, 0f);
    public Vector3 FxMiddleScale = new Vector3(1f, 1f, 1f);
    public Vector3 FxEndPosition = new Vector3(0f, 0f, 0f);
    public Vector3 FxEndScale = new Vector3(1f, 1f, 1f);

    //数字动画
    public GameObject UILabelPrefeb;
    public float UILabelWaitTime;
    public Vector3 UILabelPosition = new Vector3(0f, 0f, 0f);
    public Vector3 UILabelScale = new Vector3(1f, 1f, 1f);
    public float UILabelTweenTimes = 4f;

    //飞行特效
    public bool FlyMiddleFxFlow;
    public GameObject FlyStartPosition;
    [SerializeField]
    private bool OffsetToEffectCamera;
    [SerializeField]
    private Vector3 FlyStartPositionOffset = new Vector3(0f, 0f, 0f);
    [SerializeField]
    private bool FlyStartFxAlign;
    public GameObject FlyEndPosition;
    [SerializeField]
    private Vector3 FlyEndPositionOffset = new Vector3(0f, 0f, 0f);
    [SerializeField]
    private bool FlyEndFxAlign;
    [SerializeField]
    private float FlyEndCurve = 0.05f;
    [SerializeField]
    private float FlyInterval = 0.06f;
    [SerializeField]
    private float FlyTime = 2f;
    [SerializeField]
    private float FlyStartCurve = 0.1f;
    [SerializeField]
    private float Fly_startX = 0.5f;
    [SerializeField]
    private float Fly_endX = 0.8f;
    /// <summary>
    /// Working offsets, recomputed by FlyFlowEffects and CreateRedRoseEffect. Other methods read
    /// whatever was last stored, which is zero at first.
    /// </summary>
    private Vector3 flyStartPositionOffset = new Vector3(0f, 0f, 0f);
    private Vector3 flyEndPositionOffset = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// The only path kept in a field. The other fly methods use local arrays, so the gizmo shows
    /// just the last FlyFlowEffects run.
    /// </summary>
    private Vector3[] path = new Vector3[4];
    //coin飞动轨迹
    [SerializeField]
    private bool FlyStartPositionRandom;
    [SerializeField]
    private float Fly_StarBeginRange;
    [SerializeField]
    private bool FlyEndPositionRandom;
    [SerializeField]
    private float Fly_EndBeginRange;

    /// <summary>
    /// The count-up range for the label; the three-argument OnFx overwrites it.
    /// </summary>
    private int TweenMin = 100;
    private int TweenMax = 88888888;

    private IEnumerator CreateBlueRoseEffect()
    {
        // The start effect goes to a fixed position here, not to FxStartPosition.
        EffectManager.CreateParticle(FxStartPrefeb, FxCameraOrRootGO, new Vector3(-15.65f, -0.02f, 0f), FxStartScale, false);
        yield return new WaitForSeconds(FxMiddleWaitTime);
        EffectManager.CreateParticle(FxMiddlePrefeb, FxCameraOrRootGO, Vector3.zero, FxMiddleScale, true);
        StartCoroutine(UilabelCreate());
        yield return new WaitForSeconds(FxEndWaitTime);
    }

    private IEnumerator CreateFxEffects()
    {
        FxStart = GameObject.Instantiate(FxStartPrefeb) as GameObject;
        FxStart.SetActive(false);
        if (FxCameraOrRootGO != null)
            FxStart.transform.parent = FxCameraOrRootGO.transform;
        // Aligned means the start marker plus the offset, plus the root's world position when
        // OffsetToEffectCamera is set. Otherwise FxStartPosition is used as a world position,
        // while the middle and end effects use local positions.
        if (FlyStartFxAlign)
			FxStart.transform.position = FlyStartPosition.transform.position + FlyStartPositionOffset + (OffsetToEffectCamera ? FxCameraOrRootGO.transform.position : Vector3.zero);
        else
            FxStart.transform.position = FxStartPosition;

        FxStart.transform.localScale = FxStartScale;
        FxStart.SetActive(true);
        // Each later stage runs only if its prefab is set. A missing middle prefab also skips the
        // label and the end effect.
        if (FxMiddlePrefeb != null)
        {
            yield return new WaitForSeconds(FxMiddleWaitTime);
            FxMiddle = GameObject.Instantiate(FxMiddlePrefeb) as GameObject;
            FxMiddle.SetActive(false);
            if (FxCameraOrRootGO != null)
                FxMiddle.transform.parent = FxCameraOrRootGO.transform;
            FxMiddle.transform.localPosition = FxMiddlePosition;
            FxMiddle.transform.localScale = FxMiddleScale;
            FxMiddle.SetActive(true);
            // The label runs in its own coroutine, so its UILabelWaitTime counts from when the
            // middle effect appears, in parallel with the end wait.
            if (UILabelPrefeb != null)
                StartCoroutine(UilabelCreate());
            if (FxEndPrefeb != null)
            {
                yield return new WaitForSeconds(FxEndWaitTime);
                FxEnd = GameObject.Instantiate(FxEndPrefeb) as GameObject;
                FxEnd.SetActive(false);
                if (FxCameraOrRootGO != null)
                    FxEnd.transform.parent = FxCameraOrRootGO.transform;
                FxEnd.transform.localPosition = FxEndPosition;
                FxEnd.transform.localScale = FxEndScale;
                FxEnd.SetActive(true);
                
            }
        }
    }

    private IEnumerator UilabelCreate()
    {
        yield return new WaitForSeconds(UILabelWaitTime);
        GameObject UILabelGO = GameObject.Instantiate(UILabelPrefeb) as GameObject;
        UILabel uilabel = UILabelGO.GetComponent<UILabel>();
        if (FxCameraOrRootGO != null)
            UILabelGO.transform.parent = FxCameraOrRootGO.transform;
        UILabelGO.transform.localPosition = UILabelPosition;
        UILabelGO.transform.localScale = UILabelScale;
        UILabelGO.SetActive(true);
        // Counts from TweenMin to TweenMax over UILabelTweenTimes seconds with ease-out-quad
        // easing and thousands separators.
        uilabel.TweenLabelNumber(TweenMin, TweenMax, UILabelTweenTimes, EaseType.EaseOutQuad, "#,##0");
    }

    private IEnumerator CreateFxEffects1()
    {
        // Uses literal curve parameters equal to the serialized defaults, not the Fly_* fields.
        Vector3[] path = EffectManager.GetPathVectors(FlyStartPosition.transform.position, FlyEndPosition.transform.position,4,0.5f,0.8f,0.1f,0.05f);

        FxMiddle = EffectManager.CreateParticle(FxMiddlePrefeb, FxCameraOrRootGO, FxMiddlePosition, FxMiddleScale, false);
        iTween.MoveTo(FxMiddle, iTween.Hash("path", path, "time", FlyTime, "easetype", iTween.EaseType.linear));

        if (FxEndPrefeb != null)
        {
            yield return new WaitForSeconds(FlyTime);
            GameObject EndEffect = GameObject.Instantiate(FxEndPrefeb) as GameObject;
            EndEffect.SetActive(false);
            if (FxCameraOrRootGO != null)
                EndEffect.transform.parent = FxCameraOrRootGO.transform;
            if (FlyEndFxAlign)
				EndEffect.transform.position = FlyEndPosition.transform.position + flyEndPositionOffset;
            else
                EndEffect.transform.position = FxEndPosition;
            EndEffect.transform.localScale = FxEndScale;
			EndEffect.SetActive(true);
			
        }
        yield return null;
	}

    private IEnumerator FlyFlowEffects()
    {

        // The offsets are rebuilt on each run, so changes to the root's position between runs are
        // picked up.
        if (OffsetToEffectCamera)
        {
            flyStartPositionOffset = FlyStartPositionOffset + FxCameraOrRootGO.transform.position;
            flyEndPositionOffset = FlyEndPositionOffset + FxCameraOrRootGO.transform.position;
        }
        else
        {
            flyStartPositionOffset = FlyStartPositionOffset;
            flyEndPositionOffset = FlyEndPositionOffset;
        }
        FxMiddle = GameObject.Instantiate(FxMiddlePrefeb) as GameObject;
        FxMiddle.SetActive(false);
        if (FxCameraOrRootGO != null)
            FxMiddle.transform.parent = FxCameraOrRootGO.transform;
        FxMiddle.transform.localScale = FxMiddleScale;
        FxMiddle.transform.position = FxMiddlePosition;
        // FxMiddlePosition is the fallback start when no start marker is set. FlyEndPosition has
        // no such fallback.
        if (FlyStartPosition == null)
            FxMiddle.transform.position = FxMiddlePosition;
        else
			FxMiddle.transform.position = FlyStartPosition.transform.position + flyStartPositionOffset;

        path[0] = FxMiddle.transform.position;
		path[3] = FlyEndPosition.transform.position + flyEndPositionOffset;
        float dist = Vector3.Distance(path[0], path[3]);
        // With start (0,0,0), end (0,0,20) and the defaults, dist is 20, path[1] = (0,2,10) and
        // path[2] = (0,1,16).
        path[1] = Vector3.Lerp(path[0], path[3], Fly_startX) + Vector3.up * dist * FlyStartCurve;
        path[2] = Vector3.Lerp(path[0], path[3], Fly_endX) + Vector3.up * dist * FlyEndCurve;
        FxMiddle.SetActive(true);
        iTween.MoveTo(FxMiddle, iTween.Hash("path", path, "time", FlyTime, "easetype", iTween.EaseType.linear));

        if (FxEndPrefeb != null)
        {
            // Waits the tween's duration so the end effect appears when the flight finishes.
            yield return new WaitForSeconds(FlyTime);
            GameObject EndEffect = GameObject.Instantiate(FxEndPrefeb) as GameObject;
            EndEffect.SetActive(false);
            if (FxCameraOrRootGO != null)
                EndEffect.transform.parent = FxCameraOrRootGO.transform;
            if (FlyEndFxAlign)
				EndEffect.transform.position = FlyEndPosition.transform.position + flyEndPositionOffset;
            else
                EndEffect.transform.position = FxEndPosition;
            EndEffect.transform.localScale = FxEndScale;
            EndEffect.SetActive(true);

        }
    }

    void OnDrawGizmos()
    {
        // path is allocated with four entries, so this always draws. Before any flight, all four
        // points are zero.
        if (path.Length > 0)
            iTween.DrawPath(path);
    }

    public void OnFx()
    {
        StartCoroutine(CreateFxEffects());
    }

    public void OnFx(GameObject cameraOrRoot)
    {
        FxCameraOrRootGO = cameraOrRoot;
        StartCoroutine(CreateFxEffects());
    }

    public void OnFx(GameObject cameraOrRoot, int TweenMinT, int TweenMaxT)
    {
        FxCameraOrRootGO = cameraOrRoot;
        TweenMin = TweenMinT;
        TweenMax = TweenMaxT;
        StartCoroutine(CreateFxEffects());
    }

    /// <summary>
    /// Lowercase, so Unity does not call it as the OnDestroy message; it runs only when called, as
    /// from the GUI button. It removes only the three tracked objects.
    /// </summary>
    public void onDestroy()
    {
        Destroy(FxStart);
        Destroy(FxMiddle);
        Destroy(FxEnd);
    }

    private void CreateRedRoseEffect()
    {
        // Both ends are always offset by the root's position, whatever OffsetToEffectCamera says,
        // so FxCameraOrRootGO must be set.
        flyStartPositionOffset = FxCameraOrRootGO.transform.position;
        flyEndPositionOffset = FxCameraOrRootGO.transform.position;
        Vector3 flyStarPosition = FlyStartPosition.transform.position + flyStartPositionOffset;
        Vector3 flyEndPosition = FlyEndPosition.transform.position + flyEndPositionOffset;
        Vector3[] path = EffectManager.GetPathVectors(flyStarPosition, flyEndPosition, 4, 0.5f, 0.8f, 0.1f, 0.05f);
        StartCoroutine(EffectManager.FlyFlowEffects(FxMiddlePrefeb, FxCameraOrRootGO, flyStarPosition, FxMiddleScale, path, FlyTime, delegate {
            // The end position is recomputed when the callback fires, so it follows the end marker
            // if the marker moved during the flight.
            Vector3 fxEndPosition = FlyEndPosition.transform.position + flyEndPositionOffset;
            EffectManager.CreateParticle(FxEndPrefeb, FxCameraOrRootGO, fxEndPosition, FxEndScale, false);
        }));
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(30, 190, 100, 30), "放特效"))
            StartCoroutine(CreateFxEffects());
        if (GUI.Button(new Rect(30, 220, 100, 30), "收特效"))
            onDestroy();

        if (GUI.Button(new Rect(30, 260, 100, 30), "Blue Rose"))
            StartCoroutine(CreateBlueRoseEffect());

        if (GUI.Button(new Rect(30, 290, 100, 30), "Fly Red Rose"))
            CreateRedRoseEffect();

    }
}
