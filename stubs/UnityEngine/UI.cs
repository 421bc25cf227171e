// Stand-in for Unity's UI module namespace (UnityEngine.UI): imported by the code, no type of it used.
namespace UnityEngine.UI
{
	internal static class UINamespace { }
}
