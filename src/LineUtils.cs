/*
 * Builds Vectrosity lines as children of a given object, registering each end cap texture once in
 * a shared list that CleanupCaps removes and resets.
 */
using Vectrosity;
using UnityEngine;
using System.Collections.Generic;

public static class LineUtils
{
    private static List<string> _caps = new List<string>();

    public static void CleanupCaps()
    {
        for (int i = 0; i < _caps.Count; i++)
        {
            VectorLine.RemoveEndCap(_caps[i]);
        }

        _caps = new List<string>();
    }

    public static VectorLine CreateChildLine(
        GameObject parent, Vector3[] localPoints,
        float width, Color color, Material material, Texture2D endCap = null)
    {
        if (endCap != null)
            SetupEndCap(endCap, material);

        // Width is scaled to screen height and divided by the parent's world x scale, so it keeps
        // its on-screen size once parented at unit scale: width 5 at 1080 pixels gives 5.4, and
        // under a parent scaled 2 the line is built with 2.7.
        float adjustedWidth = width * Screen.height/1000;

        VectorLine line = new VectorLine(parent.name, localPoints, material, adjustedWidth / parent.transform.lossyScale.x, LineType.Continuous, Joins.Weld);

        line.SetColor(color);

        if (endCap != null)
            line.endCap = endCap.name;

        line.vectorObject.gameObject.GetComponent<Renderer>().sortingLayerName = Utilities.ConvertSortingLayerToLayerName(0);
        line.vectorObject.gameObject.GetComponent<Renderer>().sortingOrder = 1;

        // The parent's own layer is overwritten with layer 1, and the line object takes that same
        // layer.
        parent.layer = 1;
        line.vectorObject.layer = parent.layer;

        line.Draw3D();

        var lineTransform = line.vectorObject.transform;

        lineTransform.parent = parent.transform;

        lineTransform.localScale = Vector3.one;
        lineTransform.localPosition = Vector3.zero;

        return line;
    }

    private static void SetupEndCap(Texture2D endCap, Material material)
    {
        // Caps are keyed by texture name, so two textures with the same name share the first
        // registration.
        if (!_caps.Contains(endCap.name))
        {
            VectorLine.SetEndCap(endCap.name, EndCap.Mirror, material, endCap);
            _caps.Add(endCap.name);
        }
    }
}
