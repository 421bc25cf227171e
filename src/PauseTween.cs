/*
 * Pauses or resumes all HOTween tweens on this GameObject whenever GameClock raises OnPaused,
 * subscribing in Start and unsubscribing in OnDestroy.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class PauseTween : MonoBehaviour
{

public PauseTween()
{
}
private void ClockPaused(bool paused)
{
if (paused) HOTween.Pause(base.gameObject);
else HOTween.Play(base.gameObject);
}
private void OnDestroy()
{ GameClock.OnPaused -= new Action<bool>(ClockPaused);
}
private void Start()
{ GameClock.OnPaused += new Action<bool>(ClockPaused); }

}
