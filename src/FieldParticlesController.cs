/*
 * Plays field effects by emitting particles at cell positions 80 units apart. ShowEchinusEffect
 * starts a one-second shake: the listed objects are reparented under ShakePoint, and Update
 * jitters ShakePoint each frame. When the timer runs out, Update restores the parents and local
 * positions and invokes the callbacks collected so far. The other methods emit one-off bursts for
 * explosions, bubbles, jar and conch pieces, or pass lightning on to the per-cell emitter grid.
 */
using UnityEngine;
using System;

public class FieldParticlesController : MonoBehaviour
{
	public EmmiterLine[] BubbleEmmiters;
	public ParticleSystem Bubbles;
	public ParticleSystem Explode;
	public Transform MainFieldParent;
	public ParticleSystem[] Jar1;
	public ParticleSystem[] Jar2;
	public ParticleSystem[] Conch;

	public Transform ShakePoint;
	public Transform[] ObjectsToShake;
	/// <summary>
	/// Original parent of each shaken object, in the same order as ObjectsToShake; written by
	/// PrepareTransforms and restored by ReleaseTransforms.
	/// </summary>
	private Transform[] _parents;
	/// <summary>
	/// Local position of each shaken object before reparenting. It must be restored explicitly,
	/// because reparenting keeps the world position and so changes the local one.
	/// </summary>
	private Vector3[] _defaultPos;
	private Vector3 _defaultLocalPosition;
	private bool _isShake;
	private float _timer;
	private const float SHAKE_TIME = 1f;

	private Action _callback;

	/// <summary>
	/// Saves parents and positions before reparenting so ReleaseTransforms can undo it.
	/// ShakePoint's resting position becomes the centre of the jitter.
	/// </summary>
	void PrepareTransforms ()
	{
		_parents = new Transform[ObjectsToShake.Length];
		_defaultPos = new Vector3[ObjectsToShake.Length];
		for (int i = 0; i < ObjectsToShake.Length; i++) {
			_parents [i] = ObjectsToShake [i].parent;
			_defaultPos [i] = ObjectsToShake [i].transform.localPosition;
			ObjectsToShake [i].parent = ShakePoint;
		}
		_defaultLocalPosition = ShakePoint.localPosition;
	}

	void ReleaseTransforms ()
	{
		for (int i = 0; i < ObjectsToShake.Length; i++) {
			ObjectsToShake [i].parent = _parents [i];
			ObjectsToShake [i].localPosition = _defaultPos [i];
		}
	}

	void Update ()
	{
		if (_isShake)
		{
			// The offset is an int roll per axis from -50 to 49. MoveTowards starts from rest with
			// a step of deltaTime*500, so at 60 fps ShakePoint sits at most about 8.3 units from
			// rest, not the full offset.
			var shakedPos = _defaultLocalPosition + new Vector3(
				UnityEngine.Random.Range(-50, 50),
				UnityEngine.Random.Range(-50, 50),
				UnityEngine.Random.Range(-50, 50));
			ShakePoint.transform.localPosition = Vector3.MoveTowards(_defaultLocalPosition, shakedPos,
				Time.deltaTime * 500);
			// Counts up until it passes SHAKE_TIME. On the ending frame the transforms are
			// released before the callbacks run.
			if (_timer < SHAKE_TIME)
			{
				_timer += Time.deltaTime;
			}
			else
			{
				_isShake = false;
				_timer = 0;
				ReleaseTransforms();
				_callback();
			}
		}
	}

	/// <summary>
	/// Starts the shake and emits two explosion and fifty bubble particles at the cell. A second
	/// effect during the shake joins it, and each callback runs when it ends. The callback is added
	/// last, but Update cannot run before this method returns.
	/// </summary>
	public void ShowEchinusEffect (ItemCoords coords, Action callback)
	{
		// Only the first call of a shake saves the transforms and clears old callbacks. Saving
		// again mid-shake would record the jittered positions as the defaults.
		if (!_isShake)
		{
			PrepareTransforms ();
			_callback = null;
		}
		_isShake = true;
		var pos = GetPostitionByItemCoords(coords);
		pos -= new Vector3(0, 0, 50);
		for (int i = 0; i < 2; i++)
		{
			var em = new ParticleSystem.EmitParams()
			{
				position = pos,
				startSize = UnityEngine.Random.Range(500f, 700f),
				startColor = Color.white,
				rotation = UnityEngine.Random.Range(0f, 359f),
				startLifetime = Explode.main.startLifetime.constant
			};
			Explode.Emit(em, 1);
		}

		// Bubbles spread up to ±20 around the cell. The direction is not normalised, so speed
		// ranges from 0 up to about 1.41 × 500.
		for (int j = 0; j < 50; j++)
		{
			float idX = UnityEngine.Random.Range(-20, 20);
			float idY = UnityEngine.Random.Range(-20, 20);
			var idV = new Vector3(idX, idY, 0);
			var bem = new ParticleSystem.EmitParams()
			{
				position = pos + idV,
				startSize = UnityEngine.Random.Range(30f, 40f),
				startLifetime = Bubbles.main.startLifetime.constant,
				startColor = Bubbles.main.startColor.color,
				rotation = Bubbles.main.startRotation.constant,
				velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) *
					UnityEngine.Random.Range(300, 500)
			};
			Bubbles.Emit(bem, 1);
		}
		_callback += callback;
	}

	public void EmitBubbles(ItemCoords coords)
	{
		var pos = GetPostitionByItemCoords(coords);
		var em = new ParticleSystem.EmitParams()
		{
			position = pos,
			startSize = Explode.main.startSize.constant,
			startColor = Explode.main.startColor.color,
			rotation = UnityEngine.Random.Range(0f, 359f),
			startLifetime = Explode.main.startLifetime.constant
		};
		Explode.Emit(em, 1);
		// The smaller burst scales its random direction by the bubble system's own start speed
		// instead of 300–500.
		for (int j = 0; j < 10; j++)
		{
			float idX = UnityEngine.Random.Range(-20, 20);
			float idY = UnityEngine.Random.Range(-20, 20);
			var idV = new Vector3(idX, idY, 0);
			var bem = new ParticleSystem.EmitParams()
			{
				position = pos + idV,
				startSize = UnityEngine.Random.Range(30f, 40f),
				startLifetime = Bubbles.main.startLifetime.constant,
				startColor = Bubbles.main.startColor.color,
				rotation = Bubbles.main.startRotation.constant,
				velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * Bubbles.main.startSpeed.constant
			};
			Bubbles.Emit(bem, 1);
		}
	}

	private Vector3 GetPostitionByItemCoords(ItemCoords coords)
	{
		var posX = coords.I*80;
		var posY = -coords.J*80;
		return new Vector3(posX, posY, 0);
	}

	public void EmmitJar1(ItemCoords coords)
	{
		var pos = GetPostitionByItemCoords (coords);
		// The i-th Jar1 system takes velocities[i], so Jar1 must hold at most three systems.
		var velocities = new Vector3[] {
			Vector3.up * UnityEngine.Random.Range(90f, 120f),
			new Vector3(1, -1, 0) * 60,
			Vector3.left * 80
		};
		for (int i = 0; i < Jar1.Length; i++)
		{
			var em = new ParticleSystem.EmitParams()
			{
				position = pos,
				startSize = Jar1[i].main.startSize.constant,
				startColor = Jar1[i].main.startColor.color,
				startLifetime = Jar1[i].main.startLifetime.constant,
				velocity = velocities[i]
			};
			Jar1[i].Emit(em, 1);
		}
	}

	public void EmmitJar2(ItemCoords coords)
	{
		var pos = GetPostitionByItemCoords (coords);
		var velocities = new Vector3[] {
			Vector3.up * UnityEngine.Random.Range(90f, 120f),
			new Vector3(1, -1, 0) * 60,
			Vector3.left * 80
		};
		for (int i = 0; i < Jar2.Length; i++)
		{
			var em = new ParticleSystem.EmitParams()
			{
				position = pos,
				startSize = Jar2[i].main.startSize.constant,
				startColor = Jar2[i].main.startColor.color,
				startLifetime = Jar2[i].main.startLifetime.constant,
				velocity = velocities[i]
			};
			Jar2[i].Emit(em, 1);
		}
	}

	public void EmmitLigtning(ItemCoords coords, LightType type, int[] clamp, int[] maxSize)
	{
		// The emitter grid is indexed by J first, then I.
		BubbleEmmiters[coords.J].Cell[coords.I].PlayLighting(type, clamp, maxSize);
	}

	public void EmmitConch(ItemCoords coords, int conchLevel)
	{
		var pos = GetPostitionByItemCoords(coords);
		var velocities = new Vector3[]
		{
			(Vector3.up + Vector3.left)/2 * UnityEngine.Random.Range(90f, 120f),
			(Vector3.up + Vector3.right)/2 * 70,
			(Vector3.down + Vector3.right)/2 * 60,
			(Vector3.down + Vector3.left)/2 * 60
		};
		int[] levelIndexes;
		// Picks four of the Conch systems for each level, so Conch needs at least eight entries.
		// Level 2 mixes piece 0 with pieces 5–7, and unknown levels use level 1's set. The i-th
		// chosen system takes velocities[i].
		switch (conchLevel)
		{
			case 1:
				levelIndexes = new[] {0, 1, 2, 3};
				break;
			case 2:
				levelIndexes = new[] {0, 5, 6, 7};
				break;
			case 3:
				levelIndexes = new[] {4, 5, 6, 7};
				break;
			default:
				levelIndexes = new[] {0, 1, 2, 3};
				break;
		}
		for (int i = 0; i < levelIndexes.Length; i++)
		{
			var index = levelIndexes[i];
			var em = new ParticleSystem.EmitParams()
			{
				position = pos,
				startSize = Conch[index].main.startSize.constant,
				startColor = Conch[index].main.startColor.color,
				startLifetime = Conch[index].main.startLifetime.constant,
				velocity = velocities[i]
			};
			Conch[index].Emit(em, 1);
		}
	}
}

/// <summary>
/// One row of per-cell emitters. Wrapping the array lets Unity serialize and show the nested grid,
/// which it cannot do for a jagged array.
/// </summary>
[Serializable]
public class EmmiterLine
{
	public EmmiterController[] Cell;
}
