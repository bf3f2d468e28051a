/*
 * Eel nest that counts turns and periodically spawns an eel on a random clear neighbouring fish
 * cell. NestStep advances the counter and plays a pregeneration clip one turn before spawning. At
 * the spawn it creates the eel through the field controller and plays its own start clip. When
 * that clip completes, the eel plays its generation animation. WaitAnimation then waits for the
 * eel to finish, clears it, rolls the next eel level and returns the nest to its idle clip.
 * SkipNextTurn makes the following NestStep do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EelNest : BaseItem
{
	public tk2dSpriteAnimator MainAnimator;

	private const string START_ANIMATION_NAME = "eel_start_nest";

	private const string WAIT_ANIMATION_NAME = "eel_waitGeneration";

	private const string PREGENERATION_NAME = "eel_nest_wait";

	private int _curStep;

	private Eel _generatedEel;

	private bool _isSkipNextTurn;

	private float _chance;

	private float _chanceRoyal;

	private int _period;

	private int _nextEelLevel = 1;

	/// <summary>
	/// Both chances arrive as percentages and are scaled to 0..1, and the first eel level is rolled
	/// immediately.
	/// </summary>
	public void InitNest(FieldEelNestData data)
	{
		this._chance = (float)data.Chance / 100f;
		this._chanceRoyal = (float)data.RoyalChance / 100f;
		this._period = data.Period;
		this.CalculateNextEelLevel();
	}

	public int Period
	{
		get
		{
			return this._period;
		}
	}

	protected override void Start()
	{
		base.Start();
		this.MainAnimator.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.Ontk2dAnimationCompleted);
		this.MainAnimator.Play(this.GetWaitAnimationName());
	}

	/// <summary>
	/// A roll above _chance gives level 2. For example, Chance 70 becomes 0.7, so a roll of 0.85
	/// gives level 2 and a roll of 0.3 gives level 1.
	/// </summary>
	private void CalculateNextEelLevel()
	{
		float value = UnityEngine.Random.value;
		if (value > this._chance)
		{
			this._nextEelLevel = 2;
		}
		else
		{
			this._nextEelLevel = 1;
		}
	}

	private string GetAnimationSuffix(bool canBeSpecial = true)
	{
		string text = string.Empty;
		if (canBeSpecial && AppController.GetInstance().SpecialMode == SpecialSeasonMode.March2016)
		{
			text += "_special";
		}
		if (this._nextEelLevel > 1)
		{
			text += "_r";
		}
		return text;
	}

	private string GetStartAnimationName()
	{
		return "eel_start_nest" + this.GetAnimationSuffix(true);
	}

	private string GetWaitAnimationName()
	{
		return "eel_waitGeneration";
	}

	public string GetPregenerationName()
	{
		return "eel_nest_wait" + this.GetAnimationSuffix(false);
	}

	/// <summary>
	/// Out-of-range types are clamped, so 0 becomes 1 and 5 becomes 2.
	/// </summary>
	public void SetNextEelType(int type)
	{
		this._nextEelLevel = Mathf.Clamp(type, 1, 2);
	}

	/// <summary>
	/// The start clip name depends on _nextEelLevel, which stays unchanged until WaitAnimation
	/// rerolls it, so the name still matches when the clip completes.
	/// </summary>
	private void Ontk2dAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == this.GetStartAnimationName() && this._generatedEel != null)
		{
			this._generatedEel.AnimateGeneration();
		}
	}

	/// <summary>
	/// Does nothing on turns when no eel was generated.
	/// </summary>
	public IEnumerator WaitAnimation()
	{
		if (this._generatedEel != null)
		{
			yield return base.StartCoroutine(this._generatedEel.WaitAnimation());
			this._generatedEel = null;
			this.CalculateNextEelLevel();
			this.MainAnimator.Play(this.GetWaitAnimationName());
		}
	}

	/// <summary>
	/// Returns true only on a turn that spawned an eel. A skipped turn clears the flag without
	/// advancing the counter.
	/// </summary>
	public bool NestStep()
	{
		if (!this._isSkipNextTurn)
		{
			bool result = false;
			this._curStep++;
			// With Period 3, the second call plays the pregeneration clip and the third tries to
			// spawn. If no neighbour is free, the counter is not reset, so each later turn
			// retries.
			if (this._curStep >= this._period)
			{
				List<ItemCoords> list = new List<ItemCoords>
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
				List<ItemCoords> list2 = new List<ItemCoords>();
				foreach (ItemCoords current in list)
				{
					ItemCoords coords = new ItemCoords(this.Coords.I + current.I, this.Coords.J + current.J);
					// Board bounds of 0..7 are fixed here on both axes.
					if (coords.I >= 0 && coords.I < 8 && coords.J >= 0 && coords.J < 8 && this.MyFieldController.IsClearFish(new ItemCoords(coords.I, coords.J)))
					{
						list2.Add(coords);
					}
				}
				if (list2.Count != 0)
				{
					// The integer Random.Range excludes its upper bound, so any free cell can be
					// chosen.
					this._generatedEel = this.MyFieldController.AddEel(list2[UnityEngine.Random.Range(0, list2.Count)], this._nextEelLevel);
					this._generatedEel.AnimateGenerationStart();
					this.MainAnimator.Play(this.GetStartAnimationName());
					this._curStep = 0;
					result = true;
				}
			}
			else if (this._curStep == this._period - 1)
			{
				this.MainAnimator.Play(this.GetPregenerationName());
			}
			this.RefreshNestGraphics();
			return result;
		}
		this._isSkipNextTurn = false;
		return false;
	}

	private void RefreshNestGraphics()
	{
	}

	public void SkipNextTurn()
	{
		this._isSkipNextTurn = true;
	}

	/// <summary>
	/// Removes an eel whose generation was still pending when the nest itself is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (this._generatedEel != null)
		{
			Destroy(this._generatedEel.gameObject);
		}
	}
}
