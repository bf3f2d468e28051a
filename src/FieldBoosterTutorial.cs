/*
 * While the step at _boosterStepIndex shows, the booster button is placed _buttonZOffset below
 * that step's root in z. Its saved position is restored when another step shows or the tutorial
 * ends.
 */
using UnityEngine;



public class FieldBoosterTutorial : FieldTutorial {

	[SerializeField]
	Transform _boosterButtonTransform;
	
	[SerializeField]
	int _boosterStepIndex;

	Vector3 _defaultBoosterPosition;
	bool _boosterStepShowed;
	[SerializeField]
	float _buttonZOffset = 21;

	protected override void RefreshCurrentStep (FieldTutorial.ShowTutorialResult result)
	{
		if (_currentStep == _boosterStepIndex) {
			_defaultBoosterPosition = _boosterButtonTransform.localPosition;
			// x and y are kept; with the root at z 0 and the default offset of 21, the button goes
			// to z -21.
			_boosterButtonTransform.localPosition = new Vector3() {
				x = _boosterButtonTransform.localPosition.x,
				y = _boosterButtonTransform.localPosition.y,
				z = Steps[_currentStep].Root.transform.localPosition.z - _buttonZOffset
			};
			_boosterStepShowed = true;
		} else if (_boosterStepShowed) {
			ResetBoosterPosition();
		}
		base.RefreshCurrentStep (result);
	}

	protected override void EndTutorial (tk2dUIItem obj = null)
	{
		base.EndTutorial (obj);
		if (_boosterStepShowed) {
			ResetBoosterPosition();
		}
	}

	void ResetBoosterPosition()
	{
		_boosterStepShowed = false;
		_boosterButtonTransform.localPosition = _defaultBoosterPosition;
	}
}
