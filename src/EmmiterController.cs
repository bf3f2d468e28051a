/*
 * Caches its transform in Start for GetPos, and PlayLighting passes its arguments unchanged to the
 * assigned LightingEffectController.
 */
using UnityEngine;

public class EmmiterController : MonoBehaviour {

	Transform _transform;

	public LightingEffectController LightingController;

	// Use this for initialization
	void Start () {
		_transform = transform;
	}


	public Vector3 GetPos() {
		return _transform.position;
	}

	public void PlayLighting(LightType type, int[] clamp, int[] maxSize) {
		LightingController.Play (type, clamp, maxSize);
	}
}
