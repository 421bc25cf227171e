/*
 * Destroys its own GameObject in Awake, so any object carrying this component is removed as soon
 * as it first becomes active.
 */
using UnityEngine;

public class NcDontActive : NcEffectBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }

    void OnEnable()
    {
    }
}
