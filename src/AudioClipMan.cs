/*
 * Exposes a public, inspector-assignable array of audio clips on a scene object.
 */
using UnityEngine;

public class AudioClipMan : MonoBehaviour {
	public AudioClip[] _audio;
}
