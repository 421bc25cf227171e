/*
 * Forwards Unity animation events to delegates that other code sets. An animation event calls a
 * handler here by its method name, and the handler calls the matching delegate with this
 * component's GameObject if one is set. Get returns the listener already on a GameObject or adds
 * one, so callers can attach delegates without checking first.
 */
using UnityEngine;

public class AnimEventListener : MonoBehaviour {

    public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);
	public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public object parameter;
    public VoidDelegate onStartAnim;
    public VoidDelegate onMiddleAnim;
    public VoidDelegate onEndAnim;
    public VoidDelegate onSlotAnim;
    public BoolDelegate onStart;
    public BoolDelegate onMiddle;
    public BoolDelegate onEnd;
    public VoidDelegate onOneBetAnim;
    public VoidDelegate onOneDot5BetAnim;
    public VoidDelegate onTwoBetAnim;
    public VoidDelegate onTwoDot5BetAnim;
    public VoidDelegate onThreeBetAnim;
    public VoidDelegate onFiveBetAnim;

    void OnStartAnim()
    {
        if(onStartAnim != null) onStartAnim(gameObject);
    }
    void OnMiddleAnim()
    {
        if(onMiddleAnim != null) onMiddleAnim(gameObject);
    }
    void OnEndAnim()
    {
        if(onEndAnim != null) onEndAnim(gameObject);
    }
    /// <summary>
    /// An animation event named OnSlotMachineShowOut raises onSlotAnim, so the event name in the
    /// clip must be this method name and not the field name.
    /// </summary>
    void OnSlotMachineShowOut()
    {
        if(onSlotAnim != null) onSlotAnim(gameObject);
    }
    void OnOneBetAnim() {
        if(onOneBetAnim != null) onOneBetAnim(gameObject);
    }
    void OnOneDot5BetAnim() {
        if(onOneDot5BetAnim != null) onOneDot5BetAnim(gameObject);
    }
    void OnTwoBetAnim() {
        if(onTwoBetAnim != null) onTwoBetAnim(gameObject);
    }
    void OnTwoDot5BetAnim() {
        if(onTwoDot5BetAnim != null) onTwoDot5BetAnim(gameObject);
    }
    void OnThreeBetAnim() {
        if(onThreeBetAnim != null) onThreeBetAnim(gameObject);
    }
    void OnFiveBetAnim() {
        if(onFiveBetAnim != null) onFiveBetAnim(gameObject);
    }

    /// <summary>
	/// Get or add an event listener to the specified game object.
	/// </summary>
	
	static public AnimEventListener Get (GameObject go)
	{
        // Reusing an existing component means only one listener sits on each GameObject, and a
        // later caller's delegate assignment replaces an earlier one.
        AnimEventListener listener = go.GetComponent<AnimEventListener>();
		if (listener == null) listener = go.AddComponent<AnimEventListener>();
		return listener;
	}

}
