/*
 * Registers this object's camera for Vectrosity 3D lines, then releases it and the shared end caps
 * on destroy.
 */
using UnityEngine;
using Vectrosity;

public class LineCamera : MonoBehaviour
{
    void Awake()
    {
        VectorLine.SetCamera3D(GetComponent<Camera>());
    }

    private void OnDestroy()
    {
        LineUtils.CleanupCaps();
        VectorLine.ClearCamera3D();
    }
}
