/*
 * Shared base for the level start and level win windows. It keeps the level's season, level,
 * stars, score and seashells, and fills the header and task panel. It also drives a social
 * mini-top that shows friends' scores. Enabling wires the play button, level-type panel, social
 * worker and social panel events, and disabling unwires the same set. Social data arrives in two
 * steps: cached friend scores are drawn at once, then fresh scores are requested, either
 * immediately or after a running sync ends, and come back through OnFriendScoreRecieved.
 * Subclasses fill the fields first and override the play handler, the score lookup and the
 * analytics source.
 */
using Facebook.MiniJSON;
using UnityEngine;

public class BaseLevelWindow : WindowWithClose, ITestWindow
{
    public TextMeshController HeaderText;
    public tk2dUIItem PlayButton;
    [SerializeField] protected LevelWindowSocialPanel _socialPanel;
    protected int _season;
    protected int _level;
    protected int _seashells;
    protected int _stars;
    protected int _score;

    [SerializeField] protected SeashellPanel _seashellPanel;
    [SerializeField] protected LevelTypeSelectionPanel _levelTypePanel;
    [SerializeField] protected TaskPanelSpecial _taskPanel;
    [SerializeField] private LangElement _headerPattern;
    
    /// <summary>
    /// Found only by PrepareTutorial; while it is null, ReportTutorialPlayPressed does nothing.
    /// </summary>
    protected BaseModeTutorialController _tutorialsController;
    /// <summary>
    /// Play button depth saved before a tutorial moves the button, and written back when play is
    /// pressed.
    /// </summary>
    private float _preTutorialButtonZ;

    protected SocialWorker _socialWorker;
    /// <summary>
    /// Set when a friend-score request had to wait for a sync already in progress; OnSyncFinished
    /// clears it and then makes the request.
    /// </summary>
    private bool _waitSync;
    private FriendWindowData _friendData;

    /// <summary>
    /// Lets the first enable skip RefreshOnEnable, so the first fill comes from the subclass's own
    /// setup; every later enable reloads stars, score and social state.
    /// </summary>
    private bool _isFirstEnable = true;

    #region mono

    protected override void OnEnable()
    {
        base.OnEnable();
        // Must run before the social worker subscriptions below, which would otherwise hit a null
        // worker on the first enable.
        FindSocialWorker();
        PlayButton.OnClickUIItem += tk2dOnPlayButtonPressed;
        if (_levelTypePanel != null)
            _levelTypePanel.OnSelectionChange += OnLevelTypeChanged;

        _socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
        _socialWorker.OnSyncFinished += OnSyncFinished;

        _socialPanel.OnInvitePressed += OnInvitePressed;
        _socialPanel.OnLoginPressed += OnLoginPressed;

        if (!_isFirstEnable)
            RefreshOnEnable();
        else
            _isFirstEnable = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PlayButton.OnClickUIItem -= tk2dOnPlayButtonPressed;
        if (_levelTypePanel != null)
            _levelTypePanel.OnSelectionChange -= OnLevelTypeChanged;

        _socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
        _socialWorker.OnSyncFinished -= OnSyncFinished;

        _socialPanel.OnInvitePressed -= OnInvitePressed;
        _socialPanel.OnLoginPressed -= OnLoginPressed;
    }

    #endregion

    #region social

    private void OnLoginPressed(SocialNetworkType obj)
    {
        _socialWorker.SimpleLogin(obj, false);
    }

    private void OnInvitePressed(bool fromBigButton)
    {
        SelectFriendSource analyticsSource = CalclulateAnalyticsData(fromBigButton);

        SelectFriendData lastSelectFriendData = new SelectFriendData(SelectFriend.WindowMode.Invite, analyticsSource);
        _friendData = FriendWindowData.GetDummy(lastSelectFriendData);
        _socialWorker.ShowFriendWindow(_friendData);
    }

    private void OnSyncFinished(bool success)
    {
        // A failed sync leaves the flag set, so the deferred request waits for the next successful
        // sync.
        if (_waitSync && success)
        {
            _waitSync = false;
            _socialWorker.GetFriendsScore(_season, _level);
        }
    }

    #endregion

    private void OnLevelTypeChanged(LevelTypeSelectionPanel obj)
    {
        // Store the chosen variant globally first, because RefreshTaskPanel loads the level
        // through AppController and so reads it.
        AppController.GetInstance().currentLevelVersion = obj.GetSelected();
        RefreshTaskPanel(false);
    }

    protected void ScaleWindow()
    {
        // Uniform scale relative to the virtual height; at exactly 1 the transform is left as
        // authored.
        float scale = WindowsScaler.GetScale(Constants.VIRTUAL_HEIGHT);
        float ww = Screen.height/(float) Screen.width;
        if (scale != 1)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    protected void RefreshHeader()
    {
        // The localized pattern gets the readable number of the stored season and level as its
        // argument.
        HeaderText.Text = string.Format(LangManager.GetText(_headerPattern),
                                        AppController.GetInstance().GetReadableLevelNubmer(_season, _level));
        HeaderText.Commit();
    }

    protected bool PrepareTutorial()
    {
        // Searches the scene for a tutorial controller. When one exists and accepts this season
        // and level, the play button is pushed to the depth it returns, and the old depth is kept
        // for ReportTutorialPlayPressed.
        _tutorialsController = FindObjectOfType(typeof (BaseModeTutorialController)) as BaseModeTutorialController;
        if (_tutorialsController != null)
        {
            float z;
            bool result = _tutorialsController.OnModeSelectionStart(_season, _level, out z);
            if (result)
            {
                _preTutorialButtonZ = PlayButton.transform.position.z;
                PlayButton.transform.position = new Vector3()
                    {
                        x = PlayButton.transform.position.x,
                        y = PlayButton.transform.position.y,
                        z = z
                    };
            }
            return result;
        }
        return false;
    }

    protected void ReportTutorialPlayPressed()
    {
        if (_tutorialsController != null)
        {
            _tutorialsController.OnPlayButtonPressed();
            // Puts the button back at the depth saved by PrepareTutorial, keeping x and y.
            PlayButton.transform.position = new Vector3()
            {
                x = PlayButton.transform.position.x,
                y = PlayButton.transform.position.y,
                z = _preTutorialButtonZ
            };
        }
    }

    protected void RefreshTaskPanel(bool allComplete)
    {
        // Loads the level for AppController's current season, level and variant, so the task shown
        // follows the global selection rather than _season and _level.
        _taskPanel.Init(AppController.GetInstance().LoadCurrentLevel().Task, allComplete);
    }

    protected virtual void RefreshStarsAndScore()
    {
        _score = UserDataHolder.GetScoreForLevel(_season, _level);
        _stars = UserDataHolder.GetStarsForLevel(_season, _level);
    }

    protected virtual void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        ReportTutorialPlayPressed();
    }

    protected virtual void RefreshOnEnable()
    {
        RefreshStarsAndScore();
        RefreshGraphicsSocial(_level, _season, _score);
    }

    #region social

    protected virtual void OnFriendScoreRecieved(FriendsLevelScore result)
    {
        if (result != null)
        {
            int season = AppController.GetInstance().currentSeason;
            int level = AppController.GetInstance().currentLevel;
            // Results are matched against AppController's current level, so replies for any other
            // level are dropped.
            if (season == result.Season && level == result.Level)
            {
                RefreshMiniTop(result, _score);
            }
        }
    }

    /// <summary>
    /// Parameter order is level, then season. Draws cached friend scores, or the invite panel when
    /// none are cached, then asks for fresh scores; if a sync is running, the request is deferred
    /// through _waitSync. Players never logged in get the offline panel and no request.
    /// </summary>
    protected void RefreshGraphicsSocial(int level, int season, int score = -1)
    {
        if (_socialWorker.WasLoginedBefore())
        {
            FriendsLevelScore localResult = _socialWorker.GetCachedFriendsScore(season, level);
            if (localResult != null)
            {
                RefreshMiniTop(localResult, score);
            }
            else
            {
                ShowSocialInviteMode(score);
            }

            if (!_socialWorker.IsSyncStarted())
            {
                _socialWorker.GetFriendsScore(season, level);
            }
            else
            {
                _waitSync = true;
            }
        }
        else
        {
            ShowSocialOfflineMode(score);
        }
    }

    private void RefreshMiniTop(FriendsLevelScore result, int score)
    {
        SocialProfile profile = null;
        // The player's own profile joins the list only with a positive score; for example, score 0
        // with no friends falls through to invite mode.
        if (score > 0)
            profile = _socialWorker.GetCurrentSocialProfile();

        if (result.Friends.Count > 0 || profile != null)
        {
            _socialPanel.RefreshPanel(LevelWindowSocialMode.Online, result.Friends, profile, score);
        }
        else
        {
            ShowSocialInviteMode(score);
        }
    }

    private void ShowSocialInviteMode(int score)
    {
        _socialPanel.RefreshPanel(LevelWindowSocialMode.Invite, null, null, score);
    }

    private void ShowSocialOfflineMode(int score)
    {
        // Lets the offline panel tell apart a player who has never logged in.
        bool firstSocialTime = _socialWorker.NeverLoginedBefore();
        _socialPanel.RefreshPanel(LevelWindowSocialMode.Offline, null, null, score, firstSocialTime);
    }

    protected virtual SelectFriendSource CalclulateAnalyticsData(bool isBig)
    {
        // Default source; subclasses override it to tell the large invite button from the small
        // one.
        return SelectFriendSource.Unknown;
    }

    #endregion

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    #region test

    public virtual void PrepareTest(params object[] args)
    {
    }

    #endregion
}
