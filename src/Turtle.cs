/*
 * A turtle that rises through stages as it is hit and is destroyed from the third stage on; it can
 * never be selected. Each hit runs PerformDamage, which jumps straight to the last stage if the
 * turtle is orthogonally next to a cell destroyed in this combo. It then advances a stage, waits
 * for the rise animation, and reports the hit to the stored destroyer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turtle : SelectableItem {

	[SerializeField] private tk2dSpriteAnimator anim;

	private int _curStage;

    public bool CanMakeStep;
	public bool FastDestroy;
	public bool IsGetTask;

	private bool _canDamage;

	private bool _animationCompleted;
			
	void Start() {
		_curStage = 0;
        CanMakeStep = true;
		FastDestroy = false;
		IsGetTask = true;
		_canDamage = true;
		_animationCompleted = true;
	}

	void OnEnable() {
		anim.AnimationCompleted += AnimationCompleted;
	}
		
	void OnDisable() {
		anim.AnimationCompleted -= AnimationCompleted;
	}
		
	private void AnimationCompleted(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		_animationCompleted = true;
	}

    override protected bool IsCanSelect() {
        return false;
    }

    override public void Damage(TilesDestroyer destroyer) {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    override public void DamageAsNearItem(TilesDestroyer destroyer) {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    private IEnumerator PerformDamage() {

		if (_canDamage) {

			foreach (var t in MyFieldController.DestroyedThisComboLong) {

				// Matches the cells directly above, below, left or right; diagonal cells do not
				// count. Example: a turtle at (3,4) matches (2,4) or (3,5) but not (2,5).
				if ((Coords.J == t.J)
					&& ((Coords.I == t.I + 1) || (Coords.I == t.I - 1))
					|| (Coords.I == t.I) 
					&& ((Coords.J == t.J + 1) || (Coords.J == t.J - 1))) {

					FastDestroy = true;
					break;
				}
			}

			NextStage();
		}

		while (!_animationCompleted) {
			yield return null;
		}

		// Stages 1 and 2 keep the turtle. From stage 3 on, every hit reports destroying, but the
		// task report and hiding run only once.
		if (_curStage <= 2) {
            _currentDestroyer.OnSingleTileDamaged(this, false); // making combo
		} else {
            _currentDestroyer.OnSingleTileDamaged(this, true); // destroyed
			if (!_destroyed) {
				if (IsGetTask) {
					MyFieldController.TaskController.ReportTurtleDestroyed(this); // reporting task
				}

				MainSprite.GetComponent<Renderer>().enabled = false;
				_destroyed = true;
			}
		}
        yield break;
    }

	public static bool CanPress(BaseItem item) {

		ItemType type = item.Type;

		// Only fish types can be pressed. Fish that block back-field damage, sit in a package or
		// on a star, or are echinus are excluded.
		bool canPress = (type == ItemType.RunFish) || (type >= ItemType.Fish1) && (type <= ItemType.Fish7);

		if (canPress) {

			Fish fish = item as Fish;
			if ((!fish.IsCanDamageBackField())
				|| (fish.IsInPackage())
				|| (fish.IsOnStar())
				|| (fish.IsEchinus())) {

				canPress = false;

			}
		}
		return canPress;
	}

    public void NextStage() {

        CanMakeStep = false;
		_animationCompleted = false;

		if (FastDestroy) {
			_curStage = 3;
		} else {
			_curStage += 1;
		}

		switch (_curStage) {
		case 1:
			anim.Play("TurtleRiseHalf");
			break;
		case 2:
			anim.Play("TurtleRiseFull");
			break;
		default:
			// Stage 3 and beyond have no clip, so the wait in PerformDamage ends at once.
			_animationCompleted = true;
			break;
		}
    }
}
