/*
 * Moves its object through a list of points one segment at a time, chaining linear HOTween tweens
 * at a fixed speed, and calls back when it removes itself.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class LinearPathMover : MonoBehaviour
{
    int index;
    bool isLocal;

    Vector3[] path;

    float speed;

    Action _callBack = null;

    void MotionStep()
    {
        // Past the last point the component destroys itself and OnDestroy runs the callback; a
        // one-point path ends here at once.
        if (index >= path.Length)
        {
            Destroy(this);
            return;
        }

        string str = "position";

        if (isLocal)
            str = "localPosition";

        // SpeedBased makes speed units per second rather than a duration, and OnComplete calls
        // MotionStep again for the next point.
        HOTween.To(gameObject.transform, speed, new TweenParms().Prop(str, path[index])
            .Ease(EaseType.Linear).SpeedBased()
            .OnComplete(MotionStep));

        index++;
    }

    public void StartMotion(Vector3[] p, float s, bool l, Action callBack = null)
    {
        path = p;

        speed = s;

        isLocal = l;

        _callBack = callBack;

        // Starts at 1 because the object is snapped to path[0] first, so path needs at least one
        // point.
        index = 1;

        if (isLocal)
            transform.localPosition = path[0];
        else
            transform.position = path[0];

        MotionStep();
    }

    private void OnDestroy()
    {
        if (_callBack != null)
        {
            _callBack();
            _callBack = null;
        }
    }
}
