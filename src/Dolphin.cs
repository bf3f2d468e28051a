/*
 * Animates the dolphin booster. After a column is chosen through FieldController's selection mode,
 * the dolphin starts below the field in that column, moves straight up and reports each item it
 * passes. FieldController.UseDolphin supplies the items to pass and calls OnTilesDestroyed.
 * Completion is signalled once both that call and the end of movement have happened, in either
 * order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Dolphin : MonoBehaviour {

	Transform _transform;
	bool _isNeedMove;
	Vector3 _target;
	Action _onMoveFinished;

	public FieldController FieldController;

	List<BaseItem> _destroyList;

	bool _isTileDestroyed;
	bool _isUsePointPassed;

	/// <summary>
	/// Both finish flags are reset before selection starts.
	/// </summary>
	public void Use(Action onEndUse, Action onStartUse) {
		_isTileDestroyed = false;
		_isUsePointPassed = false;
		FieldController.PrepareSelectionMode(selectedItem => RunDolphin(selectedItem, onEndUse, onStartUse));
	}

	/// <summary>
	/// A null item ends use without running the start callback. Otherwise start x is I*80 at y
	/// -860, so column 3 gives x 240; the target keeps x and z with y 600.
	/// </summary>
	void RunDolphin(BaseItem item, Action onEndUse, Action onStartUse) {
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

		SoundManager.PlaySound(SoundType.Plow);

		Vector3 vec = GetPostitionByItemCoords (item.Coords);
		_transform.localPosition = new Vector3 (vec.x, vec.y, _transform.localPosition.z);
		gameObject.SetActive (true);
		_isNeedMove = true;
		_target = new Vector3 (_transform.localPosition.x, 600, _transform.localPosition.z);
		_onMoveFinished = onEndUse;
		_destroyList = FieldController.UseDolphin (item.Coords, OnTilesDestroyed);
	}

	void Update(){
		if (_isNeedMove) {
			var vec = _transform.localPosition - _target;
			var length = vec.magnitude;

			// Moves at 1500 units per second until within 10 units of the target, then stops,
			// hides itself and tries to finish.
			if (length > 10) {
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime*750*2);
			} else {
				_isNeedMove = false;
				_isUsePointPassed = true;
				Finish();
				gameObject.SetActive(false);
			}
			DetectItemsCollision();
		}
	}

	/// <summary>
	/// Requires both flags; ReportDolphinFinished runs before the end callback.
	/// </summary>
	void Finish () {
		if (_isTileDestroyed && _isUsePointPassed) {
			FieldController.ReportDolphinFinished();
			_onMoveFinished();
		}
	}

	public void OnTilesDestroyed () {
		_isTileDestroyed = true;
		Finish();		
	}

	/// <summary>
	/// Handles at most one item per frame: the first listed item below the dolphin's current y is
	/// removed and reported, and a crab under a fish is stunned first.
	/// </summary>
	void DetectItemsCollision() {
		BaseItem itemForDestroy = null;
		foreach (var item in _destroyList) {
			if (item.transform.localPosition.y < _transform.localPosition.y) {
				itemForDestroy = item;
				break;
			}
		}
		
		if (itemForDestroy != null) {
			_destroyList.Remove(itemForDestroy);
			if (itemForDestroy is Fish && (itemForDestroy as Fish).IsOnCrab()) {
				var crab = FieldController.GetCrab(itemForDestroy.Coords);
				if (crab != null) {
					crab.Stun();
				}
			}
			FieldController.ReportDolphinCollides(itemForDestroy);
		}
	}

	Vector3 GetPostitionByItemCoords(ItemCoords coords) {
		float x = coords.I * 80;
		return new Vector3 (x, -860, 0);
	}
}
