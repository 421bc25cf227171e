using UnityEngine;

/// <summary>
/// Component holding serialized particle prefab, camera, scale and position values set in the
/// Inspector; it has no methods.
/// </summary>
public class ParticleEffectObject : MonoBehaviour {
	[SerializeField] private GameObject	_particlePrefeb;
	[SerializeField] private GameObject _cameraGO;
	[SerializeField]
	private Vector3 _scale = Vector3.one;
	[SerializeField]
	private Vector3 _pos = Vector3.zero;
}
