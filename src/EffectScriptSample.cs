/*
 * Empty NcEffectBehaviour subclass whose Unity frame, physics and gizmo callbacks have no-op
 * bodies.
 */
using UnityEngine;

public class EffectScriptSample : NcEffectBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
    }

    public void LateUpdate()
    {
    }

    void OnDrawGizmos()
    {
    }
}
