/*
 * Registers the assigned camera for Vectrosity 3D lines; on destroy it removes the VectorDrawing
 * end caps and clears the camera.
 */
using UnityEngine;
using Vectrosity;

namespace Raltero.Engine.Slots
{
  public class VectorSetup : MonoBehaviour
  {
    public Camera vectorCamera;

    void Awake()
    {
      VectorLine.SetCamera3D(vectorCamera);
    }

    private void OnDestroy()
    {
      VectorDrawing.CleanupCaps();
      VectorLine.ClearCamera3D();
    }
  }
}
