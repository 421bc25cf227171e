/*
 * Links an effect host to a second object so that speed changes and activation applied to the host
 * are passed on to the linked object through NsEffectManager. Create attaches the component to the
 * parent and stores the link.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
    public GameObject m_LinkGameObject;

    public static NcDetachObject Create(GameObject parentObj, GameObject linkObject)
    {
        NcDetachObject detachObject = parentObj.AddComponent<NcDetachObject>();
        detachObject.m_LinkGameObject = linkObject;
        return detachObject;
    }

    /// <summary>
    /// Only runtime speed changes are passed on; any other call does nothing.
    /// </summary>
    public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
    {
        if (bRuntime)
            NsEffectManager.AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
    }

    /// <summary>
    /// With no linked object, activation changes are ignored.
    /// </summary>
    public override void OnSetActiveRecursively(bool bActive)
    {
        if (m_LinkGameObject != null)
            NsEffectManager.SetActiveRecursively(m_LinkGameObject, bActive);
    }
}
