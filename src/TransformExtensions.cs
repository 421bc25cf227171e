/*
 * Static helpers for transform positions: summing local offsets up the hierarchy, reparenting
 * while keeping local scale, and setting one position axis.
 */
using UnityEngine;

public static class TransformExtensions
{
  /// <summary>
  /// 사용하지 마세요...
  /// </summary>
	public static Vector3 GetTotalOffset(Transform tr, bool countScale = false)
	{
		// Adds every local position from tr up to the root; with countScale, transforms whose x
		// scale is above 0.5 multiply into a total that the sum is divided by, so a child at
		// (2,0,0) under a parent at (1,0,0) scaled 2 gives (3,0,0) / 2 = (1.5,0,0).
		Vector3 result = Vector3.zero;
		Vector3 totalScale = Vector3.one;

		for(Transform tt = tr; tt != null; tt = tt.parent)
		{
			result += tt.localPosition;
			if(countScale)
				if(tt.localScale.x > 0.5f)            
					totalScale.Scale(tt.localScale);
		}
		result.Scale(new Vector3(1f/totalScale.x, 1f/totalScale.y, 1f/totalScale.z));
		return result;
	}

	public static void ParentScaled(Transform tr, Transform parent)
  {
    Vector3 ls = tr.localScale;
    // Assigning parent keeps the world placement and so rewrites localScale; restoring the saved
    // value keeps the old local scale under the new parent.
    tr.parent = parent;
    tr.localScale = ls;      
  }

  public static void SetLocalPositionX(Transform tr, float v)
  {
    tr.localPosition = tr.localPosition.WithX(v);
  }

  public static void SetLocalPositionY(Transform tr, float v)
  {
    tr.localPosition = tr.localPosition.WithY(v);
  }

  public static void SetLocalPositionZ(Transform tr, float v)
  {
    tr.localPosition = tr.localPosition.WithZ(v);
  }

  public static void SetPositionX(Transform tr, float v)
  {
    tr.position = tr.position.WithX(v);
  }

  public static void SetPositionY(Transform tr, float v)
  {
    tr.position = tr.position.WithY(v);
  }

  public static void SetPositionZ(Transform tr, float v)
  {
    tr.position = tr.position.WithZ(v);
  }
}
