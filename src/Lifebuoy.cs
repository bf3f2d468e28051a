/*
 * A selectable lifebuoy that can sit inside a conch with up to three levels, on sand, or on a
 * crab. Each of these layers absorbs hits before the lifebuoy itself can be destroyed. Damage and
 * near-item damage both run PerformDamage, which peels one layer per hit: it damages the crab in
 * the lifebuoy's place, clears sand, or removes a conch level. Only a bare lifebuoy is destroyed
 * and reported. Each path that gets past the destroyed check ends by telling the current destroyer
 * whether the hit destroyed it. While in a conch, the lifebuoy cannot be selected and blocks
 * damage to the back field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lifebuoy : SelectableItem {

	public tk2dSpriteAnimator DestroyAnimation;

	private LifebuoyType lifebuoyType;

	private int _conchLevel;
	private bool _isOnSand;
	private bool _isOnCrab;

	public tk2dSprite ConchGraphics;
	public Animator ConchAnimator;

    public LifebuoyType GetLifebuoyType()
    {
        return lifebuoyType;
    }

    /// <summary>
    /// Red and Blue set their sprites. Any other type is stored without changing the sprite.
    /// </summary>
    public void SetLifebuoyType(LifebuoyType type)
    {
        switch (type)
        {
            case LifebuoyType.Red:
                MainSprite.SetSprite("lifebuoy_red");
                break;
            case LifebuoyType.Blue:
                MainSprite.SetSprite("lifebuoy_blue");
                break;
            default:
                break;
        }
        lifebuoyType = type;
	}

    public override void Move(ItemCoords target, ItemsMoveController currentController) {
		base.Move (target, currentController);
	}

    protected override bool IsCanSelect() {
        return (!MyFieldController.GetInputLockedState())
			&& (!IsInConch());
	}

	public bool IsInConch() {
		return _conchLevel > 0;
	}

	/// <summary>
	/// Conch level 1 shows sand when the lifebuoy is on sand, otherwise a conch. Levels 2 and 3
	/// show their own shell sprites. While any shell is active, the lifebuoy's own sprite is
	/// hidden.
	/// </summary>
	private void RefreshConchGraphics() {
		if (IsInConch()) {
			ConchGraphics.gameObject.SetActive(true);
			switch (_conchLevel) {
			case 1:
				if (_isOnSand) {
					ConchGraphics.SetSprite("sand");
				} else {
					ConchGraphics.SetSprite("conch");
				}
				break;
			case 2:
				ConchGraphics.SetSprite("conch_2");
				break;
			case 3:
				ConchGraphics.SetSprite("conch_3");
				break;
			default:
				break;
			}

			MainSprite.GetComponent<Renderer>().enabled = false;
		} else {
			ConchGraphics.gameObject.SetActive(false);
			MainSprite.GetComponent<Renderer>().enabled = true;
		}
	}

	public void SetConchLevel(int level) {
		_conchLevel = level;
		RefreshConchGraphics();
	}

	/// <summary>
	/// Clamped at zero, so extra calls on a bare lifebuoy leave it bare.
	/// </summary>
	public void DecreaseConchLevel() {
		_conchLevel--;
		if (_conchLevel < 0) {
			_conchLevel = 0;
		}
		RefreshConchGraphics();
	}

	public bool IsOnCrab() {
		return _isOnCrab;
	}

	public void SetCrabState(bool state) {
		_isOnCrab = state;
	}

	public bool IsOnSand() {
		return _isOnSand;
	}
	/// <summary>
	/// Sand is shown as conch level 1, so clearing sand sets the conch level to 0 and resets the
	/// scale the appear animation may have changed.
	/// </summary>
	public void SetSandState(bool isActive, bool withAnimation = true) {
		// A call with the current state does nothing, so the appear animation is not replayed.
		if (_isOnSand == isActive) { return; }
		_isOnSand = isActive;
		if (isActive) {

			if (withAnimation) {
				ConchAnimator.enabled = true;
				ConchAnimator.Play("AppearScaling");
			}

			SetConchLevel(1);
		} else {
			SetConchLevel(0);
			ConchAnimator.enabled = false;
			ConchGraphics.scale = Vector3.one;
		}
	}

    /// <summary>
    /// After destruction, further hits are reported as non-destroying to the destroyer that made
    /// them.
    /// </summary>
    override public void Damage(TilesDestroyer destroyer) {
        if (!_destroyed)
        {
            StartCoroutine(PerformDamage(destroyer));
        } else
        {
            destroyer.OnSingleTileDamaged(this, false);
        }

    }

    override public void DamageAsNearItem(TilesDestroyer destroyer) {
        if (!_destroyed)
        {
            StartCoroutine(PerformDamage(destroyer));
        }
        else
        {
            destroyer.OnSingleTileDamaged(this, false);
        }

    }

    private IEnumerator PerformDamage(TilesDestroyer destroyer) {
		bool destroy = false;
		if (_destroyed) { yield break; }
        _currentDestroyer = destroyer;

		if (_isOnCrab) { // lifebuoy is on crab

			// If no crab is found at these coordinates, the crab and sand states are cleared
			// instead of damaging a crab.
			Crab currentCrab = MyFieldController.GetCrab(Coords);

            if (currentCrab != null)
            {
                currentCrab.Damage(_currentDestroyer);
            }
            else
            {
                SetCrabState(false);
                SetSandState(false, true);
            }
        } else {

			if (_isOnSand) { // lifebuoy is on sand
				SetSandState(false, true);
			} else {

				if (IsInConch()) { // lifebuoy in seashell
					MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
					DecreaseConchLevel();
					SoundManager.PlaySound(SoundType.Crate);
				} else { // lifebuoy standalone

					// _destroyed is set before waiting on the animation, so hits that arrive while
					// it plays are reported as non-destroying by Damage.
					_destroyed = true;
					destroy = true;

					MyFieldController.TaskController.ReportLifebuoyDestroyed(this);

					MainSprite.gameObject.SetActive(false);
					DestroyAnimation.gameObject.SetActive(true);
					DestroyAnimation.Play ();

                    while (DestroyAnimation.Playing)
                    {
                        yield return null;
                    }
				}
			}
		}

		yield return new WaitForSeconds(0.1f);

        _currentDestroyer.OnSingleTileDamaged(this, destroy);
	}

    /// <summary>
    /// With earlier hits counted, damage passes through once those hits reach the conch level.
    /// Example: conch level 2 with 2 hits already made returns true. With 1 hit it returns false
    /// while still in a conch.
    /// </summary>
    public bool IsCanDamageBackField(int alreadyHittedCount) {
		if (alreadyHittedCount == 0) {
			return IsCanDamageBackField();
		} else {
			if (_conchLevel <= alreadyHittedCount) {
				return true;
			} else {
				return !IsInConch();
			}
		}
	}

	public override bool IsCanDamageBackField() {
		return !IsInConch();
	}

    void OnMouseUp() {
    }
}
