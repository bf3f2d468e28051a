using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's root: the one object of the boot scene, kept across scene loads. It owns the
/// services that live as long as the program (windows, analytics, social, payments, happy hour,
/// lives), starts them in order, loads the scenes behind a loading screen and holds the level
/// being played.
/// </summary>
public class AppController : MonoBehaviour
{
    private const string FIRST_SCENE = "menu";
    private const string GAME_SCENE = "game";

    private static AppController _instance;

    [SerializeField] private WindowsController _windowsController;
    [SerializeField] private AnalyticsSender _analyticsSender;
    [SerializeField] private SocialWorker _socialWorker;
    [SerializeField] private PaymentController _paymentController;
    [SerializeField] private HappyHourController _happyHourController;
    [SerializeField] private FBAnalyticsController _fbAnalyticsController;
    // Held so that the lives live with the program; its Awake sets LivesController.Instance.
    [SerializeField] private LivesController _livesController;
    [SerializeField] private OfferWallLoader _offerWallLoader;
    [SerializeField] private GameObject _loadingScreen;
    [SerializeField] private GameObject _loadingBackground;

    private SpecialSeasonChecker _specialSeasonChecker;
    private GameCenterInitailzer _gameCenterInitailzer;
    private DeviceMemoryAnalyticsController _deviceMemoryAnalyticsController;
    private float _timersTime;

    public int currentSeason;
    public int currentLevel;
    public LevelType currentLevelVersion;
    public SpecialSeasonMode SpecialMode;
    public bool isBonusContext;

    /// <summary>
    /// Raised when the application comes back from the background, after the saved data has
    /// refreshed its timers.
    /// </summary>
    public event Action OnApplicationUnpaused;

    public WindowsController WindowsController { get { return _windowsController; } }

    public AnalyticsSender AnalyticsSender { get { return _analyticsSender; } }

    public SocialWorker SocialWorker { get { return _socialWorker; } }

    public PaymentController PaymentController { get { return _paymentController; } }

    public HappyHourController HappyHourController { get { return _happyHourController; } }

    public OfferWallLoader OfferWallLoader { get { return _offerWallLoader; } }

    public SpecialSeasonChecker SpecialSeasonChecker { get { return _specialSeasonChecker; } }

    public GameCenterInitailzer GameCenterInitailzer { get { return _gameCenterInitailzer; } }

    /// <summary>
    /// Levels started in this run of the program.
    /// </summary>
    public int GameStartsCount { get; private set; }

    public static AppController GetInstance()
    {
        return _instance;
    }

    public static AnalyticsSender GetAnalyticsSender()
    {
        return _instance.AnalyticsSender;
    }

    /// <summary>
    /// Hands the message to the mail program; here the mail stand-in prints it.
    /// </summary>
    public static void SendEmail(string address, string subject, string body)
    {
        Debug.Log("E-mail to " + address + "\nSubject: " + subject + "\n" + body);
    }

    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The services' own Awake has run by now. The order follows what each one needs: the options
    /// and the save first (texts and sounds read them), analytics before any event is sent, the
    /// offer tables before the purchases read them, SocialWorker and GameCenterInitailzer before
    /// FBAnalyticsController subscribes to them.
    /// </summary>
    private void Start()
    {
        UserDataHolder.LoadOptions();
        UserDataHolder.LoadUserData();
        _analyticsSender.Init();
        OfferUserDataHolder.Init();
        SpecialSeasonOfferDataHolder.Init();
        PostWallPictures.Init();
        _specialSeasonChecker = new SpecialSeasonChecker();
        _socialWorker.Init();
        _gameCenterInitailzer = new GameCenterInitailzer();
        _fbAnalyticsController.Initialize();
        _happyHourController.Initialize();
        _gameCenterInitailzer.Authenticate();
        _deviceMemoryAnalyticsController = new DeviceMemoryAnalyticsController();
        _deviceMemoryAnalyticsController.SendMemoryEvent(MemoryAnalyticsSendReason.Appstart);

        LoadSceneAsync(FIRST_SCENE);
    }

    /// <summary>
    /// Once a second: the offer timer of the saved data.
    /// </summary>
    private void Update()
    {
        _timersTime += Time.deltaTime;
        if (_timersTime >= 1f)
        {
            _timersTime -= 1f;
            UserDataHolder.IncreaseTimers();
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            UserDataHolder.RefreshDataAfterUnpause();
            if (OnApplicationUnpaused != null)
            {
                OnApplicationUnpaused();
            }
        }
    }

    #region Scenes

    /// <summary>
    /// Shows the loading screen and loads the scene; the new scene hides the loading screen when
    /// it is ready (SetActiveLoading(false)).
    /// </summary>
    public void LoadSceneAsync(string scene)
    {
        SetActiveLoading(true);
        StartCoroutine(LoadScene(scene));
    }

    private IEnumerator LoadScene(string scene)
    {
        yield return SceneManager.LoadSceneAsync(scene);
        _windowsController.OnSceneChanged();
        _deviceMemoryAnalyticsController.SendMemoryEvent(MemoryAnalyticsSendReason.SceneLoaded);
    }

    public void SetActiveLoading(bool visible)
    {
        _loadingScreen.SetActive(visible);
    }

    /// <summary>
    /// Puts the loading screen at the scene's point (its camera centre).
    /// </summary>
    public void SetBackgroundLoadingPoint(Transform point, bool backgroundVisible)
    {
        _loadingScreen.transform.position = point.position;
        _loadingBackground.SetActive(backgroundVisible);
    }

    public void OpenMapWithSeason(int season)
    {
        UserDataHolder.PreviousSeason = season;
        LoadSceneAsync("map");
    }

    #endregion

    #region Level

    /// <summary>
    /// Takes a life (UserDataHolder.StartBattle) and opens the playing field for the current level.
    /// </summary>
    public void StartBattle()
    {
        UserDataHolder.StartBattle();
        GameStartsCount++;
        LoadSceneAsync(GAME_SCENE);
    }

    /// <summary>
    /// The level data of currentSeason/currentLevel in its currentLevelVersion; in a special mode, of
    /// the special season's own levels.
    /// </summary>
    public LevelFieldData LoadCurrentLevel()
    {
        string season = SpecialMode == SpecialSeasonMode.None ? currentSeason.ToString() : Constants.SPECIAL_SEASON_MODE.Value;
        return LevelFieldData.Load(season, currentLevel, currentLevelVersion);
    }

    /// <summary>
    /// The level number shown to the player, from 1. Example: season 2, level 5 is level 86.
    /// </summary>
    public int GetReadableLevelNubmer(int season, int level)
    {
        return season * Constants.MAX_LEVEL_IN_SEASON + level + 1;
    }

    public int GetCurrentReadableLevelNubmer()
    {
        return GetReadableLevelNubmer(currentSeason, currentLevel);
    }

    /// <summary>
    /// The current level counted from 0 over all seasons.
    /// </summary>
    public int GetCurrentLevelEnumeration()
    {
        return currentSeason * Constants.MAX_LEVEL_IN_SEASON + currentLevel;
    }

    #endregion

    /// <summary>
    /// The player chose another language. The texts follow LangManager.OnLanguageChanged; the
    /// saved options are written by the caller; here the change is only logged.
    /// </summary>
    public void ReportLocalizationChange()
    {
        Debug.Log("Language changed to " + LangManager.CurrentLanguage);
    }
}
