/*
 * Stores horizontal and vertical offsets from an origin and converts a chosen offset into a single
 * coordinate in a given transform's local space.
 */
using UnityEngine;

namespace Raltero.Engine.Slots
{
  public class SymbolLocationVO
  {
    public float[] horizontal;
    public float[] vertical;
    public Vector3 origin;

    public float LocalHorizontal(Transform loc, int index)
    {
      Vector3 worldpt = origin + Vector3.right * horizontal[index];
      return loc.worldToLocalMatrix.MultiplyPoint3x4(worldpt).x;
    }

    public float LocalVertical(Transform loc, int index)
    {
      Vector3 worldpt = origin + Vector3.up * vertical[index];
      return loc.worldToLocalMatrix.MultiplyPoint3x4(worldpt).y;
    }
  }
}
