/*
 * Static helpers that start one-shot visual effects and return at once. Position and scale tweens
 * go through HOTween on the transform's local properties, fades add NGUI TweenAlpha components,
 * and path moves add a LinearPathMover that chains its own segment tweens. The two MoveToEffect
 * overloads are coroutines that must be run with StartCoroutine and move the transform frame by
 * frame. The number tweens hand the label or sprite to a TweenLabelNumber helper and return the
 * Tweener it creates.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;
using System;

public static class HOTweenExt
{
    /// <summary>
    /// 물체를 패스를 따라 일정한 속도로 이동시키는 효과
    /// </summary>
    /// <param name="obj">조작대상</param>
    /// <param name="path">패스</param>
    /// <param name="time">지속시간</param>
    /// <param name="isLocal">true이면 localPosition으로 처리함.</param>
    /// <param name="callBack">효과 완료후 콜백</param>
    public static void LinearPathMove(this GameObject obj, Vector3[] path, float time, bool isLocal = true, Action callBack = null)
    {
        // Total length of the polyline, summed segment by segment, so the whole path takes time
        // seconds at one constant speed; for points (0,0,0), (3,0,0), (3,4,0) the distance is 3 +
        // 4 = 7, and with time 2 the speed is 3.5 units per second.
        float distance = 0.0f;

        for (int i = 1; i < path.Length; i++)
            distance += Vector3.Distance(path[i - 1], path[i]);

        float sp = distance / time;

        // A new mover component is added on every call; it removes itself after the last point,
        // and that is what runs callBack.
        LinearPathMover mover = obj.AddComponent<LinearPathMover>();

        mover.StartMotion(path, sp, isLocal, callBack);
    }

    /// <summary>
    /// 물체를 지정한 지속시간 동안, 지정된 사이즈로 변화시키는 HOTween 효과
    /// </summary>
    /// <param name="obj">조작대상 게임오브젝트</param>
    /// <param name="scaleVec">변환할 사이즈(3차원벡터)</param>
    /// <param name="time">지속시간</param>
    /// <param name="delayTime">지연시간</param>
    /// <param name="type">모션타입</param>
    public static void ScaleTo(GameObject obj, Vector3 scaleVec, float time, float delayTime, EaseType type = EaseType.Linear)
    {
        // The property is named by string, so HOTween tweens transform.localScale by reflection,
        // starting after delayTime and lasting time seconds.
        TweenParms tp = new TweenParms();

        tp.Prop("localScale", scaleVec);
        tp.Ease(type);
        tp.Delay(delayTime);

        HOTween.To(obj.transform, time, tp);
    }

    /// <summary>
    /// 물체를 지정한 지속시간 동안, 지정된 위치로 이동시키는 HOTween 효과
    /// </summary>
    /// <param name="obj">조작대상 게임오브젝트</param>
    /// <param name="moveto">이동대상이 될 위치</param>
    /// <param name="time">지속시간</param>
    /// <param name="delayTime">지연시간</param>
    /// <param name="type">모션타입</param>
    public static void MoveTo(GameObject obj, Vector3 moveto, float time, float delayTime, EaseType type = EaseType.Linear)
    {
        TweenParms tp = new TweenParms();

        // Always moves in local space relative to the parent, unlike LinearPathMove which can also
        // use world position.
        tp.Prop("localPosition", moveto);
        tp.Ease(type);
        tp.Delay(delayTime);

        HOTween.To(obj.transform, time, tp);
    }

    /// <summary>
    /// 물체를 비활성, 투명화 상태에서 활성, 투명율 100%인 상태로 페이드인 하는 NGUI TweenAlpha 효과입니다.
    /// 만약 점등 효과를 적용하려는 소스에 UIWidget 컴포넌트가 포함되어 있지 않은 상태를 맞닥뜨리면,
    /// 자동으로 UIWidget 컴포넌트를 추가해준 후 다시 TweenAlpha 컴포넌트를 추가해서 작동시킵니다.
    /// </summary>
    /// <param name="obj">조작대상 게임오브젝트</param>
    /// <param name="from">시작시 알파 값</param>
    /// <param name="to">종료시 알파 값</param>
    /// <param name="duration">지속시간</param>
    /// <param name="delay">지연시간</param>
    public static void FadeInByTweenAlpha(this GameObject obj, float from, float to, float duration, float delay)
    {
        bool noWidget = false;

        UIWidget widget = obj.GetComponent<UIWidget>();

        if (widget == null)
        {
            widget = obj.AddComponent<UIWidget>();

            if (widget == null)
            {
                Debug.LogError("GameObject not contain UIWidget component");

                return;
            }

            // A widget added here starts at the from alpha rather than the widget default.
            widget.alpha = from;

            // Marks the widget as temporary so it is destroyed when the fade finishes; a widget
            // that was already there is left in place.
            noWidget = true;
        }

        // The object is activated before the tween is added so the fade is visible from its start.
        obj.SetActive(true);

        TweenAlpha ta = obj.AddComponent<TweenAlpha>();

        ta.from = from;
        ta.to = to;
        ta.duration = duration;
        ta.delay = delay;

        if (noWidget)
            ta.AddOnFinished(() => UnityEngine.Object.Destroy(widget));

        ta.PlayForward();
    }

    /// <summary>
    /// 물체를 활성, 투명율 낮음 상태에서 비활성, 투명율 100%인 상태로 페이드아웃 하는
    /// NGUI TweenAlpha 효과입니다.
    /// 만약 점등 효과를 적용하려는 소스에 UIWidget 컴포넌트가 포함되어 있지 않은 상태를 맞닥뜨리면,
    /// 자동으로 UIWidget 컴포넌트를 추가해준 후 다시 TweenAlpha 컴포넌트를 추가해서 작동시킵니다.
    /// </summary>
    /// <param name="obj">조작대상 게임오브젝트</param>
    /// <param name="duration">지속시간</param>
    /// <param name="delay">지연시간</param>
    public static void FadeOutByTweenAlpha(GameObject obj, float duration, float delay)
    {
        UIWidget widget = obj.GetComponent<UIWidget>();
        bool noWidget = false;

        if (widget == null)
        {
            widget = obj.AddComponent<UIWidget>();

            if (widget == null)
            {
                Debug.LogError("GameObject not contain UIWidget component");

                return;
            }
        }

        TweenAlpha ta = obj.AddComponent<TweenAlpha>();

        ta.from = 1.0f;
        ta.to = 0.0f;
        ta.duration = duration;
        ta.delay = delay;

        if (noWidget)
            ta.AddOnFinished(() => UnityEngine.Object.Destroy(widget));

        ta.AddOnFinished(() => obj.SetActive(false));

        ta.PlayForward();
    }
    
    /// <summary>
    /// Waits delay seconds, then moves from the current local position to to, shaping progress with
    /// animCurve; with btnFlag true the object is activated first and stays active, with false it
    /// is deactivated when the move ends.
    /// </summary>
    public static IEnumerator MoveToEffect(Transform tf, AnimationCurve animCurve, Vector3 to, float duration, float delay, bool btnFlag)
    {
        yield return new WaitForSeconds(delay);

        if(btnFlag)
            tf.gameObject.SetActive(btnFlag);

        var startTime = Time.time;
        Vector3 startPos = tf.localPosition;

        while(Time.time < startTime + duration)
        {
            // par runs from 0 toward 1 and the curve maps it to the share of the distance covered;
            // halfway through a 2 second move par is 0.5, and a curve value above 1 carries the
            // object past to.
            float par = (Time.time - startTime) / duration;
            Vector3 dst = startPos + (to - startPos) * animCurve.Evaluate(par);
            tf.localPosition = dst;
            yield return null;
        }

        // Snaps exactly to the target, because the loop exits before par reaches 1 and is skipped
        // entirely when duration is zero or less.
        tf.localPosition = to;

        tf.gameObject.SetActive(btnFlag);
    }

    /// <summary>
    /// Plain linear interpolation with no curve; it leaves the active state unchanged and skips the
    /// wait when delay is zero.
    /// </summary>
    public static IEnumerator MoveToEffect(Transform tf, Vector3 endPos, float duration, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        float startTime = Time.time;

        Vector3 startPos = tf.localPosition;

        while (Time.time < startTime + duration)
        {
            float par = (Time.time - startTime) / duration;

            tf.localPosition = Vector3.Lerp(startPos, endPos, par);

            yield return null;
        }

        tf.localPosition = endPos;
    }
    
    /// <summary>
    /// The helper is built from the start value and the label, and the Tweener it returns is passed
    /// back so the caller can control or chain it; format is passed through for displaying the
    /// number.
    /// </summary>
    public static Tweener TweenLabelNumber(this UILabel label, int fromNumber, int toNumber, float duration = 0.2f, EaseType easeType = EaseType.EaseOutQuad, string format = "#,##0")
    {
        Tweener instance = null;
        TweenLabelNumber component = new TweenLabelNumber(fromNumber, label);
        
        if (component != null)
        {
            instance = component.TweenNumber(toNumber, easeType, duration, format);
            component = null;
        }

        return instance;
    }

    /// <summary>
    /// Same as TweenLabelNumber but takes long values, for amounts beyond the int range of about
    /// 2.1 billion.
    /// </summary>
    public static Tweener TweenLabelLongNumber(UILabel label, long fromNumber, long toNumber, float duration = 0.2f, EaseType easeType = EaseType.EaseOutQuad, string format = "#,##0")
    {
        Tweener instance = null;
        TweenLabelNumber component = new TweenLabelNumber(fromNumber, label);

        if (component != null)
        {
            instance = component.TweenNumber(toNumber, easeType, duration, format);
            component = null;
        }

        return instance;
    }

    /// <summary>
    /// Uses the same helper to tween the sprite's fill amount between the two values instead of
    /// label text.
    /// </summary>
    public static Tweener TweenFillAmount(UISprite sprite, int fromNumber, int toNumber, float duration = 0.2f, EaseType easeType = EaseType.EaseOutQuad)
    {
        Tweener instance = null;
        TweenLabelNumber component = new TweenLabelNumber(fromNumber, sprite);
        if (component != null)
        {
            instance = component.TweenFillAmount(toNumber, easeType, duration);
            component = null;
        }
        return instance;
    }
}
