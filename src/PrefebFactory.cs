/*
 * Instantiates a prefab from Resources under Prefabs/ as a child of the first UIRoot found, and
 * names it after its path. Returns null when there is no UIRoot.
 */
using UnityEngine;

public class PrefebFactory
{
    public static GameObject CreateInRoot(string path)
    {
        UIRoot ur = GameObject.FindObjectOfType<UIRoot>();
        if (ur != null)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/" + path);
			GameObject go = NGUITools.AddChild(ur.gameObject, prefab);
            go.name = path;
            return go;
        }
        return null;
    }
}
