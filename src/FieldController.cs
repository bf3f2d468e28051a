/*
 * Runs an 8x8 match-three board. Start builds the grids through FieldGenerator, sizes the camera,
 * places the obstacle mechanics and shows the task panel. A move goes from OnItemSelect or a
 * mouse-enter into Swap, and OnSwapEnded picks a special or scanned combo. DestoyCombos hands it
 * to TilesDestroyer, then OnCombosDestroyed runs MoveButtom to drop and refill tiles, and
 * OnItemsGenerated rescans until no combo is left. ExecuteMechanics then runs the per-turn
 * obstacles as coroutines, calls HintOrMix and reports the step. All of this shares _mainField,
 * indexed [column, row] with row 0 on top, so items fall toward row 7.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.MiniJSON;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Класс, управляющий логикой игрового поля
/// </summary>
public class FieldController : MonoBehaviour 
{
	/// <summary>
	/// Seconds of idle time that Update adds up from Time.deltaTime after StartHint before the hint
	/// animation may start.
	/// </summary>
	private const float HINT_TIME = 5f;
	/// <summary>
	/// Default zoom and lower clamp in GetCleanZoomFactor; levels that fail its early-level test
	/// use this value unchanged.
	/// </summary>
	private const float DEFAULT_CAMERA_FACTOR = .96f;
	/// <summary>
	/// Upper clamp for the enlarged zoom given to small early boards.
	/// </summary>
	private const float MAX_CAMERA_FACTOR = 1.25f;

	/// <summary>
	/// First tapped item; OnItemSelect keeps it until a second tap, or OnSelectableItemMouseEnter
	/// passes both items to Swap and clears it. PrepareSelectionMode also drops it.
	/// </summary>
	private SelectableItem	_selectedItem;
	/// <summary>
	/// Live board, [column, row] with row 0 at the top; null marks an empty cell that MoveButtom
	/// refills. A seahorse puts the same reference into four cells, so scans can meet one object
	/// more than once.
	/// </summary>
	private BaseItem[,] 	_mainField;
	/// <summary>
	/// Second 8x8 grid allocated in GenerateField and handed to FieldGenerator and TilesDestroyer;
	/// this class does not read it afterwards.
	/// </summary>
	private BaseItem[,] 	_backField;
    
    /// <summary>
    /// Pair from the last Swap. OnSwapEnded reads them to detect super-fish pairings and to swap
    /// back when no combo forms. AddToHolder prefers them as the center of a new combo.
    /// </summary>
    public SelectableItem 	_firstSwapItem;
	public SelectableItem 	_secondSwapItem;

	public TilePoolController 		PoolController;
	public TaskController			TaskController;
	public FieldGenerator			FieldGenerator;
	public FieldParticlesController ParticlesController;
	public FieldGUIController		FieldGuiController;
	public FieldWindowsHelper		WindowsHelper;

	// Класс, отвечающий за уничтожение комбинаций
	private TilesDestroyer			_tilesDestroyer;

	// Объект - родитель всех тайлов на поле
    public Transform				FieldParent;
	
	// Вспышка, возникающая, если игрок слишком долго не двигает предметы на поле
	public HintController			hintController;


	// Проигрывается ли вспышка сейчас
	private bool _isHintStarted;
	/// <summary>
	/// Set once the hint animation has started, so Update stops counting; StopHint and StartHint
	/// both clear it.
	/// </summary>
	private bool _isHintShowed;
	// Таймер, отсчитывающий простой игрока
	private float _hintTimer;

	// Счетчик с момента последнего разложения анемонов
	private int _oilStepsCounter;

	// Была ли нанесена урон масляному пятну в этом ходу
	private bool _isOilDamagedInThisTurn;

	// Было ли нанесено урон водоросли в этом ходу
	private bool _isSeaweedDamagedInThisTurn;

	/// <summary>
	/// Set when a player swap makes combos and cleared by the first ExecuteMechanics run. Turtles,
	/// eels, nests, echinus, octopus, crabs, oil and seaweed therefore advance once per move rather
	/// than on every cascade.
	/// </summary>
	private bool _isFirstMechanicsIteration;

	/******************Свойства********************/
	/// <summary>
	/// true, если польуется заблокирован для ввода игроком
	/// </summary>
	public bool GetInputLockedState()
	{
		// Input is blocked by any running move or destroy animation, a decided win or loss, the
		// echinus explosion effect, or a mechanics pass. Update also uses this to hold back the
		// hint and the idle echinus animation.
		return _itemsMoveController.GetMoveState() ||
			   _tilesDestroyer.IsAnimated() ||
			   TaskController.GetIsWinState() ||
			   TaskController.GetIsLooseState() ||
			   _echinusEffect || 
			   _isMechanicsExecuting;
	}

	/// <summary>
	/// True while a bonus waits for the player to pick a target; OnItemSelect and
	/// OnAnotherItemSelect then send taps to _selectionModeCallback instead of swapping.
	/// </summary>
	public bool GetSelectionModeState()
	{
		return _isSelectionMode;
	}

	public BaseItem GetSelectedItem()
	{
		return _selectedItem;
	}

	/// <summary>
	/// Set by OnWinLevel. From then on OnItemsGenerated keeps detonating every remaining line or
	/// cross fish and run fish through GetSuperItems before it runs the mechanics.
	/// </summary>
	private bool _isWinMode = false;
	public tk2dCamera FieldCamera;
	public tk2dSprite BackgroundSprite;
	/*************************************************/

	private ItemsMoveController _itemsMoveController;
	/// <summary>
	/// Counts up in Update; each time it passes 3 seconds it resets, and one color of echinus fish
	/// gets its idle animation.
	/// </summary>
	private float _echinusAnimationTimer;
	private bool _echinusAnimated;
	public FieldTutorialsContoller TutorialsContoller;
	public AudioSource MainAudioSource;
	public SoundData[] Sounds;
	/// <summary>
	/// True from the start of an echinus explosion until OnEhinusEffectFinihes, keeping input
	/// locked meanwhile.
	/// </summary>
	private bool _echinusEffect;
	/// <summary>
	/// Written by OnEchinusWindowClosed and polled by EchinusLogic, which waits while it stays
	/// WaitPurhcase.
	/// </summary>
	private EchinusLogicStatus _echinusStatus;
	private LevelFieldData data;
	/// <summary>
	/// Replaced in DestoyCombos with the coordinates of the combo about to be destroyed; the Cross
	/// and Long lists are passed into GetAllItemsInComboCoords in the same call.
	/// </summary>
	public List<ItemCoords> DestroyedThisCombo;
	public List<ItemCoords> DestroyedThisComboCross;
	public List<ItemCoords> DestroyedThisComboLong;
	/// <summary>
	/// Set by the tornado, dolphin and hoop bonuses. ExecuteMechanics then skips the per-turn
	/// mechanics, passes the value to TaskController.ReportStepFinished and resets it.
	/// </summary>
	public bool IsBonusUsed;


	/// <summary>
	/// Order matters here. GenerateField must fill _mainField and _backField before TilesDestroyer
	/// receives them. _turtlesMaxOnField must be set before InitMechanics, because RefreshTurtles
	/// reads it. InitPetards needs the destroyer to exist.
	/// </summary>
	private void Start () 
	{
		MapGUIController.PrevSceneName = "game";

		FieldGuiController.Init();
		FreeLivesController.Instance.IsFreeLivesUsedInThisGame = false;

		// Запоминаем текущий сезон и уровень
		int curSeason		= AppController.GetInstance().currentSeason;
		int curLevel		= AppController.GetInstance().currentLevel;
		LevelType curMode	= AppController.GetInstance().currentLevelVersion;
		SpecialSeasonMode specialMode = AppController.GetInstance().SpecialMode;

		// Инициализируем звуковой сервис
		SoundManager.Init(MainAudioSource);

		// Загружаем все звуки
		foreach (SoundData sound in Sounds)
		{
			SoundManager.LoadSound(sound);
		}

		// Конфигурируем вспомогательные классы
		_itemsMoveController	= new ItemsMoveController();
		PoolController.Prepare(128);

		// Генерируем поле
		data = GenerateField();
        
		// Конфигурируем уничтожитель плиток
        _tilesDestroyer = new TilesDestroyer(this, _mainField, _backField);

		// Настраиваем камеру
		float defaultZoomFactor = GetCleanZoomFactor(data, curSeason, curLevel, curMode, specialMode);
		// The early-level zoom is multiplied by the screen factor. For example, a 6x6 early board
		// gives 1.25, and a screen 768 wide and 1024 high gives 1.333/1.5 ≈ 0.889, so the camera
		// uses about 1.11.
		float zoomFactor = defaultZoomFactor * GetAspectFactor();

		FieldCamera.ZoomFactor = zoomFactor;
		float backgroundScale = 1f;
		// The background is scaled by the reciprocal of the zoom, so zoom 1.25 gives scale 0.8;
		// the zero check keeps scale 1 instead of dividing by zero.
		if (zoomFactor != 0f)
		{
			backgroundScale = 1f / zoomFactor;
		}
		BackgroundSprite.scale = new Vector3(backgroundScale, backgroundScale, backgroundScale);

		// Конфигурируем задания
		TutorialInitResult initResult = TutorialsContoller.Init(defaultZoomFactor, curSeason, curLevel, curMode, specialMode);
		// TutorialsContoller.Init above received the zoom without the screen factor, while
		// TaskController gets the final camera zoom.
		TaskController.Init(data.Task, zoomFactor);

		// Устанавливаем опрос на простой пользователя
		StartCoroutine(HintOrMixWithDelay(.1f));

		// Проигрываем звук начала уровня
		SoundManager.PlaySound(SoundType.LevelStart);

		// Увеличиваем счетчик попыток
		UserDataHolder.IncreaseAttemtps();

		// И собственно шлем ворнинг в аналитику о начале уровня
		SendStartLevelAnalytics(data);
		// Конврертим количество стартов
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		analyticsSender.IncreaseGamesCount();

		// Must come before InitMechanics, whose RefreshTurtles subtracts the turtles already on
		// the board from this limit.
		_turtlesMaxOnField = data.MaxTurtles;

		InitMechanics();

		// Shows the special or the regular task panel. Adding windows in the background is
		// switched on only around ShowWindow, and the panel reports back to
		// TutorialsContoller.OnTaskPanelFinished.
		Action showTaskPanel = () =>
		{
			GameTasksPanel win;
			var wc = AppController.GetInstance().WindowsController;
			wc.EnableAddWindowsInBackground(true);
			if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
			{
				win = wc.ShowWindow<GameTasksPanel>(WindowType.GameTasksPanelSpecial);
			}
			else
			{
				win = wc.ShowWindow<GameTasksPanel>(WindowType.GameTasksPanel);
			}
			wc.EnableAddWindowsInBackground(false);
			win.Init(data.Task, TutorialsContoller.OnTaskPanelFinished);

		};

        // The short-circuit decides the path. With GameStartsCount 4 (4 % 3 = 1) the panel shows
        // at once. With 3 or 6 an offer is tried first: the panel opens from the offer's callback
        // if one was shown, or right away if TryShowOfferWindow returns false.
        if (AppController.GetInstance().GameStartsCount % 3 > 0 || !OffersShowController.Instance.TryShowOfferWindow(OfferShowCallReason.GameStarted, x =>
        {
            showTaskPanel();
        }))
        {
            showTaskPanel();
        }
			
		// Leaves the mechanics lock cleared when setup ends, so GetInputLockedState depends only
		// on animations and game state.
		_isMechanicsExecuting = false;

	    OffersShowController.Instance.Conditions.IsUserLaunchedGame = true;
    }

	#region mechanics
	private bool _isMechanicsExecuting;
	private bool _isMechanicDebug;

	/// <summary>
	/// Order: the turtle budget first, then eels and crabs, which flag fish. Next come the octopus
	/// bosses, which flag their 2x2 blocks and create the bomb pool, then the seahorse, which
	/// overwrites four cells, and the petards last.
	/// </summary>
	private void InitMechanics()
	{
		RefreshTurtles();
		InitEels();
		InitCrabs();
		InitOctopus();
		InitSeahorse();
		InitPetards();
	}

	#region crab

	/// <summary>
	/// Crabs on the board. Each keeps its own Coords, and AddCrab, CrabLogic, PushCrab and
	/// ReleaseCrab keep those in step with the crab flag on the item beneath.
	/// </summary>
	private List<Crab> _crabs;

	/// <summary>
	/// Level data stores crab lives per cell; any positive value places a crab with that many
	/// lives.
	/// </summary>
	private void InitCrabs()
	{
		_crabs = new List<Crab>();
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (data.Crab[i, j] > 0)
				{
					AddCrab(new ItemCoords(i, j), data.Crab[i, j]);
				}
			}
		}
	}

	/// <summary>
	/// The crab is placed at depth -2 over the tile at its cell; a Fish or Lifebuoy under it is
	/// flagged as carrying a crab and sanded.
	/// </summary>
	private void AddCrab(ItemCoords coords, int lives)
	{
		var item = FieldGenerator.GenerateCrab();
		(item as Crab).SetLives(lives);
		Vector3 localPosition = item.GetLocalPosition(coords);
		item.InitAtPosition(coords, new Vector3(localPosition.x, localPosition.y, -2f), FieldParent, ItemType.Crab, this);
		_crabs.Add(item as Crab);

		if (_mainField[coords.I, coords.J] is Fish)
		{
			(_mainField[coords.I, coords.J] as Fish).SetCrabState(true);
			(_mainField[coords.I, coords.J] as Fish).SetSandState(true, true);
		}
		else if (_mainField[coords.I, coords.J] is Lifebuoy)
		{
			(_mainField[coords.I, coords.J] as Lifebuoy).SetCrabState(true);
			(_mainField[coords.I, coords.J] as Lifebuoy).SetSandState(true, true);
		}
	}

	/// <summary>
	/// Each turn, every crab that is not stunned picks a random legal step from its offsets and
	/// tries to go twice as far. A crab at (3,3) picking (4,3) aims for (5,3): if it can step
	/// there, (4,3) is sanded and it lands on (5,3), otherwise it stops at (4,3). At (6,3) picking
	/// (7,3), the target (9,3) is clamped back to (7,3).
	/// </summary>
	private IEnumerator CrabLogic()
	{
		if (_crabs.Count == 0)
		{
			yield break;
		}

		// Settles the board before reading it, since every crab move depends on what stands in the
		// cells around it.
		yield return StartCoroutine(WaitField(.1f));

		// Prepare opens a batch; the AddItemToMove calls fill it, and StartMove at the end plays
		// it.
		_itemsMoveController.Prepare();

		foreach (var crab in _crabs)
		{
			if (crab.IsStunned == false)
			{
				List<ItemCoords> possOffset = crab.GetAllPossibleMoves();
				List<ItemCoords> resultPossibleMoves = new List<ItemCoords>();
				foreach (var offset in possOffset)
				{
					ItemCoords temp = new ItemCoords(crab.Coords.I + offset.I, crab.Coords.J + offset.J);

					if (temp.I >= 0 && temp.I < 8 && temp.J >= 0 && temp.J < 8 && crab.CanStepOn(_mainField[temp.I, temp.J]))
					{
						resultPossibleMoves.Add(temp);
					}
				}

				if (resultPossibleMoves.Count > 0)
				{
					ItemCoords coords = resultPossibleMoves[Random.Range(0, resultPossibleMoves.Count)];

					ItemCoords diff = new ItemCoords((coords.I - crab.Coords.I) * 2, (coords.J - crab.Coords.J) * 2);
					ItemCoords newCoords = new ItemCoords(crab.Coords.I + diff.I, crab.Coords.J + diff.J);

					if (newCoords.I < 0) 
					{
						newCoords.I = 0;
					}

					if (newCoords.J < 0)
					{
						newCoords.J = 0;
					}

					if (newCoords.I >= 8)
					{
						newCoords.I = 7;
					}

					if (newCoords.J >= 8)
					{
						newCoords.J = 7;
                    }

					// The skipped middle cell is sanded only when the double step succeeds; coords
					// then becomes the landing cell.
					if (crab.CanStepOn(_mainField[newCoords.I, newCoords.J]))
					{
						if (_mainField[coords.I, coords.J] is Fish)
						{
							(_mainField[coords.I, coords.J] as Fish).SetSandState(true, true);
						}

						if (_mainField[coords.I, coords.J] is Lifebuoy)
						{
							(_mainField[coords.I, coords.J] as Lifebuoy).SetSandState(true, true);
						}
						coords = newCoords;
					}

					MoveInfo move = new MoveInfo(crab, coords);

					// The item left behind loses its crab flag. The item at the landing cell gets
					// the flag now and its sand a quarter second later through SandWithDelay.
					if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
					{
						(_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
					}
					else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
					{
						(_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
					}

					if (_mainField[move.Position.I, move.Position.J] is Fish)
					{
						StartCoroutine(SandWithDelay(_mainField[move.Position.I, move.Position.J] as Fish));
						(_mainField[move.Position.I, move.Position.J] as Fish).SetCrabState(true);
					}

					if (_mainField[move.Position.I, move.Position.J] is Lifebuoy)
					{
						StartCoroutine(SandWithDelay(_mainField[move.Position.I, move.Position.J] as Lifebuoy));
						(_mainField[move.Position.I, move.Position.J] as Lifebuoy).SetCrabState(true);
					}

					// Crab Coords change immediately; the sprite catches up only when StartMove
					// plays the batch.
					crab.Coords = move.Position;
					crab.AnimateWalk();
					_itemsMoveController.AddItemToMove(move);
				}
			}
			// Runs for every crab after its possible move, stunned crabs included.
			crab.Step();
			crab.ClearHittedCoords();
		}
		
		StopHint();		

		// Перемещаем все плиточки и запускаем генерацию новых
		_itemsMoveController.StartMove(() => { });
		// StartMove was given an empty callback, so this WaitField is what holds the coroutine
		// until the crabs and the following refill stop moving.
		yield return StartCoroutine(WaitField(.1f));
	}

	/// <summary>
	/// Collects every actinia and every plain fish free of echinus, star, oil and conch. Each
	/// actinia then places stars among that shared candidate list, and the coroutine waits on each
	/// actinia's particles in turn.
	/// </summary>
	private IEnumerator ActiniaLogic()
	{
		yield return StartCoroutine(WaitField(.1f));

		var actinias = new List<Actinia>();

		var candidates = new List<Fish>();

		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (_mainField[i, j] != null)
				{
					if (_mainField[i, j].Type == ItemType.Actinia)
					{
						actinias.Add(_mainField[i, j] as Actinia);
					}
					if (IsFish(_mainField[i, j].Type))
					{
						var fish = _mainField[i, j] as Fish;
						if (fish != null &&
							!fish.IsEchinus() &&
							!fish.IsOnStar() &&
							!fish.IsInOil() &&
							!fish.IsInConch() &&
							fish.GetSuperType() == FigureType.Simple)
						{
							candidates.Add(fish);
						}
					}
				}
			}
		}

		foreach (var actinia in actinias)
		{
			actinia.CreateStars(candidates);
		}

		foreach (var actinia in actinias)
		{
			yield return StartCoroutine(actinia.WaitParticles());
		}
	}
    
	/// <summary>
	/// Applies sand 0.25 s after the call instead of at once; the Lifebuoy overload below does the
	/// same.
	/// </summary>
	private IEnumerator SandWithDelay(Fish fish)
	{
		yield return new WaitForSeconds(.25f);
		fish.SetSandState(true, true);
	}

	private IEnumerator SandWithDelay(Lifebuoy lifebuoy)
	{
		yield return new WaitForSeconds(.25f);
		lifebuoy.SetSandState(true, true);
	}

	/// <summary>
	/// Crabs that need a push are pushed; the rest drop their pending push.
	/// </summary>
	public void PushAllCrabs()
	{
		foreach (var crab in _crabs)
		{
			if (crab.IsNeedToPush())
			{
				PushCrab(crab, crab.GetSidesPushedFrom());
			}
			else 
			{
				crab.CancelPush();
			}
		}
	}

	/// <summary>
	/// Candidate directions are the opposites of the sides the crab was hit from, kept only when
	/// that opposite was not itself a hit side. Hit from Left only gives Right. Hit from Left and
	/// Right gives nothing, so the fallback takes every side not hit, here Up and Down. A random
	/// reachable cell is then chosen.
	/// </summary>
	public void PushCrab(Crab crab, MovingSide[] pushFrom)
	{
		List<MovingSide> availableDirecionts = new List<MovingSide>();
		foreach (var side in pushFrom)
		{
			MovingSide reverseDirection = MovingSide.Left;
			switch (side)
			{
			    case MovingSide.Left:
			    reverseDirection = MovingSide.Right;
			    break;
			    case MovingSide.Right:
			    reverseDirection = MovingSide.Left;
			    break;
			    case MovingSide.Up:
			    reverseDirection = MovingSide.Down;
			    break;
			    case MovingSide.Down:
			    reverseDirection = MovingSide.Up;
			    break;
			}

			if (Array.IndexOf(pushFrom, reverseDirection) < 0)
			{
				availableDirecionts.Add(reverseDirection);
			}
		}

		List<ItemCoords> availableCoords = GetAvailableCoordsForCrabMove(crab, availableDirecionts);

		if (availableCoords.Count == 0)
		{
			availableDirecionts.Clear();
			MovingSide[] allDirections = (MovingSide[])Enum.GetValues(typeof(MovingSide));
			foreach (var side in allDirections)
			{
				if (Array.IndexOf(pushFrom, side) < 0)
				{
					availableDirecionts.Add(side);
				}
			}

			availableCoords = GetAvailableCoordsForCrabMove(crab, availableDirecionts);
		}

		if (availableCoords.Count > 0)
		{
			ItemCoords moveTo = availableCoords[Random.Range(0, availableCoords.Count)];

			// An empty cell at either end cancels the push, since the flags below must be set on
			// real items.
			if (_mainField[crab.Coords.I, crab.Coords.J] == null || _mainField[moveTo.I, moveTo.J] == null)
			{
				crab.CancelPush();
				return;
			}
			if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
			{
				(_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
			}
			else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
			{
				(_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
			}

			// Integer midpoint of start and target. A two-cell push from (3,3) to (5,3) sands
			// (4,3), while a one-cell push to (4,3) gives 7/2 = 3, the crab's own cell.
			if (_mainField[(moveTo.I + crab.Coords.I) / 2, (moveTo.J + crab.Coords.J) / 2] is Fish)
			{
				(_mainField[(moveTo.I + crab.Coords.I) / 2, (moveTo.J + crab.Coords.J) / 2] as Fish).SetSandState(true, true);
			}
			else if (_mainField[(moveTo.I + crab.Coords.I) / 2, (moveTo.J + crab.Coords.J) / 2] is Lifebuoy)
			{
				(_mainField[(moveTo.I + crab.Coords.I) / 2, (moveTo.J + crab.Coords.J) / 2] as Lifebuoy).SetSandState(true, true);
			}

			// PushTo changes crab.Coords, so the lines below flag the item at the new cell.
			crab.PushTo(moveTo);
           
			if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
			{
				(_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(true);
				(_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetSandState(true, true);
			}
			else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
			{
				(_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(true);
				(_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetSandState(true, true);
			}
		}
		else
		{
			crab.CancelPush();
		}
	}

	/// <summary>
	/// In each direction the crab goes two cells if both the first and second cells accept it, and
	/// one cell if only the first does. The direction is skipped if the first cell is off the board
	/// or refused. Right and Left change I; Up lowers J and Down raises it, matching row 0 at the
	/// top.
	/// </summary>
	private List<ItemCoords> GetAvailableCoordsForCrabMove(Crab crab, List<MovingSide> availableDirections)
	{
		List<ItemCoords> availableCoords = new List<ItemCoords>();
        
		foreach (var direction in availableDirections)
		{
			ItemCoords direcitonOffset = new ItemCoords(0, 0);
			switch (direction)
			{
				case MovingSide.Right:
			    direcitonOffset.I = 1;
			    break;
				case MovingSide.Up:
			    direcitonOffset.J = -1;
			    break;
				case MovingSide.Left:
			    direcitonOffset.I = -1;
			    break;
				case MovingSide.Down:
			    direcitonOffset.J = 1;
			    break;
			}

			ItemCoords oneStepForward = new ItemCoords(crab.Coords.I + direcitonOffset.I, crab.Coords.J + direcitonOffset.J);
			if (oneStepForward.OnField() && crab.CanStepOn(_mainField[oneStepForward.I, oneStepForward.J]))
			{
				ItemCoords twoSteepForward = new ItemCoords(crab.Coords.I + direcitonOffset.I * 2, crab.Coords.J + direcitonOffset.J * 2);
				if (twoSteepForward.OnField() && crab.CanStepOn(_mainField[twoSteepForward.I, twoSteepForward.J]))
				{
					availableCoords.Add(twoSteepForward);
				}
				else
				{
					availableCoords.Add(oneStepForward);
				}
			}
		}

		return availableCoords;
	}

	/// <summary>
	/// Linear scan of _crabs; returns null when no crab stands on coords, and the last match if
	/// several do.
	/// </summary>
	public Crab GetCrab(ItemCoords coords)
	{
		Crab needed = null;

		foreach (var crab in _crabs)
		{
			if (crab.Coords.I == coords.I && crab.Coords.J == coords.J)
			{
				needed = crab;
			}
		}

		return needed;
	}

	/// <summary>
	/// Clears the crab flag on the item beneath and stops tracking the crab; the crab object itself
	/// is not destroyed here.
	/// </summary>
	public void ReleaseCrab(Crab crab)
	{
		if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
		{
			(_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
		}
		else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
		{
			(_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
		}

		_crabs.Remove(crab);
	}
	#endregion

	#region octopus

	/// <summary>
	/// Octopus bosses; each covers the 2x2 block whose top-left cell is its Coords.
	/// </summary>
	private List<BaseBoss> _bosses;


	/// <summary>
	/// Damage gate. DamageOctopus closes it and OctopusDamageCooldown reopens it 0.1 s later, so
	/// several hits arriving within that window, such as all four cells of one block, make a single
	/// DamageBoss call.
	/// </summary>
	private bool _isCanDamageOctopus = true;
	/// <summary>
	/// A positive OctopusHP value marks the top-left cell of a boss with that max HP, and the four
	/// items of its block are flagged. The level must put the block inside the board with an item
	/// in each cell: an i or j of 7 would index past the 8x8 grid.
	/// </summary>
	private void InitOctopus()
	{
		_isCanDamageOctopus = true;

		_bosses = new List<BaseBoss>();
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (data.OctopusHP[i, j] > 0)
				{
					var item = FieldGenerator.GenerateLilyBoss();
					item.Init(new ItemCoords(i, j), FieldParent, ItemType.Octopus, this);
					item.SetMaxHP(data.OctopusHP[i, j]);
					_bosses.Add(item);

					_mainField[i, j 	].SetOctopus(true);
					_mainField[i + 1, j ].SetOctopus(true);
					_mainField[i, j + 1 ].SetOctopus(true);
					_mainField[i + 1, j + 1 ].SetOctopus(true);
				}
			}
		}

		InitBombTossPool();
	}

	/// <summary>
	/// A boss with 3 lives needs three calls more than 0.1 s apart; a call during the cooldown does
	/// nothing. When CurLives hits 0, its block is unflagged, the task is credited, and the boss is
	/// untracked and destroyed.
	/// </summary>
	public void DamageOctopus(ItemCoords c)
	{
		if (_isCanDamageOctopus)
		{
			_isCanDamageOctopus = false;
			StartCoroutine(OctopusDamageCooldown());

			BaseBoss needed = FindOctopus(c);

			if (needed != null)
			{
				needed.DamageBoss();
				if (needed.CurLives == 0)
				{
					ItemCoords bossEl = needed.Coords;
					_mainField[bossEl.I, bossEl.J].SetOctopus(false);
					_mainField[bossEl.I + 1, bossEl.J].SetOctopus(false);
					_mainField[bossEl.I, bossEl.J + 1].SetOctopus(false);
					_mainField[bossEl.I + 1, bossEl.J + 1].SetOctopus(false);

					TaskController.ReportBossDestoyed(needed);

				    _bosses.Remove(needed);
					
					Destroy(needed.gameObject);
				}
			}
			else
			{
				UnityEngine.Debug.Log("[Critical Error]: Dont found Octopus");
			}
		}
	}

	/// <summary>
	/// Both the index of the next pooled toss and the count of tosses in flight. OctopusLogic
	/// increments it per launch and then waits until it returns to 0, so each launched toss must
	/// bring it back down for the turn to go on.
	/// </summary>
	public int BombTossCounter;
	private List<BombToss> _bombTossPool;
	/// <summary>
	/// Two inactive tosses are prebuilt, so BombTossCounter must stay below 2 whenever OctopusLogic
	/// indexes the pool.
	/// </summary>
	private void InitBombTossPool()
	{
		_bombTossPool = new List<BombToss>(4);
		
		for(int i = 0; i < 2; i++)
		{
			var item  = FieldGenerator.GenerateBombToss();
            _bombTossPool.Add(item);
			item.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the first boss whose 2x2 block holds c; a boss at (2,5) covers (2,5), (3,5), (2,6)
	/// and (3,6). Returns null when none does.
	/// </summary>
	private BaseBoss FindOctopus(ItemCoords c)
	{
		foreach( BaseBoss boss in _bosses)
		{
			ItemCoords bossPos = boss.Coords;
			if( c.I == bossPos.I && c.J == bossPos.J)
			{
				return boss;
			}
			else
			{
				if( c.I == bossPos.I + 1 && c.J == bossPos.J)
				{
					return boss;
				}
				else
				{
					if( c.I == bossPos.I && c.J == bossPos.J + 1)
					{
						return boss;
					}
					else
					{
						if( c.I == bossPos.I + 1 && c.J == bossPos.J + 1)
						{
							return boss;
						}
					}
				}
			}
		}

		return null;
	}

    private IEnumerator OctopusDamageCooldown()
	{
        yield return new WaitForSeconds(.1f);
        _isCanDamageOctopus = true;
    }

	/// <summary>
	/// For each bomb generator, a random free fish is picked first; generators that are not on a
	/// living boss are then skipped. If a target exists and CanGenerate accepts the current echinus
	/// count and move count, the boss plays its toss animation, waits 0.3 s, and launches the next
	/// pooled toss at the fish.
	/// </summary>
	private IEnumerator OctopusLogic()
	{
		bool mechanicUsed = false;
		if (_isMechanicDebug)
		{
			Debug.Log("[Mechanic]: Octopus Logic");
		}
		foreach ( var btGenerator in data.BombTossGenerators )
		{
			if (_isMechanicDebug)
			{
				Debug.Log("[Mechanic]: generator logic");
			}
			Fish fish = GetRandomFreeFish();
			ItemCoords pPos = btGenerator.GetPos();
			BaseBoss octopus = FindOctopus(pPos);
			if (octopus == null)
			{
				continue;
			}

			if (fish != null && btGenerator.CanGenerate(GetBombsOnField(), TaskController.GetAmountMoves()))
			{
				octopus.PlayTossAnimation();
				yield return new WaitForSeconds(.3f);

				BombToss bToss = _bombTossPool[BombTossCounter];

				Vector3 pos = bToss.GetLocalPosition(pPos);
				Vector3 resultPos = new Vector3(pos.x, pos.y, -1f);

				bToss.InitAtPosition(pPos, resultPos, FieldParent, ItemType.BombToss, this);
				// The toss starts offset by (80, -40) from the generator cell's position, at depth
				// -1.
				bToss.transform.localPosition += new Vector3(80f, -40f, 0f);
				bToss.target = fish;

				ItemType type = btGenerator.GetRandomizedType();
				// SetTarget receives the fish plus the randomized item type and the move count the
				// generator gives for that type.
				bToss.SetTarget(fish, btGenerator.getMoves(type), type);
				BombTossCounter++;
				mechanicUsed = true;
			}
		}
		// Only a turn that launched something waits, polling each frame until BombTossCounter is
		// back to 0.
		if (mechanicUsed)
		{
			while (BombTossCounter > 0)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Picks uniformly among simple non-echinus fish; returns null when the board has none, and
	/// OctopusLogic then launches nothing.
	/// </summary>
	private Fish GetRandomFreeFish()
	{
		List<Fish> resultFish = new List<Fish>();
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (_mainField[i, j] != null && _mainField[i, j] is Fish && (_mainField[i, j] as Fish).IsSimple() && !(_mainField[i, j] as Fish).IsEchinus())
				{
					resultFish.Add(_mainField[i, j] as Fish);
				}
			}
		}

		if (resultFish.Count > 0)
		{
			return resultFish[Random.Range(0, resultFish.Count)];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Counts echinus fish outside conches; OctopusLogic feeds this count to each generator's
	/// CanGenerate.
	/// </summary>
	public int GetBombsOnField()
	{
		int cnt = 0;

		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (_mainField[i, j] != null)
				{
					var fish = _mainField[i, j] as Fish;
					if (fish != null && fish.IsEchinus() && !fish.IsInConch())
					{
						cnt++;
					}
				}
			}
		}

		return cnt;
	}
	#endregion

	#region eel

	private List<Eel> _eels;

	/// <summary>
	/// Eels on a blocking fish stay put. An eel on a nest makes the nest skip its next turn and
	/// still tries to move. Each eel that can move jumps to a random neighbor accepted by its
	/// CanStepOn, taking the eel flag with it. All jumps are awaited one after another before the
	/// board is settled.
	/// </summary>
	private IEnumerator EelLogic()
	{
		if (_eels.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(WaitField(.1f));

		List<Eel> movingEels = new List<Eel>();

		foreach (var eel in _eels)
		{
			if (_mainField[eel.Coords.I, eel.Coords.J] is Fish && Eel.IsBlockedBy(_mainField[eel.Coords.I, eel.Coords.J] as Fish))
			{
				continue;
			}

			if (_mainField[eel.Coords.I, eel.Coords.J] is EelNest)
			{
				(_mainField[eel.Coords.I, eel.Coords.J] as EelNest).SkipNextTurn();
			}


			List<ItemCoords> possOffset = eel.GetAllPossibleMoves();
			List<ItemCoords> resultPossibleMoves = new List<ItemCoords>();
			foreach (var offset in possOffset)
			{
				ItemCoords temp = new ItemCoords(eel.Coords.I + offset.I, eel.Coords.J + offset.J);

				if (temp.I >= 0 && temp.I < 8 && temp.J >= 0 && temp.J < 8 && eel.CanStepOn(_mainField[temp.I, temp.J]))
				{
					resultPossibleMoves.Add(temp);
				}
			}

			if (resultPossibleMoves.Count > 0)
			{
				if (_mainField[eel.Coords.I, eel.Coords.J] is Fish)
				{
					(_mainField[eel.Coords.I, eel.Coords.J] as Fish).SetEelState(false);
				}

				// The chosen cell is flagged as a Fish on the next line, so CanStepOn is expected
				// to accept only fish cells.
				ItemCoords target = resultPossibleMoves[Random.Range(0, resultPossibleMoves.Count)];

				(_mainField[target.I, target.J] as Fish).SetEelState(true);

				eel.Coords = target;
				eel.AnimateJump();
				movingEels.Add(eel);
			}
		}

		foreach (var movingEel in movingEels)
		{
			if (_isMechanicDebug)
			{
				Debug.Log("[Mechaincs] : wait eel: " + movingEel.Coords);
			}

			yield return StartCoroutine(movingEel.WaitAnimation());
		}

		yield return StartCoroutine(WaitField(.1f));
	}

	/// <summary>
	/// Same lookup as GetCrab: null when no eel is on coords, the last match otherwise.
	/// </summary>
	public Eel GetEel(ItemCoords coords)
	{
		Eel needed = null;

		foreach (var locust in _eels)
		{
			if (locust.Coords.I == coords.I && locust.Coords.J == coords.J)
			{
				needed = locust;
			}
		}

		return needed;
	}

	/// <summary>
	/// At most one eel per cell: a second add at the same coords creates nothing and returns null.
	/// EelNestLogic counts level 1 as a usual eel and any other level as royal.
	/// </summary>
	public Eel AddEel(ItemCoords coords, int level = 1)
	{
		if (GetEel(coords) == null)
		{
			var item = FieldGenerator.GenerateEel();
            item.EelLevel = level;
			Vector3 localPosition = item.GetLocalPosition(coords);
			item.InitAtPosition(coords, new Vector3(localPosition.x, localPosition.y, -2f), FieldParent, ItemType.Eel, this);
			_eels.Add(item);
			if (_mainField[coords.I, coords.J] is Fish)
			{
				(_mainField[coords.I, coords.J] as Fish).SetEelState(true);
			}
			return item;
		}

		return null;
	}

	/// <summary>
	/// Drops the eel flag from the fish under it and stops tracking the eel; the object itself is
	/// left to the caller.
	/// </summary>
	public void PrepareToDestroyEel(Eel locust)
	{
		if (_mainField[locust.Coords.I, locust.Coords.J] is Fish)
		{
			(_mainField[locust.Coords.I, locust.Coords.J] as Fish).SetEelState(false);
		}

		_eels.Remove(locust);
	}

	private void InitEels()
	{
		_eels = new List<Eel>();
		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (data.Eel[i, j] > 0)
				{
					AddEel(new ItemCoords(i, j), data.Eel[i,j]);
				}
			}
		}
	}

	/// <summary>
	/// Outside timed levels, works out how many usual and royal eels the task still needs beyond
	/// those on the board. It also works out how many the nests can still produce: the sum of
	/// current moves divided by each nest's period. When only one kind is missing and that need
	/// reaches the possible output, every nest is told to make that kind. Each nest then steps, and
	/// the nests that spawned an eel are awaited.
	/// </summary>
	private IEnumerator EelNestLogic()
	{
		var ac = AppController.GetInstance();
		var activeNests = new List<EelNest>();
		var allNests = new List<EelNest>();

		var usualEelsCount = 0;
		var royalEelsCount = 0;
		var needUsualEels = 0;
		var needRoyalEels = 0;
		var possibleEels = 0;
		if (ac.currentLevelVersion != LevelType.Time)
		{
			foreach (var eel in _eels)
			{
				if (eel.EelLevel == 1)
				{
					usualEelsCount++;
				}
				else
				{
					royalEelsCount++;
				}
			}
			needUsualEels = TaskController.GetCurrentTask().HasTaskItem(TaskType.eel) ? TaskController.GetTaskCount(TaskType.eel) : 0;
			needRoyalEels = TaskController.GetCurrentTask().HasTaskItem(TaskType.eel_royal) ? TaskController.GetTaskCount(TaskType.eel_royal) : 0;
			needUsualEels -= usualEelsCount;
			// The task wants 4 royal eels and 1 is on the board, so 3 are needed. One nest of
			// period 3 with 9 moves left gives 9/3 = 3 possible, which forces type 2 when no usual
			// eels are needed.
			needRoyalEels -= royalEelsCount;
		}

		for (int i = 0; i < 8; ++i)
		{
			for (int j = 0; j < 8; ++j)
			{
				if (_mainField[i, j] is EelNest)
				{
					var nest = _mainField[i, j] as EelNest;
					allNests.Add(nest);
					if (ac.currentLevelVersion != LevelType.Time)
					{
						// Integer division, so a nest with period 4 and 7 moves left adds 1.
						possibleEels += TaskController.GetCurrentMoves() / nest.Period;
					}
				}
			}
		}

		var forceEelType = 0;
		if (ac.currentLevelVersion != LevelType.Time)
		{
			if (needRoyalEels > 0 && needUsualEels <= 0 && needRoyalEels >= possibleEels)
			{
				forceEelType = 2;
			}
			else if (needUsualEels > 0 && needRoyalEels <= 0 && needUsualEels >= possibleEels)
			{
				forceEelType = 1;
			}
		}

		foreach (var nest in allNests)
		{
			if (forceEelType > 0)
			{
				nest.SetNextEelType(forceEelType);
			}
			var isEelGenerated = nest.NestStep();
			if (isEelGenerated)
			{
				activeNests.Add(nest);
			}
		}

		if (_isMechanicDebug)
		{
			Debug.Log("[Mechainc]: wait nest animation");
		}

		foreach (var nest in activeNests)
		{
			yield return StartCoroutine(nest.WaitAnimation());
		}

		if (_isMechanicDebug)
		{
			Debug.Log("[Mechainc]: end wait nest animation");
		}
	}
	#endregion

	#region seahorse
	/// <summary>
	/// A positive counter marks the top-left cell of a seahorse. The same object is written into
	/// all four cells of its 2x2 block, replacing what was generated there. The single seahorse
	/// field holds the one found last in scan order.
	/// </summary>
	private void InitSeahorse()
	{
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				if (data.SeahorseCounter[i,j] > 0)
				{
					seahorse = FieldGenerator.GenerateSeahorse();
					seahorse.Init(new ItemCoords(i, j), FieldParent, ItemType.Seahorse, this);
					seahorse.Counter = data.SeahorseCounter[i,j];

					_mainField[i, j]	 = seahorse;
					_mainField[i, j + 1] = seahorse;
					_mainField[i + 1, j] = seahorse;
					_mainField[i + 1, j + 1] = seahorse;
				}
			}
		}
	}

	private Seahorse seahorse;
	/// <summary>
	/// Hits are counted only while a seahorse exists; SeahorseLogic applies them all at once.
	/// </summary>
	public void AddSeahorseStepCount(int count = 1)
	{
		if (seahorse != null)
		{
			seahorseStepCount += count;
		}
	}

	private int seahorseStepCount;
	/// <summary>
	/// Lowers the counter by the hits gathered this turn and clears them. Short of completion it
	/// plays the hit sound and animation; otherwise it plays the sneeze, which clears every other
	/// item.
	/// </summary>
	IEnumerator SeahorseLogic()
	{
		if (seahorse != null)
		{
			seahorse.DecreaseCounter(seahorseStepCount);
			seahorseStepCount = 0;

			if (seahorse.CheckIsComplete() == false)
			{
				SoundManager.PlaySound(SoundType.seahorse_hit);
				yield return StartCoroutine(seahorse.PlayNoSneezeAnimation());
			}
			else
			{
				SoundManager.PlaySound(SoundType.seahorse_active);
				yield return StartCoroutine(seahorse.PlaySneezeAnimation());
				yield return StartCoroutine(SeahorseSneezing());
			}
		}
	}

	/// <summary>
	/// Builds one Simple combo holding every item except the seahorse, centered on it, and sends it
	/// to DestoyCombos. The seahorse's four cells are nulled right after, so the refill fills them
	/// too. The coroutine waits until the whole drop-and-cascade chain calls back, then forgets the
	/// seahorse.
	/// </summary>
	IEnumerator SeahorseSneezing()
	{
		ComboInfoContainer container = new ComboInfoContainer();
		CombinationInfo combininfo = new CombinationInfo();

		for(int i = 0; i < 8; i++)
		{
			for(int j = 0; j < 8; j++)
			{
				if ( _mainField[i,j] != null && _mainField[i, j] != seahorse )
				{
					combininfo.Items.Add(_mainField[i, j]);
				}
			}
		}

		combininfo.Center = seahorse;
		container.Simple.Add(combininfo);

		bool allItemsGenerated = false;

		DestoyCombos(container, ()  => OnCombosDestroyed( ()  => allItemsGenerated = true ));

		_mainField[seahorse.Coords.I, seahorse.Coords.J] = null;
		_mainField[seahorse.Coords.I + 1, seahorse.Coords.J] = null;
		_mainField[seahorse.Coords.I, seahorse.Coords.J + 1] = null;
		_mainField[seahorse.Coords.I + 1, seahorse.Coords.J + 1] = null;

		while( allItemsGenerated == false)
		{
			yield return null;
		}

		seahorse = null;
	}

	/// <summary>
	/// Drops and refills, then OnItemsGenerated(callback) resolves cascades and only then invokes
	/// callback.
	/// </summary>
	private void OnCombosDestroyed(Action callback)
	{
		MoveButtom(() => OnItemsGenerated(callback));
	}
	#endregion

	#region petard
	private PetardController petardController;

	/// <summary>
	/// Must run after _tilesDestroyer exists, since the petard controller is given it.
	/// </summary>
	private void InitPetards()
	{
		petardController = new PetardController();
		petardController.Init(this, _tilesDestroyer);
		petardController.GeneratePrefabs(data, FieldParent, this, _mainField);
	}

	public void AddPetardsHit(ItemType itemType, int count = 1)
	{
		petardController.AddPetardHitCount(itemType, count);
	}

	private IEnumerator PetardLogic()
	{
		yield return StartCoroutine(petardController.ActivatePetards());

		yield return StartCoroutine(WaitField(.1f));
	}

	/// <summary>
	/// Petard firing follows the dolphin pattern: prepare a destroy sequence for the listed items,
	/// damage each one as the petard reports hitting it, then finish.
	/// </summary>
	public void StartPetardFire(List<BaseItem> itemsToDestroy, Action callback)
	{
		_tilesDestroyer.PrepareDestroySequence(itemsToDestroy, callback);
	}

	public void ReportPetardCollides(BaseItem item)
	{
		_tilesDestroyer.DamageItemInSequence(item);
	}

	/// <summary>
	/// The refill chain is started before the destroyer's damage sequence is closed.
	/// </summary>
	public void ReportPetardFinished(Action callback)
	{
		OnCombosDestroyed(callback);
		_tilesDestroyer.EndDamageSequence();
	}
	#endregion
	#endregion

	/// <summary>
	/// Advances to the next level and reloads the current scene. Level index 39 wraps to level 0 of
	/// the next season; any lower level just increments.
	/// </summary>
	private IEnumerator WaitAndLoadNext()
	{
		AppController ac = AppController.GetInstance();
		Debug.Log(string.Format("season: {0}, level: {1}", ac.currentSeason, ac.currentLevel));
		yield return null;
		if(ac.currentLevel + 1 >= 40)
		{
			ac.currentSeason++;
			ac.currentLevel = 0;
		}
		else
		{
			ac.currentLevel++;
		}
		Application.LoadLevel(Application.loadedLevel);
	}
	#region analytics
	// Трэкинг события старта игры
	private void SendStartLevelAnalytics(LevelFieldData data)
	{
		// Builds the level-start analytics event. It holds new-game or replay fields depending on
		// play history, the level's time or move limit, packed task numbers, the 1-based season
		// and the pending quest label.
		AppController c	= AppController.GetInstance();
		AnalyticsEvent ev = new AnalyticsEvent();

		ev.screen = "level";

		if (!UserDataHolder.IsLevelPlayedBefore(c.currentSeason, c.currentLevel, c.currentLevelVersion))
		{
			ev.event_name		= "new game";
			ev.event_category	= "start game";
			ev.event_count		= 1;
			ev.event_id			= "2.4";
		}
		else
		{
			ev.event_name		= "replay game";
			ev.event_category	= "start game";
			ev.event_id			= "2.5";
			// A replay reason outside these three leaves event_label unset.
			switch (c.AnalyticsSender.FReplayReason)
			{
				case FieldReplayReason.FromMap:
				ev.event_label = "replay from map";
				break;
				case FieldReplayReason.MovesEnd:
				ev.event_label = "replay after moves end";
				break;
				case FieldReplayReason.TimeEnd:
				ev.event_label = "replay after time out";
				break;
			}

			ev.event_count = UserDataHolder.GetLevelAttempt(c.currentSeason, c.currentLevel, c.currentLevelVersion);
			ev.value2 = UserDataHolder.IsLevelPassed(c.currentSeason, c.currentLevel, c.currentLevelVersion) ? 1 : 0;
		}

		if( c.currentLevelVersion == LevelType.Time )
		{
			ev.value4 = data.Task.Terms.Time;
		}
		else
		{
			ev.value4 = data.Task.Terms.Moves;
		}

		int value6 = TaskController.GetTermTaskNumber(0);
		// Packs three task numbers into one int: 3, 5 and 2 give 3 + 50000 + 2000000 = 2050003. It
		// stays unambiguous while the first is below 10000 and the second below 100.
		value6 += 10000*TaskController.GetTermTaskNumber(1);
		value6 += 1000000*TaskController.GetTermTaskNumber(2);
		ev.value6 = value6;
		ev.value5 = AppController.GetInstance().currentSeason + 1;

		// Overrides the screen set above; the quest label is then cleared, so it goes out with
		// this one start event only.
		ev.screen = AnalyticsSender.LevelStartQuestLabel;
		AnalyticsSender.LevelStartQuestLabel = string.Empty;

		c.AnalyticsSender.SendEvent(ev);
	}
	#endregion

	/// <summary>
	/// Only levels 0 to 4 of season 0, in normal non-bonus play, get a larger zoom, based on the
	/// larger of the board's rows and columns. A size of 8 gives 640/640 × 0.96 = 0.96, 7 gives
	/// about 1.097, and 6 gives 1.28, clamped to 1.25.
	/// </summary>
	private float GetCleanZoomFactor(LevelFieldData data, int season, int level, LevelType version, SpecialSeasonMode mode)
	{
		float result = DEFAULT_CAMERA_FACTOR;

		if (season == 0 && level < 5 && version != LevelType.Bonus && mode == SpecialSeasonMode.None)
		{
			int max = Mathf.Max(data.Columns, data.Rows);

			float proportion = 640f / (max * 80);

			float maxFactor = Mathf.Clamp(proportion * DEFAULT_CAMERA_FACTOR, DEFAULT_CAMERA_FACTOR, MAX_CAMERA_FACTOR);

			result = maxFactor;
		}

		return result;
	}

	/// <summary>
	/// Height over width; below 1.5 the zoom shrinks in proportion. A screen 768 wide and 1024 high
	/// gives 1.333/1.5 ≈ 0.889, one 1024 wide and 768 high gives 0.75/1.5 = 0.5, and ratios of 1.5
	/// or more give 1.
	/// </summary>
	private float GetAspectFactor()
	{
		float aspect = (float) Screen.height / Screen.width;

		if (aspect < 1.5f)
		{
			return aspect / 1.5f;
		}
		else
		{
			return 1f;
		}
	}
	#region Подписка, отписка от событий
	// Подписка на событие, возникающее при конце уровня
	private void OnEnable()
	{
		// Paired with OnDisable, so the win handler is attached only while the component is
		// enabled.
		TaskController.OnLevelWin += OnWinLevel;
	}

	private void OnDisable()
	{
		TaskController.OnLevelWin -= OnWinLevel;
		// Clears SoundManager when the board is disabled, after it was filled in Start.
		SoundManager.Clear();
	}
	
	private void OnWinLevel()
	{
		_isWinMode = true;
	}
	#endregion
	#region Воркфлоу поля
	// Альтернативный мини-воркфлоу для первого запуска уровня
	private IEnumerator HintOrMixWithDelay(float time)
	{
		yield return new WaitForSeconds(time);
		HintOrMix();
	}

	/// <summary>
	/// Runs after a shuffle and resolves combos first. With no combo and no legal move, the board
	/// is shuffled again with this method as the callback, repeating until a combo or a move
	/// appears. Otherwise the refill chain runs, and it ends in ExecuteMechanics.
	/// </summary>
	private void OnFieldMixed()
	{
		var comboItems	= CalculateField();

		if (comboItems.IsHasCombos())
		{
			CollectBottomItems();
			DestoyCombos(comboItems, 
				OnCombosDestroyed);
		}
		else
		{
			// Проверяем, возможны ли ходы
			bool isMoves = CheckPossibleMoves();
			if (!isMoves)
			{

				MixField(OnFieldMixed);

			}
			else
			{
				OnCombosDestroyed();
			}
		}
	}

	/// <summary>
	/// Gathers every movable fish and run fish with its position and shuffles the positions. Each
	/// item is then swapped in the grid with whatever holds its assigned position, exchanging
	/// Coords too. Positions come only from such cells, so immovable cells are never touched and
	/// the grid keeps exactly the same items.
	/// </summary>
	private void MixField(Action onFieldMixed)
	{
		// Готовим контроллер анимации
		_itemsMoveController.Prepare();

		List<MovingItem> movingItems = new List<MovingItem>();
		List<ItemCoords> itemsPositions = new List<ItemCoords>();
		// заполняем списки движимых объектов и их координат
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				if (CheckCanMove(i, j))
				{
					if (IsFish(_mainField[i, j].Type) || _mainField[i,j].Type == ItemType.RunFish)
					{
						movingItems.Add(_mainField[i, j] as MovingItem);
						itemsPositions.Add(_mainField[i, j].Coords);
					}
				}
			}
		}
		// Перетасовываем  координаты
		for (int i = 0; i < itemsPositions.Count; ++i)
		{
			// Each slot is swapped with a random slot across the whole list; movingItems and
			// itemsPositions grow together, so the index stays in range.
			int next = UnityEngine.Random.Range(0, movingItems.Count);
			ItemCoords temp = itemsPositions[i];
			itemsPositions[i] = itemsPositions[next];
			itemsPositions[next] = temp;
		}
		// Отдаем контроллеру задания на перемещение и меняем игровое поле
		for (int i = 0; i < movingItems.Count; ++i)
		{
			MoveInfo move = new MoveInfo(movingItems[i], itemsPositions[i]);

			_itemsMoveController.AddItemToMove(move);

			ItemCoords oldCoords = movingItems[i].Coords;

			BaseItem temp = _mainField[oldCoords.I, oldCoords.J];

			// Coords are exchanged before the grid cells, while both cells still hold their
			// original items.
			_mainField[oldCoords.I, oldCoords.J].Coords = _mainField[itemsPositions[i].I, itemsPositions[i].J].Coords;
			_mainField[itemsPositions[i].I, itemsPositions[i].J].Coords = oldCoords;

			_mainField[oldCoords.I, oldCoords.J] = _mainField[itemsPositions[i].I, itemsPositions[i].J];

			_mainField[itemsPositions[i].I, itemsPositions[i].J] = temp;
		}
        
		StopHint();
		// onFieldMixed fires once the queued moves have finished playing.
		_itemsMoveController.StartMove(onFieldMixed);
	}
	#endregion

	#region Управление торнадо
	public Tornado Tornado;
	/// <summary>
	/// Marks a bonus turn and starts the shuffle, whose completion only tells the tornado it is
	/// done. The tornado's own completion callback runs the caller's callback and then
	/// OnFieldMixed, so combos resolve when the tornado finishes.
	/// </summary>
	public void UseTornado(Action callback)
	{
		IsBonusUsed = true;

		StopHint();
		SoundManager.PlaySound(SoundType.Tornado);
		Tornado.Activate(() => 
			{
				 callback();
				 OnFieldMixed();
			 });
		MixField(() => Tornado.ReportFieldMixed());

	}

	private void OnTornadoUseEnds()
	{
		OnFieldMixed();
	}
	#endregion

    #region Управление бонусом выбор рыбки
    private bool _isSelectionMode;
	private Action<BaseItem> _selectionModeCallback;
	/// <summary>
	/// Drops any half-made selection, so the next tap goes to the bonus callback instead of
	/// starting a swap.
	/// </summary>
	public void PrepareSelectionMode(Action<BaseItem> callback)
	{
		if (_selectedItem != null)
		{
			_selectedItem.EnableSelectionIndicator(false);
			_selectedItem = null;
		}

		_isSelectionMode = true;
		_selectionModeCallback = callback;
	}

	/// <summary>
	/// Leaving selection mode hands null to the callback as a cancel signal.
	/// </summary>
	public void EndSelectionMode()
	{
		_isSelectionMode = false;
		if (_selectionModeCallback != null)
		{
			_selectionModeCallback(null);
		}
	}
    #endregion

	#region Управление бонусом дельфин
	/// <summary>
	/// Collects items through GetVerticalAndRun, opens a destroy sequence with callback, and
	/// returns the list so the caller can drive the dolphin. ReportDolphinCollides damages items as
	/// it reaches them, and ReportDolphinFinished starts the refill and closes the sequence.
	/// </summary>
	public List<BaseItem> UseDolphin(ItemCoords coords, Action callback)
	{
		IsBonusUsed = true;

        StopHint();

		List<BaseItem> itemsToDestroy = new List<BaseItem>();
		_tilesDestroyer.GetVerticalAndRun(coords, itemsToDestroy);

		_tilesDestroyer.PrepareDestroySequence(itemsToDestroy, callback);

		return itemsToDestroy;
	}

	public void ReportDolphinCollides(BaseItem item)
	{
		_tilesDestroyer.DamageItemInSequence(item);
	}

	public void ReportDolphinFinished()
	{
		OnCombosDestroyed();
		_tilesDestroyer.EndDamageSequence();
	}
	#endregion

	#region Управление бонусом обруч

	/// <summary>
	/// Opens a destroy sequence for the items GetSingleAndRun gathers at the target, reporting each
	/// destroyed tile to the hoop.
	/// </summary>
	public void PrepareHoop(BaseItem item, Hoop hoop)
	{
		StopHint();

		List<BaseItem> itemsToDestroy = new List<BaseItem>();
		_tilesDestroyer.GetSingleAndRun(item.Coords, itemsToDestroy);
		
		_tilesDestroyer.PrepareDestroySequence(itemsToDestroy, hoop.OnTileDestroyed);
	}

	/// <summary>
	/// A hoop on a fish carrying a crab stuns that crab before every queued item is damaged.
	/// </summary>
	public void UseHoop(BaseItem item)
	{
		IsBonusUsed = true;

		if (item is Fish && (item as Fish).IsOnCrab())
		{
			var crab = GetCrab(item.Coords);
			if (crab != null)
			{
				crab.Stun();
			}
		}

		_tilesDestroyer.DamageAllItemsInSequence();
    }

	/// <summary>
	/// Same closing order as the dolphin: the refill chain first, then the sequence is ended.
	/// </summary>
	public void EndHoop()
	{
		OnCombosDestroyed();
		_tilesDestroyer.EndDamageSequence();
	}
    #endregion

    /// <summary>
    /// Update runs two timers. The hint timer runs only between StartHint and StopHint; past 5
    /// seconds it starts the hint once input is free, retrying each frame while input is locked.
    /// The echinus timer fires every 3 seconds: a cycle with locked input is skipped, otherwise one
    /// random color among echinus fish not yet animating is picked and all of them animate.
    /// </summary>
    private void Update()
	{
		if (_isHintStarted && !_isHintShowed)
		{
			if (_hintTimer < HINT_TIME)
			{
				_hintTimer += Time.deltaTime;
			}
			else
			{
				if (!GetInputLockedState())
				{
					hintController.StartJumpAnimation();
					_isHintShowed = true;
				}
			}
		}

		if (_echinusAnimationTimer < 3f)
		{
			_echinusAnimationTimer += Time.deltaTime;
		}
		else
		{
			_echinusAnimationTimer = 0f;
			if (!GetInputLockedState())
			{
				// Grouped by fish color, so the chosen animation plays on all echinus fish of one
				// color together.
				var dictionary = new Dictionary<ItemType, List<Fish>>();
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < 8; ++j)
					{
						if (_mainField[i, j] != null && IsFish(_mainField[i, j].Type))
						{
							var fish = _mainField[i, j] as Fish;
							if (fish.IsEchinus() && !fish.IsEchinusAnimated())
							{
								if (!dictionary.ContainsKey(fish.Type))
								{
									dictionary.Add(fish.Type, new List<Fish>());
								}
								dictionary[fish.Type].Add(fish);
							}
						}
					}
				}

				if (dictionary.Count > 0)
				{
					var types = new List<ItemType>(dictionary.Keys);
					var rnd = Random.Range(0, types.Count);

					foreach (var fish in dictionary[types[rnd]])
					{
						fish.AnimateEchinus(.5f);
					}
				}
			}
		}
	}
    /// <summary>
    /// Получает состояния нажатия Control и Mac-Control
    /// </summary>
    private bool IsControlPressed()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }
    /// <summary>
    /// Получает состояния нажатия Shift
    /// </summary>
    private bool IsShiftPressed()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }
    /// <summary>
    /// Получает состояния нажатия Alt и Mac-Option
    /// </summary>
    private bool IsAltPressed()
    {
        return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }
    /// <summary>
    /// Метод генерирует поле с помощью WorldGeneratorCOntroller
    /// </summary>
    private LevelFieldData GenerateField()
    {
        // Fresh 8x8 grids each time; the generator fills both and returns the level data that the
        // rest of Start reads.
        _mainField = new BaseItem[8, 8];
        _backField = new BaseItem[8, 8];
		LevelFieldData data = FieldGenerator.GenerateField(_mainField, _backField);

		return data;
    }

    #region Управление движением фишек
		#region Получение информации от других объектов  

		/// <summary>
		/// Returns true only when the item becomes the pending selection. In selection mode, a
		/// fish, run fish, turtle or lifebuoy goes to the bonus callback and ends the mode;
		/// anything else cancels it. Otherwise the first tap selects and the second passes both
		/// items to Swap, which ignores non-neighbors.
		/// </summary>
		public bool OnItemSelect(SelectableItem item)
		{
			if (_isSelectionMode)
			{
				if (item != null && IsFish(item.Type) || item.Type == ItemType.RunFish || item.Type == ItemType.Turtle || item is Lifebuoy)
				{
					_selectionModeCallback(item);
					_isSelectionMode = false;
				}
				else
				{
					EndSelectionMode();
				}
				return false;
			}
			else 
			{
				if (_selectedItem == null)
				{
					_selectedItem = item;
					SoundManager.PlaySound(SoundType.Click);
					return true;
				}
				else
				{
					Swap(_selectedItem, item, OnSwapEnded);
					_selectedItem = null;
					return false;
				}
			}
		}

		/// <summary>
		/// Handles taps on non-selectable items. In selection mode only an actinia is accepted as a
		/// target and anything else cancels; the result is false in every case.
		/// </summary>
		public bool OnAnotherItemSelect(BaseItem item)
		{
			if (_isSelectionMode)
			{
				if (item.Type == ItemType.Actinia)
				{
					_selectionModeCallback(item);
					_isSelectionMode = false;
				}
				else
				{
					EndSelectionMode();
				}
				return false;
			}

			return false;
		}

		/// <summary>
		/// Dragging from the selected item onto another one swaps them, just like a second tap.
		/// </summary>
		public void OnSelectableItemMouseEnter(SelectableItem item)
		{
			if (_selectedItem != item && _selectedItem != null)
			{
				Swap(_selectedItem, item, OnSwapEnded);
				_selectedItem = null;
			}
		}
		#endregion
        
		/// <summary>
		/// Выбираем объект для перемещения
		/// </summary>
		private void Swap(SelectableItem item1, SelectableItem item2, Action OnSwapFinished)
		{
			// Neighbors share a row or a column and differ by exactly 1 in the other index: (2,3)
			// and (2,4) qualify, (2,3) and (3,4) do not.
			bool isNeighbors = false; // Определяем, есть ли связь между выбранными элементами

			if (item1.Coords.I == item2.Coords.I)
			{
				if (Mathf.Abs(item1.Coords.J - item2.Coords.J) == 1)
				{
					isNeighbors = true;
				}
			}
			else
			{
				if (item1.Coords.J == item2.Coords.J)
				{
					if (Mathf.Abs(item1.Coords.I - item2.Coords.I) == 1)
					{
						isNeighbors = true;
					}
				}
			}

			if (isNeighbors)
			{
				SoundManager.PlaySound(SoundType.Swap);
				StopHint();

				_itemsMoveController.Prepare();

				// Each item is sent toward the other's coords before the Coords are exchanged
				// below.
				_itemsMoveController.AddItemToMove(new MoveInfo(item1, item2.Coords));
				_itemsMoveController.AddItemToMove(new MoveInfo(item2, item1.Coords));

				// Сохраняем информацию об объектах, чтобы в случае неверного перемещения, вернуть на место
				_firstSwapItem = item1;
				_secondSwapItem = item2;

				// и перемещения фишек в фоновом поле
				BaseItem temp = item1;
				// The grid swap uses the old Coords, which are exchanged only afterwards; doing
				// the exchange first would put the same item into both cells.
				_mainField[item1.Coords.I, item1.Coords.J] = _mainField[item2.Coords.I, item2.Coords.J];
				_mainField[item2.Coords.I, item2.Coords.J] = temp;

				ItemCoords coords = item1.Coords;
				item1.Coords = item2.Coords;
				item2.Coords = coords;

				// Отдаем союзу контроллеру задание начать перемещение объектов
				_itemsMoveController.StartMove(OnSwapFinished);
			}

			// The first item's selection indicator is turned off whether or not the swap happened.
			item1.EnableSelectionIndicator(false);
		}

		/// <summary>
		/// Вызывается, когда произошло перемещение фишек
		/// </summary>
		private void OnSwapEnded()
		{
			// Picks the combo in priority order. Two super-long fish take every item, and one
			// super-long fish with a normal piece takes all pieces of that piece's color. Two line
			// fish both become crosses, and two crosses make an eight star. A cross with a line
			// makes a six star centered on the first swapped fish. Otherwise the board is scanned.
			TutorialsContoller.ReportSwapEnded();

			ComboInfoContainer container = new ComboInfoContainer();

			bool firstIsSuperLong 		= false;
			bool secondIsSuperLong 		= false;
			bool firstIsLongHorizontal 	= false;
			bool secondIsLongHorizontal = false;
			bool firstIsLongVertical 	= false;
			bool secondIsLongVertical 	= false;
			bool firstIsCross 			= false;
			bool secondIsCross 			= false;

			Fish firstFish  = _firstSwapItem 	as Fish;
			Fish secondFish = _secondSwapItem 	as Fish;

			if (firstFish != null)
			{
				firstIsSuperLong 		= IsSuperLong			(firstFish);
				firstIsLongHorizontal 	= IsLongHorizontal		(firstFish);
				firstIsLongVertical 	= IsLongVertical		(firstFish);
				firstIsCross			= IsCross				(firstFish);
			}

			if (secondFish != null)
			{
				secondIsSuperLong 		= IsSuperLong			(secondFish);
				secondIsLongHorizontal 	= IsLongHorizontal		(secondFish);
				secondIsLongVertical 	= IsLongVertical		(secondFish);
				secondIsCross			= IsCross				(secondFish);
			}

			if (firstIsSuperLong && secondIsSuperLong)
            {
                container = GetAllItems(_firstSwapItem);
            }
            else if (firstIsSuperLong)
			{
					// A super-long fish swapped with a bottom item or a lifebuoy builds no combo,
					// leaving the freshly created container.
					if (!IsBottomItem(_secondSwapItem.Type) && !(_secondSwapItem is Lifebuoy))
					{
						// Passing true converts same-color fish into the partner's line or cross
						// type when the partner has one.
						container = GetSameColorsItems(_secondSwapItem, _firstSwapItem, true);
					}
			}
            else if (secondIsSuperLong)
			{
					if (!IsBottomItem(_firstSwapItem.Type) && !(_firstSwapItem is Lifebuoy))
					{
						container = GetSameColorsItems(_firstSwapItem, _secondSwapItem, true);
					}
			}
            else if ((firstIsLongHorizontal || firstIsLongVertical) && (secondIsLongHorizontal || secondIsLongVertical))
			{
                UnityEngine.Debug.Log("2 long");
				container = GetDoubleCrosses(firstFish, secondFish);
			}
			else if (firstIsCross && secondIsCross)
			{
                UnityEngine.Debug.Log("2 cross");
                container = GetEightStar(firstFish, secondFish);

            }
			else if (firstIsCross && secondIsLongHorizontal)
			{
                UnityEngine.Debug.Log("+ -");
                container = GetSixStarHorizontal(firstFish, secondFish);
			}
			else if (firstIsCross && secondIsLongVertical)
			{
                UnityEngine.Debug.Log("+ |");
                container = GetSixStarVertical(firstFish, secondFish);
			}
			else if (secondIsCross && firstIsLongHorizontal)
			{
                UnityEngine.Debug.Log("- +");
                container = GetSixStarHorizontal(firstFish, secondFish);

			}
			else if (secondIsCross && firstIsLongVertical)
			{
                UnityEngine.Debug.Log("| +");
                container = GetSixStarVertical(firstFish, secondFish);

			}
			else
			{
				container = CalculateField();
			}

			// A real move. Crabs get their damage limit and pre-step, bottom items are collected,
			// and the per-turn oil and seaweed damage flags reset. The next mechanics pass is
			// marked as the full one, and the task counts the step.
			if (container.IsHasCombos())
			{
				// Оповещение крабов. Теперь их нельзя пнуть из-за перемещения фишки
				foreach (var crab in _crabs)
				{
					if (crab != null)
					{
						crab.SetDamageLimit(true);
						crab.PreStep();
					}
				}

				CollectBottomItems();
				_isOilDamagedInThisTurn = false;
				_isSeaweedDamagedInThisTurn = false;
				_isFirstMechanicsIteration = true;
				TaskController.ReportStepStarted();
				DestoyCombos(container, OnCombosDestroyed);
			}
			else
			{
				// No combo: the same pair is swapped back, and OnReswapEnded restarts the idle
				// hint.
				Swap(_firstSwapItem, _secondSwapItem, OnReswapEnded);
			}
		}

        /// <summary>
        /// Вызывается, когда комбинации не создались и произошло перемещение обратно
        /// </summary>
        private void OnReswapEnded()
        {
            StartHint();
        }
		#endregion
		#region Уничтожение комбинаций и генерация новых элементов

		/// <summary>
		/// Разрушаем комбинации
		/// </summary>
		private void DestoyCombos(ComboInfoContainer comboItems, Action onCombosDestroyed)
		{
			// Nothing plays unless NoBootsLength is above 0. Same-color and explosion combos each
			// play their own sound, both if both apply; only when neither applies is the generic
			// combo sound played.
			if (comboItems.NoBootsLength() > 0)
			{
				bool playComboSound = true;
				if (comboItems.SameColor.Count > 0)
				{
					SoundManager.PlaySound(SoundType.Buttterfly);
					playComboSound = false;
				}
				if (comboItems.IsHasExplosion())
				{
					SoundManager.PlaySound(SoundType.Explosion);
					playComboSound = false;
				}
				if (playComboSound)
				{
					SoundManager.PlayComboSound();
				}
			}
			// Recorded before the destroy animation starts.
			DestroyedThisCombo = comboItems.GetAllItemsInComboCoords(DestroyedThisComboCross, DestroyedThisComboLong);

			_tilesDestroyer.StartDestroyAnimation(comboItems, onCombosDestroyed);
		}

        /// <summary>
        /// Вызывается, когда комбинации уничтожились
        /// </summary>
        private void OnCombosDestroyed()
        {

			// Запускаем генерацию новых фишек
			MoveButtom(OnItemsGenerated);

        }

		/// <summary>
		/// Перемещаем элементы поля в нижнюю точку
		/// </summary>
		private void MoveButtom(Action itemsMoved)
		{
			// Gravity runs over rows from the bottom (7) upward, so each lower item has already
			// fallen before the items above it look for space. Items that CheckCanMove rejects
			// stay put and act as floors.
			_itemsMoveController.Prepare();

			// Передвигаем все элементы в нужную сторону
				for (int j = 7; j >= 0; j--)
				{
                    for (int i = 0; i < 8; i++)
                    {
                        if (_mainField[i, j] != null && CheckCanMove(i, j))
                        {
                            // Take an item at row 3 with rows 4 and 5 empty and an item at row 6:
                            // the scan stops at 6 and the item goes to row 5.
                            int possCoordinate = j;
                            // The last null cell of the gap right below j is taken as the target, so
                            // an item rests on the first item under it.
                            for (int k = j + 1; k < 8; k++)
                            {
                                if (_mainField[i, k] == null)
                                {
                                    possCoordinate = k;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (possCoordinate != j)
                            {
                                // отправляем задания по перемещению фишек в контроллер анимации 
                                ItemCoords newCoords = new ItemCoords(i, possCoordinate);
                                MoveInfo move = new MoveInfo(_mainField[i, j] as MovingItem, newCoords);
                                _itemsMoveController.AddItemToMove(move);
                                // и меняем фоновое поля
                                _mainField[i, j].Coords = new ItemCoords(i, possCoordinate);
                                // The grid entry follows the new Coords, so cells processed later
                                // in this loop see the item at its new row.
                                _mainField[i, possCoordinate] = _mainField[i, j];
                                _mainField[i, j] = null;
                            }
                        }
                    }
				}
			// Сохраняем в массиве необходимое количество генерируемых фишек для каждого столбца, 
			// а также информацию о позициях для генерации
			int[] needItems = new int[8];
			bool[,] generatePos = new bool[8, 8];
			// Rows are scanned top-down, so needItems ends as the lowest empty row of each column.
			// Every empty cell, even one below an immovable item, gets a new item.
			for (int j = 0; j < 8; j++)
			{
				for (int i = 0; i < 8; i++)
				{
					if (_mainField[i, j] == null)
					{
						needItems[i] = j;
						generatePos[i, j] = true;
					}
				}
			}
			// генерируем новые фишки исходя из данных, полученных ранее
			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if (generatePos[i, j])
					{
                        BaseItem gItem = PoolController.GetFreeItem();
                        
                        ItemCoords coordinates = new ItemCoords(i, j);
						Vector3 position = gItem.GetLocalPosition(coordinates);
						// Spawn heights keep new items stacked in order: with rows 0 to 2 empty,
						// needItems is 2, and rows 0, 1 and 2 start at local y 240, 160 and 80
						// before moving to their cells.
						Vector3 localPosition  = new Vector3(position.x, (needItems[i] + 1 - j) * 80, 0f);

						// New pieces come from the pool with a random type from FieldGenerator.
						gItem.InitAtPosition(coordinates, localPosition, FieldParent, FieldGenerator.GetRandomizedItem(), this);
						_mainField[i, j] = gItem;
						_itemsMoveController.AddItemToMove(new MoveInfo(gItem as MovingItem, coordinates));
					}
				}
			}
			StopHint();
			// Уведомляем контроллер анимации о необходимости начать перемещение, передаем информацию о действии при окончании генерации
			_itemsMoveController.StartMove(itemsMoved);
		}

        /// <summary>
        /// Вызывается после того, как элементы сгенерировались
        /// </summary>
        private void OnItemsGenerated()
        {
			SoundManager.PlaySound(SoundType.MouseOver);
			// Cascade loop: rescan, collect bottom items that have reached the bottom, and destroy
			// any combo, which leads back here through OnCombosDestroyed. A quiet board starts the
			// mechanics. In win mode, remaining super items are detonated first until none is
			// left.
			ComboInfoContainer container = CalculateField();
			CollectBottomItems();
            if (container.IsHasCombos())
            {
                DestoyCombos(container, 
					OnCombosDestroyed);
            }
			else
			{
				if (!_isWinMode)
				{
                    StartCoroutine(ExecuteMechanics());
				}
				else
				{
					// Финальный сбор всего
					container = GetSuperItems();
					if (container.IsHasCombos())
					{
						DestoyCombos(container,
					    OnCombosDestroyed);
					}
					else
					{
					    StartCoroutine(ExecuteMechanics());
					}
				}
			}

            
        }

		/// <summary>
		/// Same loop, but a quiet board calls callback instead of starting the mechanics; the
		/// seahorse, petards and turtle spawning use it.
		/// </summary>
		private void OnItemsGenerated(Action callback)
		{
			SoundManager.PlaySound(SoundType.MouseOver);
			ComboInfoContainer container = CalculateField();

			CollectBottomItems();
			if (container.IsHasCombos())
			{
				DestoyCombos(container,
					() => OnCombosDestroyed(callback));
			}
			else
			{
				if (!_isWinMode)
				{
					callback();
				}
				else
				{
					// Финальный сбор всего
					container = GetSuperItems();
					if (container.IsHasCombos())
					{
						DestoyCombos(container,
							() => OnCombosDestroyed(callback));
					}
					else
					{
						callback();
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Turtles still allowed to spawn; RefreshTurtles sets it and GenerateNewTurtles spends it.
		/// With a limit of 3 and 1 on the board, it is 2.
		/// </summary>
		private int _turtlesToGenerateCount;

		public void RefreshTurtles()
		{
			_turtlesToGenerateCount = _turtlesMaxOnField - GetTileCount(ItemType.Turtle);
		}

		/// <summary>
		/// One pass: turtles, actinias, seahorse, eels and nests, petards, echinus, octopus, crabs,
		/// then oil, seaweed and the turtle budget, and actinias again; the turtle, eel, nest,
		/// echinus, octopus, crab, oil, seaweed and budget steps run only in a full pass.
		/// </summary>
		private IEnumerator ExecuteMechanics()
		{
			// Re-entry guard. WaitField and every refill end in OnItemsGenerated, which tries to
			// start this again while a pass is running; those nested calls stop here.
			if (_isMechanicsExecuting)
			{
				if (_isMechanicDebug)
				{
					Debug.Log("[Mechanic]: OnStepFinished break (Already started)");
				}
				yield break;
			}

			_isMechanicsExecuting = true;
			// The full pass runs only on the first quiet board after a player swap made without a
			// bonus.
			bool executeAllMechanics = _isFirstMechanicsIteration && !IsBonusUsed;
			if (executeAllMechanics)
			{
				_isFirstMechanicsIteration = false;
				yield return StartCoroutine(TurtleLogic());
			}

			yield return StartCoroutine(ActiniaLogic());
			yield return StartCoroutine(SeahorseLogic());
			if (executeAllMechanics)
			{
				yield return StartCoroutine(EelLogic());
				yield return StartCoroutine(EelNestLogic());
			}

			yield return StartCoroutine(PetardLogic());

			if (executeAllMechanics)
			{
				yield return StartCoroutine(EchinusLogic());
				yield return StartCoroutine(OctopusLogic());
				yield return StartCoroutine(CrabLogic());
				CreateOil();
				CreateSeaweed();
				RefreshTurtles();
			}

			yield return StartCoroutine(ActiniaLogic());

			if (executeAllMechanics)
			{
				if (_isMechanicDebug)
				{
					Debug.Log("[Mechanic]: Mechanics finished");
				}
			}

			// Cached before the reset, so the step report below still sees whether this turn used
			// a bonus.
			bool isBonusUsedCached = IsBonusUsed;
			IsBonusUsed = false;

			_isMechanicsExecuting = false;

			foreach (var crab in _crabs)
			{
				if (crab != null)
				{
					crab.SetDamageLimit(false);
				}
			}

			if (TutorialsContoller.GetTutorialState() == false)
			{
				TutorialsContoller.ReportStepFinished();
			}

			// HintOrMix returns true when it started a shuffle. That shuffle's chain reaches
			// ExecuteMechanics again, and the step is reported from there.
			if (!HintOrMix())
			{
				if (_isMechanicDebug)
				{
					Debug.Log("[Mechanic]: Step Finished");
				}
				TaskController.ReportStepFinished(isBonusUsedCached);
			}
		}

		/// <summary>
		/// An optional delay, then a drop-and-refill pass so the board is full, then polling each
		/// frame until movement and destroy animations stop. The refill's own call into
		/// ExecuteMechanics is stopped by the guard there.
		/// </summary>
		private IEnumerator WaitField(float delay = 0f)
		{
			if (_isMechanicDebug)
			{
				Debug.Log("[Mechanic]: Wait Field");
			}

			if (delay != 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			OnCombosDestroyed();

			while (_itemsMoveController.GetMoveState() || _tilesDestroyer.IsAnimated())
			{
				yield return null;
			}
		}

		/// <summary>
		/// While GetTutorialState is true, this checks for a legal move: with one it starts the
		/// idle hint and returns false, without one it shuffles and returns true. Otherwise it does
		/// nothing and returns false.
		/// </summary>
		private bool HintOrMix()
		{
			if (TutorialsContoller.GetTutorialState())
			{
				bool isMoves = CheckPossibleMoves();
				if (isMoves)
				{
					StartHint();
					return false;
				}
				else
				{
					MixField(OnFieldMixed);
					return true;
				}
			}
			else
			{
				if (_isMechanicDebug)
				{
					Debug.Log("[FieldController]: hint or mix skip - tutorial");
				}
			}
			return false;
		}

		/// <summary>
		/// Метод, который вычисляет комбинации на поле
		/// </summary>
		/// <returns>
		/// Возвращает словарь вида тип фигуры : список фигур
		/// </returns>
		private ComboInfoContainer CalculateField()
		{
			// Создаем список для комбинаций по горизонтали и по вертикали соответственно
			List<List<BaseItem>> combosH = new List<List<BaseItem>>();
			// Pass one collects runs of three or more equal fish that can match. From each cell it
			// scans along row j through rising i and down column i through rising j, stopping at
			// the first break.
			List<List<BaseItem>> combosV = new List<List<BaseItem>>();
			// Здесь происходит определение комбинаций по горизонтали и вертикали соответственно
			#region Определение списков фигур по горизонтали и по вертикали
			for (int j = 0; j < 8; j++)
			{
				for (int i = 0; i < 8; i++)
				{
					var list = new List<BaseItem>();

					if (_mainField[i, j] != null && CheckCanMakeCombo(i, j))
					{
						var preHorzList = new List<BaseItem>();
						var preVertList = new List<BaseItem>();
						for (int f = i; f < 8; f++)
						{
							if (_mainField[f, j] != null && CheckCanMakeCombo(f, j) && _mainField[i,j].Type == _mainField[f, j].Type)
							{
								if (!preHorzList.Contains(_mainField[f, j]))
								{
									preHorzList.Add(_mainField[f, j]);
								}
							}
							else
							{
								break;
							}
						}

						if (preHorzList.Count >= 3)
						{
							foreach (var item in preHorzList)
							{
								bool flag = true;
								// Items already in an earlier run of the same direction are
								// dropped. A row of four at columns 0 to 3 is therefore stored
								// once: from column 1, the three-item run is already covered and
								// yields an empty list.
								for (int k = 0; k < combosH.Count; ++k)
								{
									if (combosH[k].Contains(item))
									{
										flag = false;
									}
								}
								if (flag)
								{
									list.Add(item);
								}
							}
						}

						if (list.Count > 0)
						{
							combosH.Add(list);
						}

						list = new List<BaseItem>();
						for (int k = j; k < 8; k++)
						{
							if (_mainField[i, k] != null && CheckCanMakeCombo(i, k) && _mainField[i,j].Type == _mainField[i, k].Type)
							{
								if (!preVertList.Contains(_mainField[i, k]))
								{
									preVertList.Add(_mainField[i, k]);
								}
							}
							else
							{
								break;
							}
						}
						if (preVertList.Count >= 3)
						{
							foreach (var item in preVertList)
							{
								bool flag = true;
								for (int k = 0; k < combosV.Count; ++k)
								{
									if (combosV[k].Contains(item))
									{
										flag = false;
									}
								}
								if (flag)
								{
									list.Add(item);
								}
							}
						}
						if (list.Count > 0)
						{
							combosV.Add(list);
						}
					}
				}
			}
			#endregion

			// Pass two turns the runs into shapes and super-fish kinds.
			return CalcualteFigureType(combosH, combosV);

		}

		/// <summary>
		/// ВЫчисляет, какие фишки будут генерироваться в зависимости от количества и положения объектов в комбинации
		/// </summary>
		/// <param name="combosH">Горизонтальные комбинации, полученные с игрового поля</param>
		/// <param name="combosV">Вертикальные комбинации, полученные с игрового поля</param>
		private ComboInfoContainer CalcualteFigureType(List<List<BaseItem>> combosH, List<List<BaseItem>> combosV)
		{
            // crossQueue holds the vertical runs crossing the current horizontal run;
            // alreadyAddedH marks horizontal runs already taken into a cross.
            var crossQueue = new List<List<BaseItem>>();
            var alreadyAddedH = new List<List<BaseItem>>();

			ComboInfoContainer container = new ComboInfoContainer();
			foreach (var list in combosH)
			{
				if (!alreadyAddedH.Contains(list))
				{
					crossQueue.Clear();
					bool hasCross = false;
					BaseItem center = null;
					foreach (var item in list)
					{
						// For each item of the run, the first vertical run containing it makes a
						// cross. Every horizontal run touching that vertical run is marked
						// handled, this one included, and the last crossing item found becomes the
						// center.
						foreach (var list2 in combosV)
						{
							if (list2.Contains(item))
							{
								foreach (var vItem in list2)
								{
									foreach (var list3 in combosH)
									{
										if (list3.Contains(vItem))
										{
											if (!alreadyAddedH.Contains(list3))
											{
												alreadyAddedH.Add(list3);
											}
										}
									}
								}

								hasCross = true;
								center = item;
								if (!crossQueue.Contains(list2))
								{
	                                crossQueue.Add(list2);
								}
								break;
							}
						}
					}

                    // The crossing vertical runs are removed, so the vertical pass below does not
                    // count them again.
                    foreach (var q in crossQueue)
                    {
                        if (combosV.Contains(q))
                        {
                            combosV.Remove(q);
                        }
                    }

					if (hasCross)
					{
						CombinationInfo resultInfoX = new CombinationInfo();
						resultInfoX.Center = center;

                        foreach (BaseItem itemRef in list)
						{
							if (itemRef != center)
							{
								if (!resultInfoX.Items.Contains(itemRef))
								{
									resultInfoX.Items.Add(itemRef);
								}
							}
						}
                        foreach (List<BaseItem> queue in crossQueue)
                        {
                            foreach (BaseItem itemRef in queue)
                            {
                                if (itemRef != center)
                                {
                                    if (!resultInfoX.Items.Contains(itemRef))
                                    {
                                        resultInfoX.Items.Add(itemRef);
                                    }
                                }
                            }
                        }

                        // The merged shape's size without its center decides. A 3+3 T or L has 4
                        // other tiles and 4+3 has 5, so both are Crosses; 5+3 has 6 and becomes
                        // SuperLong.
                        if (resultInfoX.Items.Count >= 6)
						{
							AddToHolder(resultInfoX.Items, container, FigureType.SuperLong, center);
						}
						else
						{
							container.Crosses.Add(resultInfoX);
						}
                    }
					else if (list.Count < 4)
					{
						// Straight runs: 3 stays Simple, 4 becomes a line fish for its direction,
						// and 5 or more becomes SuperLong.
						AddToHolder(list, container, FigureType.Simple);
					}
					else if (list.Count < 5)
					{
						AddToHolder(list, container, FigureType.LongHorizontal);
					}
					else if (list.Count >= 5)
					{
						AddToHolder(list, container, FigureType.SuperLong);
					}
				}
			}

			foreach (var list in combosV)
			{
				if (list.Count < 4)
				{
					AddToHolder(list, container, FigureType.Simple);
				}
				else if (list.Count < 5)
				{
					AddToHolder(list, container, FigureType.LongVertical);
				}
				else if (list.Count >= 5)
				{
					AddToHolder(list, container, FigureType.SuperLong);
				}
			}

			return container;
		}

		/// <summary>
		/// Center choice: a swapped item inside the list wins, first over second, even over a
		/// center passed in. Failing that, the passed center is used, else index Count/2, so a run
		/// of 4 or 5 uses index 2.
		/// </summary>
		private void AddToHolder(List<BaseItem> list, ComboInfoContainer container, FigureType type, BaseItem center = null)
		{
			CombinationInfo resultInfo = new CombinationInfo();

			// Определяем центр скопления одинаковых элементов.
			// Если он не был определен для комбинаций крестом, то определяем его еще одной проверкой. 
			// Либо определяем его просто в середине общего списка комбинации
			foreach (BaseItem tileRef in list)
			{
				if (tileRef == _firstSwapItem)
				{
					center = tileRef;
					break;
				}
			}

			if (center == null)
			{
				foreach (BaseItem tileRef in list)
				{
					if (tileRef == _secondSwapItem)
					{
						center = tileRef;
						break;
					}
				}
			}

			if (center == null)
			{
				int index = ((int)list.Count / 2);
				center = list[index];
			}

			// если выбранный центр вновь возникающей супер - рыбой является фишкой с рыбкой, такого не может быть
			if (center is Fish)
			{
				Fish fish = center as Fish;
				// A center that is already a super fish moves to the first plain fish in the list;
				// every list item is treated as a Fish here.
				if (fish.GetSuperType() != FigureType.Simple)
				{
					foreach (var item in list)
					{
						if ((item as Fish).GetSuperType() == FigureType.Simple)
						{
							center = item;
							break;
						}
					}
				}
			}

			resultInfo.Center = center;

			foreach (BaseItem item in list)
			{
				if (item != center)
				{
					resultInfo.Items.Add(item);
				}
			}

			bool fromOil = false;

			// If the center still carries a super type, fromOil is set, and the combo is filed
			// under Simple whatever its shape.
			if (center is Fish && (center as Fish).GetSuperType() != FigureType.Simple)
			{
				fromOil = true;
			}

			// В контейнере помещаем метод создания супер-элемента в столбец, соответствующий типу фигуры
			if (!fromOil)
			{
				switch (type)
				{
					case FigureType.Simple:
					container.Simple.Add(resultInfo);
					break;
					case FigureType.Cross:
					container.Crosses.Add(resultInfo);
					break;
					case FigureType.LongHorizontal:
					container.LongHorizontal.Add(resultInfo);
					break;
					case FigureType.LongVertical:
					container.LongVertical.Add(resultInfo);
					break;
					case FigureType.SuperLong:
					container.SuperLong.Add(resultInfo);
					break;
				}
			}
			else
			{
				container.Simple.Add(resultInfo);
			}
		}

		/// <summary>
		/// Метод, вычисляющий центр фигуры из одинаковых соыдвижных элементов и генерирующий совдигаемые фигуры в зависимости от длины строки
		/// (Вывоз фишек происходит в методе CreateSameColorsItem)
		/// </summary>
		/// <param name="mainItem">Совдигаемая фигура, от которой будут выводиться фигуры в зависимости от длины строки</param>
		/// <returns>Столбец контейнера с параметрами созданной фигуры</returns>
		private ComboInfoContainer GetSameColorsItems(BaseItem item, BaseItem superItem, bool isSuperLongCombo = false)
		{
			// Centered on the super fish; the list holds the swapped partner plus every other cell
			// that can match and has the partner's type.
			ComboInfoContainer container = new ComboInfoContainer();
			CombinationInfo resultInfo = new CombinationInfo();
			resultInfo.Center = superItem;

			// Определяем положения совдигаемых фишек на поле
			resultInfo.Items.Add(item);

			bool isFirstChanged = true;

			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if (_mainField[i, j] != item
						&& _mainField[i, j] != superItem
						&& CheckCanMakeCombo(i, j)
						&& _mainField[i, j].Type == item.Type)
					{
						resultInfo.Items.Add(_mainField[i, j]);

                        // SuperLongCombo
						if (isSuperLongCombo && item is Fish)
						{
							// Conversion happens only when the partner is a line or cross fish.
							// Only movable matches convert, and only the first conversion passes
							// true to ChangeSuperType.
							FigureType resultingType = (item as Fish).GetSuperType();

							switch (resultingType)
							{
							    case FigureType.Cross:
							    case FigureType.LongHorizontal:
							    case FigureType.LongVertical:
								if (CheckCanMove(i, j))
								{
									(_mainField[i, j] as Fish).ChangeSuperType(resultingType, isFirstChanged);
									isFirstChanged = false;
								}
								break;
							}
                        }
                    }
				}
			}
			container.SameColor.Add(resultInfo);

			return container;
		}

		/// <summary>
		/// Used in win mode for each run fish: picks a random available color and lists every fish
		/// of that color that can match.
		/// </summary>
		private CombinationInfo GetSameColorsItemsRandom(BaseItem superItem)
		{
			CombinationInfo resultInfo = new CombinationInfo();
			resultInfo.Center = superItem;

			ItemType typeToDestroy = GetAvaliableRandomItem();

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] != null && CheckCanMakeCombo(i, j) && _mainField[i, j].Type == typeToDestroy)
					{
						resultInfo.Items.Add(_mainField[i, j]);
					}
				}
			}

			return resultInfo;
		}

		/// <summary>
		/// Appends all fish of one random color to listToAdd without clearing it, and returns how
		/// many were added.
		/// </summary>
		public int GetRandomColorItems(List<BaseItem> listToAdd)
		{
			int cnt = 0;

			ItemType typeToDestroy = GetAvaliableRandomItem();

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] != null && IsFish(_mainField[i, j].Type) && _mainField[i, j].Type == typeToDestroy)
					{
						listToAdd.Add(_mainField[i, j]);
						cnt++;
					}
				}
			}

			return cnt;
		}
		
		/// <summary>
		/// Hole means no previous color. Otherwise a repeat of prevType steps to the next index, or
		/// to the previous one at the end: with colors A, B, C and prevType C, index 2 becomes 1
		/// and B is returned. With a single color the repeat cannot be avoided.
		/// </summary>
		private ItemType GetAvaliableRandomItem(ItemType prevType = ItemType.Hole)
		{
			List<ItemType> availableTypes = FieldGenerator.GetAvailableFishColors();
			int index = UnityEngine.Random.Range(0, availableTypes.Count);

			if (prevType == ItemType.Hole)
			{
				return availableTypes[index];
			}
			else
			{
				if (prevType == availableTypes[index])
				{
					if (index < availableTypes.Count - 1)
					{
						index++;
					}
					else if (index > 0)
					{
						index--;
					}

					return availableTypes[index];
				}
				else
				{
					return availableTypes[index];
				}
			}
		}
        
		/// <summary>
		/// Centered on firstItem; lists secondItem plus every piece of either color that can match,
		/// each listed once.
		/// </summary>
		private ComboInfoContainer GetDoubleColorItems(BaseItem firstItem, BaseItem secondItem, ItemType firstType, ItemType secondType)
		{
			ComboInfoContainer container = new ComboInfoContainer();
			CombinationInfo resultInfo = new CombinationInfo();
			resultInfo.Center = firstItem;

			// Определяем положения совдигаемых фишек на поле
			resultInfo.Items.Add(secondItem);

			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if (_mainField[i, j] != null && 
						_mainField[i, j] != firstItem
						&& _mainField[i, j] != secondItem
						&& CheckCanMakeCombo(i, j))
					{
						if (_mainField[i, j].Type == firstType)
						{
							resultInfo.Items.Add(_mainField[i, j]);
						}
						if (_mainField[i, j].Type == secondType
							&& !resultInfo.Items.Contains(_mainField[i, j]))
						{
							resultInfo.Items.Add(_mainField[i, j]);
						}
					}
				}
			}
			container.SameColor.Add(resultInfo);

			return container;
        }

		/// <summary>
		/// Both fish become crosses and are filed as two Simple combos with no other items, each
		/// centered on one fish.
		/// </summary>
		private ComboInfoContainer GetDoubleCrosses(Fish firstItem, Fish SecondItem)
		{
			ComboInfoContainer container = new ComboInfoContainer();
			CombinationInfo resultInfoFirst = new CombinationInfo();
			firstItem.ChangeSuperType(FigureType.Cross, true);
			resultInfoFirst.Center = firstItem;
			CombinationInfo resultInfoSecond = new CombinationInfo();
			SecondItem.ChangeSuperType(FigureType.Cross, true);
			resultInfoSecond.Center = SecondItem;

			container.Simple.Add(resultInfoFirst);
			container.Simple.Add(resultInfoSecond);

			return container;
		}

        /// <summary>
        /// The first fish becomes the six-star center, and the second is turned plain and listed as
        /// its single item; the vertical version below works the same way.
        /// </summary>
        private ComboInfoContainer GetSixStarHorizontal(Fish firstItem, Fish secondItem)
        {
            ComboInfoContainer container = new ComboInfoContainer();
            CombinationInfo resultInfo = new CombinationInfo();
            firstItem.ChangeSuperType(FigureType.SixStarHorizontal, true);
            secondItem.ChangeSuperType(FigureType.Simple, true);
            resultInfo.Center = firstItem;
            resultInfo.Items.Add(secondItem);

            container.SixStarsHorizontal.Add(resultInfo);

            return container;
        }

        private ComboInfoContainer GetSixStarVertical(Fish firstItem, Fish secondItem)
        {
            ComboInfoContainer container = new ComboInfoContainer();
            CombinationInfo resultInfo = new CombinationInfo();
            firstItem.ChangeSuperType(FigureType.SixStarVertical, true);
            secondItem.ChangeSuperType(FigureType.Simple, true);
            resultInfo.Center = firstItem;
            resultInfo.Items.Add(secondItem);

            container.SixStarsVertical.Add(resultInfo);

            return container;
        }

        /// <summary>
        /// Works like the six stars, but is filed in the Simple list rather than a dedicated one.
        /// </summary>
        private ComboInfoContainer GetEightStar(Fish firstItem, Fish secondItem)
        {
            ComboInfoContainer container = new ComboInfoContainer();
            CombinationInfo resultInfo = new CombinationInfo();
            firstItem.ChangeSuperType(FigureType.EigthStar, true);
            secondItem.ChangeSuperType(FigureType.Simple, true);
            resultInfo.Center = firstItem;
            resultInfo.Items.Add(secondItem);

            container.Simple.Add(resultInfo);

            return container;
        }
    #region here
		/// <summary>
		/// Win-mode sweep. Each run fish yields a random-color combo, and each line or cross fish
		/// an empty Simple combo centered on it; super-long fish are not included.
		/// </summary>
		private ComboInfoContainer GetSuperItems()
		{
			ComboInfoContainer container = new ComboInfoContainer();

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] != null)
					{
						if (_mainField[i, j].Type == ItemType.RunFish)
						{
							container.SameColor.Add(GetSameColorsItemsRandom(_mainField[i, j]));
						}

						if (IsFish(_mainField[i, j].Type))
						{
							Fish fish = _mainField[i, j] as Fish;
							CombinationInfo resultInfo = null;

							if (IsLongHorizontal(fish))
							{
                                resultInfo = new CombinationInfo();
								resultInfo.Center = _mainField[i, j];
							}
							else if (IsLongVertical(fish))
							{
                                resultInfo = new CombinationInfo();
                                resultInfo.Center = _mainField[i, j];
							}
							else if (IsCross(fish))
							{
                                resultInfo = new CombinationInfo();
                                resultInfo.Center = _mainField[i, j];
							}

							if (resultInfo != null)
							{
								container.Simple.Add(resultInfo);
							}
						}
					}
				}
			}

			return container;
		}

		/// <summary>
		/// Puts every item on the board except center into one same-color combo centered on it; a
		/// multi-cell item appears once per cell it fills.
		/// </summary>
		private ComboInfoContainer GetAllItems(BaseItem center)
		{
			ComboInfoContainer container = new ComboInfoContainer();
            CombinationInfo resultInfo = new CombinationInfo();

			
			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] != null && center != _mainField[i, j])
					{
						resultInfo.Items.Add(_mainField[i, j]);
					}
				}
			}

            resultInfo.Center = center;

			container.SameColor.Add(resultInfo);

            return container;
		}
       

		/// <summary>
		/// Item type values 1 to 7 are the fish colors; anything else, 0 included, is not a fish.
		/// </summary>
		public static bool IsFish(ItemType type)
		{
			if ((int)type > 0 && (int)type <= 7)
			{
				return true;
			}
			
			return false;
		}
	#endregion
		/// <summary>
		/// Collectable bottom items; CollectBottomItems removes them once nothing blocking lies
		/// below them.
		/// </summary>
		public bool IsBottomItem(ItemType type)
		{
			return (type == ItemType.Boot || type == ItemType.Bottle || type == ItemType.Wheel || type == ItemType.Anchor);
		}

		private bool IsSuperLong(Fish item)
		{
			if (item.GetSuperType() == FigureType.SuperLong)
			{
				return true;
			}

			return false;
		}

		private bool IsLongHorizontal(Fish item)
		{
			if (item.GetSuperType() == FigureType.LongHorizontal)
			{
				return true;
			}

			return false;
		}

		public bool IsLongVertical(Fish item)
		{
			if (item.GetSuperType() == FigureType.LongVertical)
			{
				return true;
			}

			return false;
		}

		public bool IsCross(Fish item)
		{
			if (item.GetSuperType() == FigureType.Cross)
			{
				return true;
			}

			return false;
		}

		#region What
		/// <summary>
		/// Снятие низложащих плиток с игрового поля
		/// </summary>
		private void CollectBottomItems()
		{
			// A bottom item is collected when no item listed in IsBottomItemNotEmpty lies in any
			// row below it in its column. A boot at row 6 over a hole at row 7 is collected; a
			// boot over a fish is not.
			bool soundPlayed = false;
			for (int j = 0; j < 8; j++)
			{
				for (int i = 0; i < 8; i++)
				{
					if (_mainField[i, j] != null)
					{
						if (IsBottomItem(_mainField[i, j].Type))
						{
							bool flag = false;
							for (int m = j + 1; m < 8; m++)
							{
								if (_mainField[i, m] != null)
								{
									if (IsBottomItemNotEmpty(i, m))
									{
										flag = true;
										break;
									}
								}
							}
							if (!flag)
							{
								(_mainField[i, j] as CollectableItem).Collect();
								// Nulling the cell lets the next MoveButtom drop items into it;
								// the drop sound plays once, however many items were collected.
								_mainField[i, j] = null;
								soundPlayed = true;
							}
						}
					}
				}
			}
			if (soundPlayed)
			{
				SoundManager.PlaySound(SoundType.Drop);
			}
		}

		/// <summary>
		/// Проверка, лежит ли на предмете предмет
		/// </summary>
		/// <param name="i"></param>
		/// <param name="m"></param>
		/// <returns></returns>
		private bool IsBottomItemNotEmpty(int i, int m)
		{
			// Items that keep a bottom item above them from being collected. Boots count, while
			// bottles, wheels, anchors and holes are not in the list.
			return	IsFish(_mainField[i, m].Type) || 
					_mainField[i, m].Type == ItemType.Boot ||
					_mainField[i, m].Type == ItemType.EelNest ||
					_mainField[i, m].Type == ItemType.Coral ||
					_mainField[i, m].Type == ItemType.RunFish ||
					_mainField[i, m] is Lifebuoy ||
					_mainField[i, m].Type == ItemType.Actinia ||
					_mainField[i, m].Type == ItemType.Turtle ||
					_mainField[i, m] is Petard ||
					_mainField[i, m].Type == ItemType.Sheaf;
		}

		/// <summary>
		/// Функция, проверяющая, что хотя бы 1 ход на доске есть
		/// </summary>
		/// <returns>Наличие ходов</returns>
		private bool CheckPossibleMoves()
		{
			// Tries each cell against its four neighbors for a line in either direction, then for
			// super-fish pairings, returning at the first hit. CheckMatching and CheckSuperLong
			// store the found pair in hintController as a side effect, so the hint shows the first
			// move in scan order.
			int i = 0;
			int j = 0;
			
			for (i = 0; i < 8; i++)
			{
				for (j = 0; j < 8; j++)
				{
					// Горизонтальные
					if (i < 7 && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j))
					{
						return true;
					}
					if (i > 0 && CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j))
					{
						return true;
					}

					// Вертикальные
					if (j < 7 && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1, true))
					{
						return true;
					}
					if (j > 0 && CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1, true))
					{
						return true;
					}
					if (i < 7 && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j, true))
					{
						return true;
					}
					if (i > 0 && CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j, true))
					{
						return true;
					}
					if (j < 7 && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1))
					{
						return true;
					}
					if (j > 0 && CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1))
					{
						return true;
					}

					if (CheckSuperLong(i, j, i, j + 1))
					{
						return true;
					}
					if (CheckSuperLong(i, j, i + 1, j))
					{
						return true;
					}
					if (CheckSuperLong(i, j, i, j - 1))
					{
						return true;
					}
					if (CheckSuperLong(i, j, i - 1, j))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// A super-long fish next to any movable fish, or two line or cross fish next to each
		/// other, counts as a move when both can move; the pair becomes the hint.
		/// </summary>
		public bool CheckSuperLong(int i, int j, int sI, int sJ)
		{
			List<BaseItem> preInfo = new List<BaseItem>();
			if (sI >= 0 && sJ >= 0 && sI < 8 && sJ < 8 && _mainField[i, j] != null && _mainField[i,j] is Fish)
			{
				Fish item = _mainField[i, j] as Fish;

				switch (item.GetSuperType())
				{
				    case FigureType.SuperLong:
					if (CheckCanMove(sI, sJ) && IsFish(_mainField[sI, sJ].Type))
					{
						if (CheckCanMove(i, j))
						{
							preInfo.Add(item);
							preInfo.Add(_mainField[sI, sJ]);
							hintController.SetNewHintingItems(preInfo);
							return true;
						}
					}
					break;
				    case FigureType.LongHorizontal:
				    case FigureType.LongVertical:
				    case FigureType.Cross:
					if (CheckCanMove(sI, sJ) && CheckCanMove(i, j) && _mainField[sI, sJ] is Fish)
					{
						Fish secondItem = _mainField[sI, sJ] as Fish;
						switch (secondItem.GetSuperType())
						{
						    case FigureType.Cross:
						    case FigureType.LongVertical:
						    case FigureType.LongHorizontal:

							preInfo.Add(item);
							preInfo.Add(secondItem);
							hintController.SetNewHintingItems(preInfo);
							return true;
						}
                    }
					break;
				}
			}

			return false;
		}

		/// <summary>
		/// Tests whether item, coming from (sI, sJ), would complete a run at (i, j). The window at
		/// offsets -2 to 2 along j, or along i when vertical, is walked in order. Same-type fish
		/// that can match add to a streak, empty cells, non-fish and other types reset it, and two
		/// in a row succeed.
		/// </summary>
		private bool CheckMatching(int i, int j, SelectableItem item, int sI, int sJ, bool vertical = false)
		{
			List<BaseItem> preInfo = new List<BaseItem>();
			BaseItem centerItem = _mainField[i, j];

			if (!CheckCanMove(i, j))
			{
				return false;
			}
			if (!CheckCanMove(sI, sJ))
			{
				return false;
			}
			if (item == null || centerItem == null)
			{
				return false;
			}

			List<SelectableItem> temp = new List<SelectableItem>();

			if (!vertical)
			{
				// Along j, matches at offsets -2 and -1 give a streak of 2. A mismatch at -1 with
				// matches at +1 and +2 also works, while matches at -1 and +2 with a mismatch at
				// +1 do not; offsets off the board are skipped without a reset.
				for (int offset = -2; offset <= 2; offset++)
				{
					if (offset == 0)
					{
						continue;
					}
					if (j + offset >= 0 && j + offset < 8 && _mainField[i, j + offset] == null)
					{
						temp = new List<SelectableItem>();
					}
					else
					{
						if (j + offset >= 0 && j + offset < 8)
						{
							if (!IsFish(_mainField[i, j + offset].Type))
							{
								temp = new List<SelectableItem>();
								continue;
							}
							if (_mainField[i, j + offset].Type == item.Type && _mainField[i, j + offset] != item && CheckCanMakeCombo(i, j + offset))
							{
								temp.Add(_mainField[i, j + offset] as SelectableItem);
							}
							else
							{
								temp = new List<SelectableItem>();
							}
						}
						if (temp.Count == 2)
						{
							break;
						}
					}
				}
			}
			else
			{
				for (int offset = -2; offset <= 2; offset++)
				{
					if (offset == 0)
					{
						continue;
					}
					if (i + offset >= 0 && i + offset < 8 && _mainField[i + offset, j] == null)
					{
						temp = new List<SelectableItem>();
					}
					else
					{
						if (i + offset >= 0 && i + offset < 8)
						{
							if (!IsFish(_mainField[i + offset, j].Type))
							{
								temp = new List<SelectableItem>();
								continue;
							}
							if (_mainField[i + offset, j].Type == item.Type && _mainField[i + offset, j] != item && CheckCanMakeCombo(i + offset, j))
							{
								temp.Add(_mainField[i + offset, j] as SelectableItem);
							}
							else
							{
								temp = new List<SelectableItem>();
							}
						}
						if (temp.Count == 2)
						{
							break;
						}
					}
				}
			}
			// The hint pair is the moved piece and the piece currently at (i, j).
			if (temp.Count == 2)
			{
				preInfo.Add(item);
				if (_mainField[i, j] is SelectableItem)
				{
					preInfo.Add(_mainField[i, j] as SelectableItem);
				}
				hintController.SetNewHintingItems(preInfo);
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
		#region ???
		/// <summary>
		/// Empty cells count as movable. Fish in an aquarium, conch or oil, or on an eel or
		/// seaweed, cannot move, and turtles cannot move. Lifebuoys move unless in a conch, other
		/// MovingItems move, and everything else stays. The specific types are tested before the
		/// general MovingItem case.
		/// </summary>
		private bool CheckCanMove(int i, int j)
		{
			if (_mainField[i, j] == null)
			{
				return true;
			}
			if (_mainField[i,j] is Fish)
			{
				Fish fish = _mainField[i, j] as Fish;
				if (fish.IsInAquarium() || fish.IsInConch() || fish.IsInOil() || fish.IsOnEel() || fish.IsOnSeaweed())
				{
					return false;
				}

				return true;
			}

			else if (_mainField[i,j] is Turtle)
			{
				return false;
			}

			else if (_mainField[i,j] is Lifebuoy)
			{
				if ((_mainField[i, j] as Lifebuoy).IsInConch())
				{
					return false;
				}

				return true;
			}

			else if (_mainField[i, j] is MovingItem)
			{
				return true;
			}
			
			return false;
		}

		private bool CheckCanMakeCombo(int i, int j)
		{
			// Only Fish objects of a fish type can match, and conch or oil excludes them; fish
			// pinned by an eel, seaweed or an aquarium still match even though they cannot move.
			if (_mainField[i, j] != null && IsFish(_mainField[i, j].Type) && _mainField[i,j] is Fish)
			{
				Fish fish = _mainField[i, j] as Fish;
				if (fish.IsInConch() || fish.IsInOil())
					{
						return false;
					}
				return true;
			}
			
			return false;
		}
		#endregion

		#region Подсветка
		/// <summary>
		/// Метод, управляющий таймером простоя и прерывающий простой игрока
		/// </summary>
		private void StopHint()
		{
			// Stops the jump and disarms the idle timer; board movements call this, and StartHint
			// re-arms it.
			hintController.StopJumpAnimation();
			_isHintStarted = false;
			_isHintShowed = false;
		}

		/// <summary>
		/// Метод, управляющий таймером простоя и запускающий его
		/// </summary>
		private void StartHint()
		{
			// Re-arms the idle timer from zero; Update takes over from here.
			_isHintStarted = true;
			_hintTimer = 0;
			_isHintShowed = false;
		}
		#endregion
		#region turtle

		/// <summary>
		/// Level limit on turtles present at once, read from the level data in Start.
		/// </summary>
		int _turtlesMaxOnField;

		/// <summary>
		/// Rows are scanned from the bottom up. A turtle with only holes or empty cells below is
		/// destroyed without task credit. One that can step is paired with the nearest pressable
		/// item below it, skipping any it cannot press, and one that cannot step this turn is
		/// allowed to next turn. New turtles spawn first; then the pairs swap cells, the pressed
		/// items are destroyed, and a drop plus WaitField settle the board.
		/// </summary>
		IEnumerator TurtleLogic()
		{
			float maxDuration = 0f;

			bool moveNextStep = false;

			List<BaseItem> destroyingItems = new List<BaseItem>();
			List<KeyValuePair<Turtle, BaseItem>> movingItems = new List<KeyValuePair<Turtle, BaseItem>>();
			List<Turtle> destroyingTurtles = new List<Turtle>();
			for (int j = 7; j >= 0; --j)
			{
				for (int i = 0; i < 8; ++i)
				{
					if (_mainField[i, j] != null && _mainField[i, j] is Turtle)
					{
						Turtle turtle = _mainField[i, j] as Turtle;
						if (turtle.CanMakeStep)
						{
							if (IsOnBottom(turtle.Coords.I, turtle.Coords.J))
							{
								destroyingTurtles.Add(turtle);
							}
							else
							{
								for (int k = j; k < 8; ++k)
								{
									if (j != k && _mainField[i, k] != null && Turtle.CanPress(_mainField[i, k]))
									{
										movingItems.Add(new KeyValuePair<Turtle, BaseItem>(turtle, _mainField[i, k]));
										break;
									}
								}
							}
						}
						else
						{
							turtle.CanMakeStep = true;
						}
					}
				}
			}

			// Spawning finishes, cascades included, before any turtle moves.
			GenerateNewTurtles(() => moveNextStep = true);

			while (!moveNextStep)
			{
				yield return null;
			}

			bool bottomTurtlesDestroyed = false;

			foreach (var turtle in destroyingTurtles)
			{
				turtle.IsGetTask = false;
				turtle.FastDestroy = true;
				ParticlesController.EmitBubbles(turtle.Coords);
			}

			var destroyingTurtlesAsBaseItem = destroyingTurtles.ConvertAll<BaseItem>((Turtle turtleItem) => { return turtleItem; });

			_tilesDestroyer.PureDestroyItems(destroyingTurtlesAsBaseItem, () => bottomTurtlesDestroyed = true);

			bool turtlesMoved = false;

			foreach (var pair in movingItems)
			{
				BaseItem item = pair.Value;
				Turtle turtle = pair.Key;

				ItemCoords oldTurtleCoords = turtle.Coords;
				ItemCoords newTurtleCoords = item.Coords;

				// The turtle and the pressed item trade grid cells and Coords; the item then sits
				// where the turtle was and is destroyed from there.
				_mainField[turtle.Coords.I, turtle.Coords.J] = item;
				_mainField[item.Coords.I, item.Coords.J] = turtle;

				turtle.Coords = newTurtleCoords;
				item.Coords = oldTurtleCoords;

				// Move time grows with the distance, capped at 5 rows: 1 row takes 0.2 s, 3 rows
				// 0.3 s, and 7 rows 0.4 s.
				int maxOffset = Mathf.Min(newTurtleCoords.J - oldTurtleCoords.J, 5);

				float duration = .15f + .05f * maxOffset;

				if (duration > maxDuration)
				{
					maxDuration = duration;
				}

				// DOTween moves the turtle linearly to the pressed item's current world position.
				turtle.transform.DOMove(item.transform.position, duration).SetEase(Ease.Linear);

				destroyingItems.Add(item);

				ParticlesController.EmitBubbles(turtle.Coords);
			}

			_tilesDestroyer.PureDestroyItems(destroyingItems, () => turtlesMoved = true);

			// Both destroy callbacks must fire before gravity runs.
			while (!bottomTurtlesDestroyed || !turtlesMoved)
			{
				yield return null;
			}

			moveNextStep = false;

			MoveButtom(() => moveNextStep = true);

			while (!moveNextStep)
			{
				yield return null;
			}

			yield return StartCoroutine(WaitField(.1f));
		}

		/// <summary>
		/// Генерация новых черепах
		/// </summary>
		private void GenerateNewTurtles(Action callback)
		{
			// Columns that can take a turtle are shuffled three times. The top item of up to
			// _turtlesToGenerateCount of them is then destroyed, and the gaps are filled with
			// turtles.
			List<int> colsCanSpawn = new List<int>();

			for (int i = 0; i < 8; ++i)
			{
				if (CanSpawnTurtleAtCol(i))
				{
					colsCanSpawn.Add(i);
				}
			}

			for (int iter = 0; iter < 3; iter++)
			{
				for (int i = 0; i < colsCanSpawn.Count; ++i)
				{
					int x = colsCanSpawn[i];
					// Random.Range with ints excludes the upper bound, so each pass is a
					// Fisher-Yates shuffle.
					int next = Random.Range(i, colsCanSpawn.Count);

					colsCanSpawn[i] = colsCanSpawn[next];
					colsCanSpawn[next] = x;
				}
			}

			List<BaseItem> oldItems = new List<BaseItem>();

			for (int i = 0; i < colsCanSpawn.Count; ++i)
			{
				if (_turtlesToGenerateCount > 0)
				{
					BaseItem item = GetTopItemInCol(colsCanSpawn[i]);
					if (item != null)
					{
						oldItems.Add(item);
						_turtlesToGenerateCount--;
					}
				}
			}

			// FillFreeTilesWithTurtles puts a turtle into every empty cell, so it expects the
			// board to be full apart from the removed tops, as it is after the refill that
			// precedes the mechanics.
			_tilesDestroyer.PureDestroyItems(oldItems, () => FillFreeTilesWithTurtles(callback), true);
		}

		private void FillFreeTilesWithTurtles(Action callback)
		{
			// Same spawn layout as MoveButtom's refill, but every empty cell gets a turtle instead
			// of a random piece.
			_itemsMoveController.Prepare();
			int[] needItems = new int[8];
			bool[,] generatePos = new bool[8, 8];

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] == null)
					{
						needItems[i] = j;
						generatePos[i, j] = true;
					}
				}
			}

			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if (generatePos[i, j])
					{
						BaseItem gItem = FieldGenerator.GenerateTurtle();
						(gItem as Turtle).CanMakeStep = true;
						ItemCoords coordinates = new ItemCoords(i, j);
						Vector3 position = gItem.GetLocalPosition(coordinates);
						Vector3 localPosition = new Vector3(position.x, (needItems[i] + 1 - j) * 80, 0f);

						gItem.InitAtPosition(coordinates, localPosition, FieldParent, ItemType.Turtle, this);
						_mainField[i, j] = gItem;
						_itemsMoveController.AddItemToMove(new MoveInfo(gItem as MovingItem, coordinates));
					}
				}
			}

			StopHint();

			// Уведомляем контроллер анимации о необходимости начать перемещение, передаем информацию о действии при окончании генерации
			_itemsMoveController.StartMove(() => OnItemsGenerated(callback));
		}

		/// <summary>
		/// Возвращает количество установленных элементов одного типа
		/// </summary>
		private int GetTileCount(ItemType itype)
		{
			// Counts grid cells of the type; a multi-cell item counts once per cell.
			int result = 0;
			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField[i, j] != null && _mainField[i, j].Type == itype)
					{
						result++;
					}
				}
			}

			return result;
		}
		/// <summary>
		/// Проверка, находится ли элемент на поле внизу, т.е. не лежит на нем никаких фигур
		/// </summary>
		/// <param name="I">Горизонтальный индекс проверяемой плитки</param>
		/// <param name="J">Вертикальный индекс проверяемой плитки</param>
		/// <returns>true, если элемент - последний в стопке элементов</returns>
		public bool IsOnBottom(int I, int J)
		{
			bool result = true;

			for (int i = J + 1; i < 8; ++i)
			{
				if (_mainField[I, i] != null && _mainField[I, i].Type != ItemType.Hole)
				{
					result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Проверяет, можно ли разместить новую черепаху в заданном столбце
		/// </summary>
		/// <returns><c>true</c> if can spawn turtle at col the specified col; otherwise, <c>false</c>.</returns>
		/// <param name="col">проверяемый столбец</param>
		private bool CanSpawnTurtleAtCol(int col)
		{
			// A column is refused when its settings lock turtles, when it already holds a turtle,
			// or when its topmost non-hole item cannot be pressed. A column of only holes or empty
			// cells is refused too.
			if (data.ColumnSettings != null && Array.Exists(data.ColumnSettings, (column) => { return column.col == col && column.lockTurtle; }))
			{
					return false;
			}

			for (int i = 0; i < 8; ++i)
			{
				if (_mainField[col, i] != null && _mainField[col, i].Type == ItemType.Turtle)
				{
					return false;
				}
			}

			for (int i = 0; i < 8; ++i)
			{
				if (_mainField[col, i] != null && _mainField[col, i].Type != ItemType.Hole)
				{
					return Turtle.CanPress(_mainField[col, i]);
				}
			}

			return false;
		}

		private BaseItem GetTopItemInCol(int col)
		{
			// Topmost non-hole item, or null for a column without one.
			for (int i = 0; i < 8; ++i)
			{
				if (_mainField[col, i] != null && _mainField[col, i].Type != ItemType.Hole)
				{
					return _mainField[col, i];
				}
			}

			return null;
		}
		#endregion

		#region oil
		private void CreateOil()
		{
			// Candidates are the eligible neighbors of every oiled fish. A fish next to two oiled
			// fish is listed twice, so it is twice as likely to be picked. Oil spreads to one
			// candidate unless oil was damaged this turn.
			var candidates = new List<Fish>();

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField != null && _mainField[i,j] is Fish)
					{
						var fish = _mainField[i, j] as Fish;
						if (fish.IsInOil())
						{
							GetNearFishClear(fish.Coords, candidates, false);
						}
					}
				}
			}

			if (candidates.Count > 0)
			{
				var needCandidateIndex = UnityEngine.Random.Range(0, candidates.Count);
				if (!_isOilDamagedInThisTurn)
				{
					SoundManager.PlaySound(SoundType.Sand);
					candidates[needCandidateIndex].SetOilState(true);
				}
			}
		}

		private void CreateSeaweed()
		{
			var candidates = new List<Fish>();
			// Neighbors of seaweed fish outside aquariums come first; only when there are none do
			// the neighbors of a Sheaf receive seaweed. Nothing spreads in a turn where seaweed
			// was damaged.
			var seaweedContainers = new List<BaseItem>();
			var seaweedCandidates = new List<Fish>();

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField != null)
					{
						if (_mainField[i, j] is Fish)
						{
							Fish fish = _mainField[i, j] as Fish;
							if (fish.IsOnSeaweed() && !fish.IsInAquarium())
							{
								GetNearFishClear(fish.Coords, candidates, true);
							}
						}
						else if (_mainField[i,j] as Sheaf)
						{
							// The test above uses UnityEngine.Object's bool conversion, which is
							// false when the as-cast gives null.
							seaweedContainers.Add(_mainField[i, j]);
							GetNearFishClear(_mainField[i, j].Coords, seaweedCandidates, true);
						}
					}
				}
			}

			if (!_isSeaweedDamagedInThisTurn)
			{
				if (candidates.Count > 0)
				{
					SelectAndGenerateSeaweed(candidates);
				}
				else if (seaweedContainers.Count > 0 && seaweedCandidates.Count > 0)
				{
					SelectAndGenerateSeaweed(seaweedCandidates);
				}
			}
        }

		/// <summary>
		/// Picks one candidate at random, puts seaweed on it and tells TaskController.
		/// </summary>
		private void SelectAndGenerateSeaweed(List<Fish> candidates)
		{
			var needCandidateIndex = UnityEngine.Random.Range(0, candidates.Count);

			SoundManager.PlaySound(SoundType.Sand);

			candidates[needCandidateIndex].SetSeaweedState(true);
			TaskController.ReportSeaweedGenerated();
		}

		/// <summary>
		/// Every echinus fish ticks once through DecreaseEchinus. If any call returns true, the
		/// echinus window opens and the coroutine polls until it closes. A purchase adds 5 steps to
		/// every echinus fish. Otherwise the chosen one explodes, input stays locked while the
		/// effect plays, and its end reports the explosion to TaskController.
		/// </summary>
		private IEnumerator EchinusLogic()
		{
			bool isEchinusExplodes = false;

			var echinuses = new List<Fish>();

			Fish echinusToExplode = null;
			// With several echinus fish reaching zero, the last one scanned explodes, and the
			// placeholder (3,3) is never used when none tick down.
			ItemCoords explodeCoords = new ItemCoords(3,3);

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (_mainField != null && _mainField[i,j] is Fish)
					{
						var fish = _mainField[i, j] as Fish;
						if (fish.IsEchinus())
						{
							if (fish.DecreaseEchinus())
							{
								isEchinusExplodes	= true;
								explodeCoords		= fish.Coords;
								echinusToExplode	=	fish;
							}
							echinuses.Add(fish);
						}
					}
				}
			}

			if (isEchinusExplodes)
			{
				_echinusStatus = EchinusLogicStatus.WaitPurhcase;
				WindowsHelper.ShowEchinus(OnEchinusWindowClosed);

				while (_echinusStatus == EchinusLogicStatus.WaitPurhcase)
				{
					yield return null;
				}

				if (_echinusStatus == EchinusLogicStatus.PurchaseSuccess)
				{
					foreach (var echinus in echinuses)
					{
						echinus.AddEchinusSteps(5);
					}
				}
				else
				{
					echinusToExplode.PrepareEchinusExplode();
					_echinusEffect = true;
					SoundManager.PlaySound(SoundType.ExplosionBomb);
					ParticlesController.ShowEchinusEffect(explodeCoords, OnEhinusEffectFinihes);
				}
			}
		}

		private void OnEchinusWindowClosed(EchinusLogicStatus status)
		{
			_echinusStatus = status;
		}

		private void OnEhinusEffectFinihes()
		{
			_echinusEffect = false;
			TaskController.ReportEchinusExplode();
		}

		public bool IsClearFish(ItemCoords c)
		{
			if (_mainField[c.I, c.J] != null && _mainField[c.I, c.J] is Fish && (_mainField[c.I, c.J] as Fish).IsSimple())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Neighbors come from TilesDestroyer.GetLittleCrossFish. Oil spreads only to plain fish,
		/// and seaweed to any fish except super-long ones. Both skip fish that cannot match, fish
		/// in aquariums and fish on sand, and seaweed also skips fish already on seaweed.
		/// </summary>
		private void GetNearFishClear(ItemCoords center, List<Fish> listToAdd, bool fromSeaweed)
		{
			var nears = new List<Fish>();
			_tilesDestroyer.GetLittleCrossFish(center, nears);
			foreach (var near in nears)
			{
				var item = near;

				bool isSimpleCondition = false;
				bool isInAquarium = false;
				if (item != null)
				{
					isSimpleCondition = fromSeaweed ? (item.GetSuperType() != FigureType.SuperLong) : (item.GetSuperType() == FigureType.Simple);
					if (item.IsInAquarium())
					{
						isInAquarium = true;
					}
				}

				var isSelfEchinus = false;
				if (fromSeaweed)
				{
					isSelfEchinus = item.IsOnSeaweed();
				}

				if (CheckCanMakeCombo(near.Coords.I, near.Coords.J) && isSimpleCondition && !isInAquarium && !item.IsOnSand() && !isSelfEchinus)
				{
					listToAdd.Add(near);
				}
			}
		}

		/// <summary>
		/// Blocks CreateOil for the rest of the turn; OnSwapEnded clears it when a new move makes
		/// combos, and OnSeaweedDamaged works the same way for seaweed.
		/// </summary>
		public void OnOilDamaged()
		{
			_isOilDamagedInThisTurn = true;
		}

		public void OnSeaweedDamaged()
		{
			_isSeaweedDamagedInThisTurn = true;
		}
		#endregion

		/// <summary>
		/// Replaces the idle hint with the selectable items at the given cells and starts the jump
		/// at once; empty and non-selectable cells are skipped.
		/// </summary>
		public void ForceHintItems(List<ItemCoords> coordList)
		{
			hintController.StopJumpAnimation();
			List<BaseItem> hintableItems = new List<BaseItem>();

			foreach (var coords in coordList)
			{
				if (_mainField[coords.I, coords.J] != null)
				{
					SelectableItem item = _mainField[coords.I, coords.J] as SelectableItem;
					if (item != null)
					{
						hintableItems.Add(item);
					}
				}
			}
			hintController.SetNewHintingItems(hintableItems);
			hintController.StartJumpAnimation();
		}

		/// <summary>
		/// For each of eight directions, maxSize starts at -1 and counts cells from c, c included,
		/// until a coral or the edge, so it ends as the number of free cells past c. Direction 0
		/// lowers J, 1 raises I, 2 raises J and 3 lowers I; the diagonals are 4 (I+, J-), 5 (I+,
		/// J+), 6 (I-, J+) and 7 (I-, J-).
		/// </summary>
		public void GetTilesToSidesWithCoral(ItemCoords c, out int[] clamp, out int[] maxSize)
		{
			clamp = new int[8]{8,8,8,8,8,8,8,8};
			maxSize = new int[8]{-1,-1,-1,-1,-1,-1,-1,-1};

			// For c = (3,3) with coral at (3,1), rows 3 and 2 are counted, so maxSize[0] is 1.
			// With no coral it reaches row 0 and is 3, and a coral at c itself leaves -1.
			for(int i = c.J; i >= 0; i--)
			{
				if( _mainField[c.I,i] != null && _mainField[c.I,i].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[0]++;
			} 

			for(int i = c.I; i < 8; i++)
			{
				if( _mainField[i,c.J] != null && _mainField[i,c.J].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[1]++;
			} 

			for(int i = c.J; i < 8; i++)
			{
				if( _mainField[c.I,i] != null && _mainField[c.I,i].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[2]++;
			} 

			for(int i = c.I; i >= 0; i--)
			{
				if( _mainField[i,c.J] != null && _mainField[i,c.J].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[3]++;
			} 

			for(int i = c.I + 0, j = c.J - 0; i < 8 && j >= 0; i++, j--)
			{
				if( _mainField[i,j] != null && _mainField[i,j].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[4]++;
			}

			for(int i = c.I + 0, j = c.J + 0; i < 8 && j < 8; i++, j++)
			{
				if( _mainField[i,j] != null && _mainField[i,j].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[5]++;
			}

			for(int i = c.I - 0, j = c.J + 0; i >= 0 && j < 8; i--, j++)
			{
				if( _mainField[i,j] != null && _mainField[i,j].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[6]++;
			}

			for(int i = c.I - 0, j = c.J - 0; i >= 0 && j >= 0; i--, j--)
			{
				if( _mainField[i,j] != null && _mainField[i,j].Type == ItemType.Coral )
				{
					break;
				}

				maxSize[7]++;
			}
		}

		/// <summary>
		/// Turns one random plain, simple fish into the given super type. At least one must exist:
		/// with none, Random.Range(0, 0) returns 0 and indexing the empty list throws.
		/// </summary>
		public void UpdateRandomFish(FigureType newSuperType)
		{
			List<Fish> candidates = new List<Fish>(64);

			for (int i = 0; i < 8; ++i)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (IsClearFish(new ItemCoords(i, j)) && (_mainField[i, j] as Fish).GetSuperType() == FigureType.Simple)
					{
						candidates.Add(_mainField[i, j] as Fish);

					}
				}
			}

			var candidate = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			candidate.ChangeSuperType(newSuperType, true, true);
		}
}
