using UnityEngine;
using System;

/// <summary>
/// Tornado effect: shows for at least TIME seconds and waits for the field shuffle to finish.
/// </summary>
public class Tornado : MonoBehaviour {

	const float TIME = 2f;
	float _timer;
	bool _isFieldMixed;
	bool _isRotationDone;
	Action _callback;

	public void Activate (Action callback) {
		gameObject.SetActive (true);
		// Cleared here, so the callback waits for both the 2-second rotation and the shuffle report.
		_isFieldMixed = false;
		_callback = callback;
		_isRotationDone = false;
	}

	public void ReportFieldMixed () {
		_isFieldMixed = true;
		Finish();
	}

	void Update () {
		if (_timer < TIME) {
			_timer += Time.deltaTime;
		} else {
			_isRotationDone = true;
			Finish();
			// Timer resets, so Finish may run every 2 seconds while the object stays active.
			_timer = 0;
		}
	}

	void Finish () {
		if (_isFieldMixed && _isRotationDone) {
			_callback();
			gameObject.SetActive(false);
		}
	}
}
