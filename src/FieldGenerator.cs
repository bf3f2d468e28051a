/*
 * Builds the 8×8 playfield for the current level. GenerateNormalField loads the level and shifts
 * the field and task-particle parents so a smaller grid is centred. PrepareGeneration then turns
 * the level's seven colour chances into cumulative ranges, RandomizeField fills the RandomFish
 * cells, and GeneratePrefabs places pooled fish or instantiated items into the caller's arrays.
 * The ranges, chances and colour list that PrepareGeneration fills are shared by
 * GetRandomizedItem, GetEqualRandomizedItem and IsCanGenerateItem, so it must run before any of
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FieldGenerator : MonoBehaviour
{
	private BaseItem[,] _mainField;
	private BaseItem[,] _backField;
	/// <summary>
	/// Upper end of each colour's slice of [0, _maxRange); -1 marks a colour whose chance is zero.
	/// </summary>
	private float[] _rangesMax;
	/// <summary>
	/// Lower end of each colour's slice, paired with _rangesMax by index; -1 for colours with zero
	/// chance.
	/// </summary>
	private float[] _rangesMin;
	/// <summary>
	/// Sum of all positive chances, and the upper end of the weighted roll in
	/// GenerateNormalRandomizedItem.
	/// </summary>
	private float _maxRange;
	private float[] _chances;

	public Transform FieldParent;
	public Transform FieldBackgroundParent;
	public Transform FieldTaskParticlesParent;

	public TilePoolController PoolController;
	public FieldController FieldController;
	public BackgroundCellLine[] BackgroundLines;

	public GameObject HolePrefab;
	public GameObject BootPrefab;
	public GameObject JarPrefab;
	public GameObject BottlePrefab;
	public GameObject WheelPrefab;
	public GameObject AnchorPrefab;
	public GameObject TurtlePrefab;
	public GameObject CoralPrefab;
	public GameObject CrabPrefab;
	public GameObject ActiniaPrefab;
	public GameObject OctopusPrefab;
	public GameObject BossTossPrefab;
	public GameObject EelPrefab;
	public GameObject EelNestPrefab;
	public GameObject SheafPrefab;
	public GameObject LilyBoss;
	public GameObject LifebuoyPrefab;
	public GameObject SeahorsePrefab;
	public GameObject PetardPrefab;

	private int _newItemCounter;

	/// <summary>
	/// Colours with a positive chance, in index order. Used for uniform picks, and returned by
	/// reference from GetAvailableFishColors.
	/// </summary>
	private List<ItemType> _avaliableColors;

	/// <summary>
	/// Number of full-field rerolls RandomizeField tries before it accepts a layout that still
	/// holds a combo.
	/// </summary>
	const int RANDOM_ITERATIONS = 500;

	public LevelFieldData GenerateField(BaseItem[,] mainField, BaseItem[,] backField)
	{
		return GenerateNormalField (mainField, backField);
	}

	/// <summary>
	/// Lays positive chances end to end. Example: chances {0.2, 0, 0.5, 0, 0, 0, 0} give red [0,
	/// 0.2), green -1, blue [0.2, 0.7) and _maxRange 0.7. The range arrays have seven slots, so
	/// Chances must have at most seven entries.
	/// </summary>
	public LevelFieldData PrepareGeneration(LevelFieldData loadedField)
	{
		_rangesMax = new float[7];
		_rangesMin = new float[7];
		_maxRange = 0.0f;
		_chances = loadedField.Chances;
		_avaliableColors = new List<ItemType>();
		
		for(int i = 0; i < loadedField.Chances.Length; i++)
		{
			_rangesMax[i] = -1.0f;
			_rangesMin[i] = -1.0f;
			if (loadedField.Chances[i] > 0)
			{
				_rangesMin[i] = _maxRange;
				_rangesMax[i] = _maxRange + loadedField.Chances[i];
				_maxRange = _rangesMax[i];
				_avaliableColors.Add(GetItemTypeFromIndex(i));
			}
		}
		return loadedField;
	}

	LevelFieldData GenerateNormalField (BaseItem[,] mainField, BaseItem[,] backField)
	{
		var loadedLevel = AppController.GetInstance ().LoadCurrentLevel ();
		// The layout assumes 8 columns and rows of 80 units each. A 6-column level gives xShift
		// (8-6)*80/2 = 80; a 7-row level gives yShift 80, and the parents move down by half of
		// that, 40.
		var xShift = (8 - loadedLevel.Columns)*80/2;
		var yShift = (8 - loadedLevel.Rows)*80;
		// The shift is added to the current position, so a second call moves the parents again.
		FieldParent.transform.localPosition += new Vector3(xShift, -yShift/2, 0);
		FieldTaskParticlesParent.transform.localPosition += new Vector3(xShift, -yShift/2, 0);
		PrepareGeneration (loadedLevel);
		RandomizeField (loadedLevel);
		GeneratePrefabs (loadedLevel, mainField, backField);

		return loadedLevel;
	}

	public ItemType GetRandomizedItem()
	{
		return GenerateNormalRandomizedItem ();
	}

	ItemType GenerateNormalRandomizedItem()
	{
		// The float overload can return _maxRange itself. A roll that falls in no slice, such as
		// exactly _maxRange, or any roll when every chance is zero, falls through to FishBlue.
		float rand = UnityEngine.Random.Range (0, _maxRange);
		for(int i = 0; i < _chances.Length; i++)
		{
			if (_rangesMax[i] >= 0 && _rangesMin[i] >= 0)
			{
				if (rand >= _rangesMin [i] && rand < _rangesMax [i]) {
					return GetItemTypeFromIndex (i);
				}
			}
		}
		return ItemType.FishBlue;
	}

	ItemType GetEqualRandomizedItem()
	{
		// The int overload excludes its upper bound, so every index is valid. If the list is empty
		// because every chance is zero, the indexer throws.
		var randValue = UnityEngine.Random.Range(0, _avaliableColors.Count);
		return _avaliableColors[randValue];
	}

	public List<ItemType> GetAvailableFishColors()
	{
		return _avaliableColors;
	}

	/// <summary>
	/// Index order matches Chances and the range arrays. An index outside 0–6 maps to FishRed.
	/// </summary>
	ItemType GetItemTypeFromIndex(int i)
	{
		switch (i)
		{
		case 0:
			return ItemType.FishRed;
		case 1:
			return ItemType.FishGreen;
		case 2:
			return ItemType.FishBlue;
		case 3:
			return ItemType.FishYellow;
		case 4:
			return ItemType.FishPurple;
		case 5:
			return ItemType.FishOrange;
		case 6:
			return ItemType.FishWhite;
		default:
			return ItemType.FishRed;
		}
	}

	bool IsCanGenerateItem(ItemType type)
	{
		// Non-fish types keep index 0 and so report red's chance.
		int index = 0;
		switch (type)
		{
		case ItemType.FishRed:
			index = 0;
			break;
		case ItemType.FishGreen:
			index = 1;
			break;
		case ItemType.FishBlue:
			index = 2;
			break;
		case ItemType.FishYellow:
			index = 3;
			break;
		case ItemType.FishPurple:
			index = 4;
			break;
		case ItemType.FishOrange:
			index = 5;
			break;
		case ItemType.FishWhite:
			index = 6;
			break;
		}
		if (_chances [index] > 0.0f)
		{
			return true;
		}
		return false;
	}

	public void RandomizeField(LevelFieldData loadedField)
	{
		var firstT = System.DateTime.Now;
		var field = new ItemType[8,8];
		// Each pass rebuilds the whole grid from the level data. Fixed cells are copied as they
		// are, and each RandomFish cell gets a uniform pick from the available colours, not the
		// weighted one.
		for (var i = 0; i < RANDOM_ITERATIONS; i++) {
			for (int j = 0; j < 8; j++) {
				for (int k = 0; k < 8; k++) {
					field [j, k] = loadedField.MainField [j, k];
					if (loadedField.MainField [j, k] == ItemType.RandomFish) {
						field [j, k] = this.GetEqualRandomizedItem ();
					}
				}
			}

			// On success the grid is kept and the method returns. If all 500 passes fail, the last
			// grid is kept anyway and an error is logged.
			if (this.CheckGeneration (field, loadedField)) {
				loadedField.MainField = field;
				return;
			}
		}
		loadedField.MainField = field;
		Debug.LogError("cannot create field setup without combinations");
	}

	/// <summary>
	/// Returns false as soon as any cell ends a run of three. Checking all 64 cells as run ends
	/// finds runs anywhere in the grid.
	/// </summary>
	public bool CheckGeneration(ItemType[,] field, LevelFieldData loadedLevel)
	{
		for (var i = 0; i < 8; i++)
		{
			for (var j = 0; j < 8; j++)
			{
				if (CheckGeneratedFieldHasCombo(i, j, field, loadedLevel))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Walks all 64 cells and fills the main and back layers independently, so one cell can hold
	/// both a fish and a jar. Types not listed here leave that array slot untouched.
	/// </summary>
	void GeneratePrefabs (LevelFieldData loadedField, BaseItem[,] mainField, BaseItem[,] backField)
	{
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				switch (loadedField.MainField[i, j])
				{
				case ItemType.FishRed:
				case ItemType.FishGreen:
				case ItemType.FishBlue:
				case ItemType.FishYellow:
				case ItemType.FishPurple:
				case ItemType.FishOrange:
				case ItemType.FishWhite:
					// Only fish come from the pool; every other item is instantiated fresh from
					// its prefab.
					mainField[i, j] = PoolController.GetFreeItem();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, loadedField.MainField[i, j], FieldController);
					// The modifier flags from the level data are applied after Init, one by one:
					// package, star, aquarium, conch, oil, echinus, seaweed and rocks.
					var fish = mainField[i, j] as Fish;
					if (loadedField.Package[i, j])
					{
						fish.SetPackageState(true);
					}
					if (loadedField.Star[i, j])
					{
						fish.SetStarState(true);
					}
					if (loadedField.Aquarium[i, j] > 0)
					{
						fish.SetAquariumState(loadedField.Aquarium[i, j]);
					}
					if (loadedField.Conch[i, j] > 0)
					{
						fish.SetConchLevel(loadedField.Conch[i, j]);
					}
					if (loadedField.Oil[i, j])
					{
						fish.SetOilState(true);
					}
					if (loadedField.Echinus[i, j] > 0) {
						fish.SetEchinusState (loadedField.Echinus [i, j]);
					}
					if (loadedField.Seaweed[i, j])
					{
						fish.SetSeaweedState(true);
					}
					if (loadedField.Rocks[i,j])
					{
						fish.SetSandState(true, false);
					}
					break;
				case ItemType.Hole:
					mainField[i, j] = GenerateHole();
					// BackgroundLines is indexed [j] then [i], the reverse of the field arrays, so
					// a hole at (i, j) hides BackgroundLines[j].Item[i].
					BackgroundLines[j].Item[i].SetActive(false);
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Hole, FieldController);
					break;
				case ItemType.Boot:
					mainField[i, j] = GenerateBoot();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Boot, FieldController);
					break;
				case ItemType.Bottle:
					mainField[i, j] = GenerateBottle();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Bottle, FieldController);
					break;
				case ItemType.Wheel:
					mainField[i, j] = GenerateWheel();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Wheel, FieldController);
					break;
				case ItemType.Anchor:
					mainField[i, j] = GenerateAnchor();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Anchor, FieldController);
					break;
				case ItemType.Turtle:
					mainField[i, j] = GenerateTurtle();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Turtle, FieldController);
					break;
				case ItemType.Coral:
					mainField[i, j] = GenerateCoral();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Coral, FieldController);
					break;
				case ItemType.Actinia:
					mainField[i, j] = GenerateActinia();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Actinia, FieldController);
					break;
				case ItemType.EelNest:
					var nest = GenerateEelNest();
					mainField[i, j] = nest;
					nest.Init(new ItemCoords(i, j), FieldParent, ItemType.EelNest, FieldController);
					nest.InitNest(loadedField.EelNest[i, j]);
					break;
				case ItemType.Sheaf:
					mainField[i, j] = GenerateSheaf();
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Sheaf, FieldController);
					break;
				case ItemType.LifebuoyRed:
				case ItemType.LifebuoyBlue:
					// Red and blue lifebuoys share one prefab. The colour is set before Init, and
					// Init still gets the original item type.
					var lifebuoyType = loadedField.MainField[i, j] == ItemType.LifebuoyRed
						? LifebuoyType.Red
						: LifebuoyType.Blue;
					mainField[i, j] = GenerateLifebuoy();
					var lifebuoy = mainField[i, j] as Lifebuoy;
					lifebuoy.SetLifebuoyType(lifebuoyType);
					mainField[i, j].Init(new ItemCoords(i, j), FieldParent, loadedField.MainField[i, j],
						FieldController);
					if (loadedField.Conch[i, j] > 0)
					{
						lifebuoy.SetConchLevel(loadedField.Conch[i, j]);
					}
					if (loadedField.Rocks[i, j])
					{
						lifebuoy.SetSandState(true, false);
					}
					break;
				}
				switch (loadedField.BackField[i, j])
				{
				case ItemType.Jar:
					backField[i, j] = GenerateJar();
					backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
					var jar = backField[i, j] as Jar;
					jar.SetLevel(false);
					break;
				case ItemType.Jar2:
					backField[i, j] = GenerateJar();
					// Jar2 is initialised as ItemType.Jar; the two jar kinds differ only in the
					// SetLevel argument.
					backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
					var jar2 = backField[i, j] as Jar;
					jar2.SetLevel(true);
					break;
				}
			}
		}
	}

	public Hole GenerateHole()
	{
		var go = Instantiate(HolePrefab);
		return go.GetComponent<Hole>();
	}

	public Boot GenerateBoot()
	{
		var go = Instantiate(BootPrefab);
		return go.GetComponent<Boot>();
	}

	public Turtle GenerateTurtle()
	{
		var go = Instantiate(TurtlePrefab);
		return go.GetComponent<Turtle>();
	}

	public Coral GenerateCoral()
	{
		var go = Instantiate(CoralPrefab);
		return go.GetComponent<Coral>();
	}

	public Actinia GenerateActinia()
	{
		var go = Instantiate(ActiniaPrefab);
		return go.GetComponent<Actinia>();
	}

	public Bottle GenerateBottle()
	{
		var go = Instantiate(BottlePrefab);
		return go.GetComponent<Bottle>();
	}

	public Wheel GenerateWheel()
	{
		var go = Instantiate(WheelPrefab);
		return go.GetComponent<Wheel>();
	}

	public FieldAnchor GenerateAnchor()
	{
		var go = Instantiate(AnchorPrefab);
		return go.GetComponent<FieldAnchor>();
	}

	public Jar GenerateJar()
	{
		var go = Instantiate(JarPrefab);
		return go.GetComponent<Jar>();
	}

	public Crab GenerateCrab()
	{
		var go = Instantiate(CrabPrefab);
		return go.GetComponent<Crab>();
	}

	public Octopus GenerateOctopus()
	{
		var go = Instantiate(OctopusPrefab);
		return go.GetComponent<Octopus>();
	}

	public LilyBoss GenerateLilyBoss()
	{
		var go = Instantiate(this.LilyBoss);
		return go.GetComponent<LilyBoss>();
	}

	public BombToss GenerateBombToss()
	{
		var go = Instantiate(BossTossPrefab);
		return go.GetComponent<BombToss>();
	}

	public Eel GenerateEel()
	{
		var go = Instantiate(EelPrefab);
		return go.GetComponent<Eel>();
	}

	public EelNest GenerateEelNest()
	{
		var go = Instantiate(EelNestPrefab);
		return go.GetComponent<EelNest>();
	}

	public Sheaf GenerateSheaf()
	{
		var go = Instantiate(SheafPrefab);
		return go.GetComponent<Sheaf>();
	}

	public Lifebuoy GenerateLifebuoy()
	{
		var go = Instantiate(LifebuoyPrefab);
		return go.GetComponent<Lifebuoy>();
	}

	public Seahorse GenerateSeahorse()
	{
		var go = Instantiate(SeahorsePrefab);
		return go.GetComponent<Seahorse>();
	}

	public Petard GeneratePetard()
	{
		var go = Instantiate(PetardPrefab);
		return go.GetComponent<Petard>();
	}


	/// <summary>
	/// Counts cells of the same type that can make combos at offsets 0, 1 and 2 toward lower
	/// indexes on each axis. Reaching three on either axis means (i, j) ends a run. Example: red at
	/// [1,5], [2,5] and [3,5] makes checkVertical reach 3 when i is 3. A mismatch is not a break,
	/// but all three offsets must match to reach three, so gaps never count.
	/// </summary>
	private bool CheckGeneratedFieldHasCombo(int i, int j, ItemType[,] arr, LevelFieldData loadedLevel)
	{
		if (!CheckCanItemMakeCombo (i, j, arr, loadedLevel))
		{
			return false;
		}
		var item = arr[i, j];
		var checkHorizontal = new List<Vector2>();
		var checkVertical = new List<Vector2>();
		for (var a = 0; a < 3; a++)
		{
			if (i - a >= 0 && arr[i - a, j] == item && CheckCanItemMakeCombo(i-a, j, arr, loadedLevel)) {
				checkVertical.Add (new Vector2(j, i-a));
			}
			if (j - a >= 0 && arr [i, j - a] == item && CheckCanItemMakeCombo(i, j-a, arr, loadedLevel)) {
				checkHorizontal.Add (new Vector2(j-a, i));
			}
			if (checkHorizontal.Count == 3 || checkVertical.Count == 3) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A cell counts toward a combo only if it holds a fish and has no conch, crab, oil or rocks on
	/// it, so such cells never make a starting layout fail the check.
	/// </summary>
	private bool CheckCanItemMakeCombo (int i, int j, ItemType[,] arr, LevelFieldData loadedLevel)
	{
		var type = arr [i, j];
		if (!global::FieldController.IsFish (type))
		{
			return false;
		} 
		if (loadedLevel.Conch [i, j] > 0 || loadedLevel.Crab [i, j] > 0 || loadedLevel.Oil [i, j] || loadedLevel.Rocks[i,j])
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Collects the fish types in the four orthogonal neighbours. It then takes the first ItemType
	/// value from 1 to 6 that is not among them and has a positive chance. The weighted pick drawn
	/// beforehand is used only when no such value exists.
	/// </summary>
	private ItemType GetTypeOtherThanNeighbours(int i, int j, ItemType type, ItemType[,] arr)
	{
		var arrNeighbours = new List<ItemType>();
		if (i-1 >= 0 && global::FieldController.IsFish(arr[i-1, j]))
		{
			arrNeighbours.Add(arr[i-1, j]);
		}
		if (i+1 <= 7 && global::FieldController.IsFish(arr[i+1, j]))
		{
			arrNeighbours.Add(arr[i+1, j]);
		}
		if (j-1 >= 0 && global::FieldController.IsFish(arr[i, j-1]))
		{
			arrNeighbours.Add(arr[i, j-1]);
		}
		if (j+1 <= 7 && global::FieldController.IsFish(arr[i, j+1]))
		{
			arrNeighbours.Add(arr[i, j+1]);
		}
		var value = GetRandomizedItem();
		for (var k = 1; k < 7; k++)
		{
			if (!arrNeighbours.Contains((ItemType)k) && IsCanGenerateItem((ItemType)k))
			{
				value = (ItemType) k;
				break;
			}
		}
		return value;
	}
}
