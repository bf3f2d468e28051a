/*
 * Animates the hoop booster. After an item is chosen in selection mode, the hoop flies to that
 * item's cell and plays its animation, whose events drive the rest. OnUseAnimation applies the
 * hoop to the item, and FieldController.EndHoop runs once that point and OnTileDestroyed have both
 * occurred. OnAnimationEnds hides the object and calls the end callback.
 */
using UnityEngine;
using System;

public class Hoop : MonoBehaviour {
	
	public FieldController FieldController;
	BaseItem _itemToDestroy;

	bool _isNeedMove;
	Transform _transform;

	Vector3 _target;
	Action _onMoveFinished;
	Action _callback;

	public Animator Animator;

	bool _isTileDestroyed;
	bool _isUsePointPassed;

	/// <summary>
	/// Unlike Dolphin, the finish flags are not reset here; RunHoop resets them.
	/// </summary>
	public void Use(Action onEndUse, Action onStartUse) {
		FieldController.PrepareSelectionMode(selectedItem => RunHoop(selectedItem, onEndUse, onStartUse));

	}

	/// <summary>
	/// The target cell is (I*80, -J*80) with z kept, so I 2 and J 3 give (160, -240). A null item
	/// ends use without running the start callback.
	/// </summary>
	void RunHoop(BaseItem item, Action onEndUse, Action onStartUse) {
		if (item == null) {
			if (onEndUse != null) {
				onEndUse();
			}
			return;
		}
		if (onStartUse != null) {
			onStartUse();
		}

		if (_transform == null) {
			_transform = transform;
		}
		_callback = onEndUse;
		gameObject.SetActive (true);
		FieldController.PrepareHoop (item, this);
		var vec = GetPostitionByItemCoords (item.Coords);
		_target = new Vector3(vec.x, vec.y, _transform.localPosition.z);
		_itemToDestroy = item;
		_isTileDestroyed = false;
		_isUsePointPassed = false;
		StartMove (StartAnimation);
	}

	void Update() {
		if (_isNeedMove) {
			var vec = _transform.localPosition - _target;
			var length = vec.magnitude;

			// Same speed and 10-unit stop as the dolphin; on arrival _onMoveFinished runs
			// StartAnimation.
			if (length > 10) {
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime*750*2);
			} else {
				_isNeedMove = false;
				_onMoveFinished();
			}
		}
	}

	void StartMove(Action onMoveFinished) {
		_isNeedMove = true;
		_onMoveFinished = onMoveFinished;
	}

	void StartAnimation() {
		SoundManager.PlaySound (SoundType.Pithchfork);
		Animator.SetTrigger ("isPlayed");
	}

	/// <summary>
	/// Called when the animation ends; _callback is the onEndUse passed to Use.
	/// </summary>
	public void OnAnimationEnds () {
		gameObject.SetActive(false);
		_callback();
	}

	public void OnUseAnimation () {
		FieldController.UseHoop(_itemToDestroy);
		_isUsePointPassed = true;
		Finish();
	}

	public void OnTileDestroyed() {
		_isTileDestroyed = true;
		Finish();
	}

	void Finish() {
		if (_isTileDestroyed && _isUsePointPassed) {
			FieldController.EndHoop();
		}
	}

	Vector3 GetPostitionByItemCoords(ItemCoords coords) {
		float x = coords.I * 80;
		float y = -coords.J * 80;
		return new Vector3 (x, y, 0);
	}
}
