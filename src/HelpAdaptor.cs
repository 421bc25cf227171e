/// <summary>
/// On its first LateUpdate, resets the child help scroll view's position once, guarded by inited.
/// </summary>
public class HelpAdaptor : UnityEngine.MonoBehaviour {
    private bool inited;
    public UIRoot uiRoot;

    private void LateUpdate() {
        if (!inited) {
            UIScrollView sv    = transform.FindChild("helpScrollView").GetComponent<UIScrollView>();
            sv.ResetPosition();
            inited = true;
        }
    }
}
