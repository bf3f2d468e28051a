/*
 * Represents an eel piece on the field, whose movement options and sprite variant depend on
 * EelLevel. A jump plays the start-tile clip, then the completion handler snaps the eel to its
 * Coords and plays the end clip, and only that end clip clears IsMoving. Callers start an
 * animation and then yield on WaitAnimation until IsMoving drops. Damage hides the sprite, asks
 * the field controller to prepare the eel's removal, notifies the destroyer and reports the kill
 * to the task controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Eel : SelectableItem
{
	public int EelLevel;

	public bool IsMoving;

	public tk2dSpriteAnimator MainAnimator;

	private const string START_TILE = "eel_start_tile";

	private const string END = "eel_end";

	protected override void Start()
	{
		base.Start();
		// Assigning the handler replaces any earlier completion callback on this animator, so this
		// eel receives every clip that finishes.
		this.MainAnimator.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.Ontk2dAnimationCompleted);
	}

	private void Ontk2dAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// Clip names are compared with their suffix included, so EelLevel and the special mode
		// must not change between starting and finishing a clip, or neither branch matches and
		// IsMoving stays true.
		if (clip.name == this.GetStartTileAnimationName())
		{
			this._transform.localPosition = this.GetLocalPosition(this.Coords);
			this.MainAnimator.Play(this.GetEndAnimationName());
		}
		else if (clip.name == this.GetEndAnimationName())
		{
			this.IsMoving = false;
		}
	}

	public override void Damage(TilesDestroyer destroyer)
	{
		// Unlike DamageAsCenter, this path also hides the sprite and reports the destroyed eel to
		// the task controller.
		this.MainSprite.GetComponent<Renderer>().enabled = false;
		this.MyFieldController.PrepareToDestroyEel(this);
		destroyer.OnSingleTileDamaged(this, true);
		this.MyFieldController.TaskController.ReportEelDestroyed(this);
	}

	public override void DamageAsCenter(TilesDestroyer destroyer)
	{
		this.MyFieldController.PrepareToDestroyEel(this);
		destroyer.OnSingleTileDamaged(this, true);
	}

	protected override void RefreshGraphics()
	{
		this.MainSprite.SetSprite("eel_tile" + this.GetAnimationSuffix() + "_000");
	}

	/// <summary>
	/// Offsets are relative to the eel's own cell. Level 1 gets the eight neighbours, level 2 adds
	/// four straight two-cell jumps, and any other level gets an empty list.
	/// </summary>
	public List<ItemCoords> GetAllPossibleMoves()
	{
		List<ItemCoords> result = new List<ItemCoords>();
		if (this.EelLevel == 1)
		{
			result = new List<ItemCoords>
			{
				new ItemCoords(1, 0),
				new ItemCoords(-1, 0),
				new ItemCoords(0, 1),
				new ItemCoords(0, -1),
				new ItemCoords(1, 1),
				new ItemCoords(-1, 1),
				new ItemCoords(-1, -1),
				new ItemCoords(1, -1)
			};
		}
		if (this.EelLevel == 2)
		{
			result = new List<ItemCoords>
			{
				new ItemCoords(2, 0),
				new ItemCoords(-2, 0),
				new ItemCoords(0, 2),
				new ItemCoords(0, -2),
				new ItemCoords(1, 0),
				new ItemCoords(-1, 0),
				new ItemCoords(0, 1),
				new ItemCoords(0, -1),
				new ItemCoords(1, 1),
				new ItemCoords(-1, 1),
				new ItemCoords(1, -1),
				new ItemCoords(-1, -1)
			};
		}
		return result;
	}

	/// <summary>
	/// Only a Fish that is not already under an eel and can damage the back field passes; any other
	/// item type returns false.
	/// </summary>
	public bool CanStepOn(BaseItem item)
	{
		bool result = true;
		if (item is Fish)
		{
			if ((item as Fish).IsOnEel())
			{
				result = false;
			}
			if (!(item as Fish).IsCanDamageBackField())
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	public static bool IsBlockedBy(Fish tile)
	{
		return tile.IsInOil() || tile.IsInConch() || tile.IsInAquarium() || tile.IsOnSeaweed();
	}

	public void AnimateJump()
	{
		this.IsMoving = true;
		this.MainAnimator.Play(this.GetStartTileAnimationName());
	}

	public void AnimateGeneration()
	{
		this.IsMoving = true;
		this.MainAnimator.Play(this.GetEndAnimationName());
	}

	public void AnimateGenerationStart()
	{
		this.IsMoving = true;
		this.MainAnimator.Play("eel_waitGeneration");
	}

	protected override void OnMoveFinished()
	{
		base.OnMoveFinished();
		this.RefreshGraphics();
	}

	/// <summary>
	/// Yields one frame at a time while IsMoving is true, so the caller resumes after the end clip
	/// completes.
	/// </summary>
	public System.Collections.IEnumerator WaitAnimation()
	{
		while (IsMoving)
		{
			yield return null;
		}
	}

	private string GetEndAnimationName()
	{
		return END + this.GetAnimationSuffix();
	}

	public string GetStartTileAnimationName()
	{
		return START_TILE + this.GetAnimationSuffix();
	}

	/// <summary>
	/// For example, level 2 in the special season mode gives "_special_r", which makes the end clip
	/// "eel_end_special_r".
	/// </summary>
	private string GetAnimationSuffix()
	{
		string text = string.Empty;
		if (AppController.GetInstance().SpecialMode == SpecialSeasonMode.March2016)
		{
			text += "_special";
		}
		if (this.EelLevel > 1)
		{
			text += "_r";
		}
		return text;
	}
}
