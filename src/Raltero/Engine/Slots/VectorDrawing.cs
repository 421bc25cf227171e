/*
 * Draws a welded continuous Vectrosity line through given points as a child of its own object,
 * using the inspector's color, width, material and optional end cap.
 */
using Vectrosity;
using UnityEngine;
using System.Collections.Generic;

namespace Raltero.Engine.Slots
{
  public class VectorDrawing : MonoBehaviour
  {
    public Color color = Color.white;
    public float width = 1;
    public Material material;
    public Material endCap;

    VectorLine _line;

    static List<string> _caps = new List<string>();

    public static void CleanupCaps()
    {
      for (int i = 0; i < _caps.Count; i++)
      {
        VectorLine.RemoveEndCap(_caps[i]);
      }

      _caps = new List<string>();
    }

    public void SetPoints(Vector3[] points)
    {
      // Each call destroys any previous line, then builds a new line and stores its reference.
      if (_line != null)
        VectorLine.Destroy(ref _line);
      SetupLine(points);
    }

    private void SetupLine(Vector3[] points)
    {
      // The cap texture comes from the cap material's main texture, and each cap name is
      // registered once in a list shared by all instances until CleanupCaps.
      if (endCap != null && !_caps.Contains(endCap.name))
      {
        Texture2D[] capTextures = new Texture2D[] { endCap.mainTexture as Texture2D };
        VectorLine.SetEndCap(endCap.name, EndCap.Back, endCap, capTextures);
        _caps.Add(endCap.name);
      }

      // Width is scaled by screen height over 1000 and then divided by this object's world x
      // scale.
      float adjustedWidth = width * Screen.height / 1000;

      _line = new VectorLine(gameObject.name, points, material, adjustedWidth / transform.lossyScale.x, LineType.Continuous, Joins.Weld);

      _line.SetColor(color);
      if (endCap != null)
        _line.endCap = endCap.name;

      _line.Draw3D();

      _line.vectorObject.layer = gameObject.layer;

      var lineTransform = _line.vectorObject.transform;

      lineTransform.parent = transform;

      lineTransform.localScale = Vector3.one;
      // The line keeps its local x and y but takes its depth from the first point.
      lineTransform.localPosition = lineTransform.localPosition.WithZ(points[0].z);
    }
  }
}
