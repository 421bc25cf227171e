// Stand-in for FX Maker's NcEffectBehaviour (base of the Nc* effect scripts), NcCurveAnimation and NsEffectManager.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime) { }
	public virtual void OnSetActiveRecursively(bool bActive) { }
}

public class NcCurveAnimation : NcEffectBehaviour
{
	/// <summary>
	/// Does nothing here, whereas FX Maker's version restarts the curve animation.
	/// </summary>
	public void ResetAnimation() { }
}

public static class NsEffectManager
{
	public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
	{
		foreach (NcEffectBehaviour com in target.GetComponentsInChildren<NcEffectBehaviour>(true)) com.OnUpdateEffectSpeed(fSpeedRate, true);
	}

	public static void SetActiveRecursively(GameObject target, bool bActive)
	{
		foreach (NcEffectBehaviour com in target.GetComponentsInChildren<NcEffectBehaviour>(true)) com.OnSetActiveRecursively(bActive);
		target.SetActive(bActive);
	}
}
