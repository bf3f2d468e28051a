/*
 * Runs the level-won window. Init sets the header, selects the mode just played and works out the
 * star count. Unless a mode tutorial takes over, it plays the star and new-mode animations, and it
 * always sends a win event to analytics. The three mode buttons switch the displayed mode through
 * ChangeCurrentLevelType, which shows Next, Replay and Share for the mode just played and a Play
 * button for any other. The closing buttons close the window and pass a VictoryWindowResult to the
 * callback set by AddCallback. Sharing posts through the social worker, and its finish event moves
 * the indicator only for the post this window sent.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class WinLevelWindow : BaseLevelWindow, IShareReciever
{
	#region publVar

	public tk2dUIItem NextButton;
	public tk2dUIItem ReplayButton;
	public tk2dUIItem ShareButton;
	public tk2dUIItem FirstButton;
	public tk2dUIItem SecondButton;
	public tk2dUIItem ThirdButton;

	#endregion

	#region privVar

	/// <summary>
	/// Set by Init. The close and next handlers read its new-level and new-season flags, so Init
	/// must run before those buttons are used.
	/// </summary>
	private EndBattleResult _result;
	private bool _isInputLocked = false;
	private bool _isStarAnimationRunning = false;
	public GameObject[] Stars;
	private int _finishedStars = 0;
	private int _starsToAnimate = 0;
    private Action _onStarsAnimationFinished;
    private Action _onSingleStarFinished;
	public TextMeshController NewModeTextMesh;
	public GameObject NewModeGroup;
	private Action<VictoryWindowResult> _callback;
	private BaseModeTutorialController _modeTutorial;
  public GameObject ShareIndicationGroup;
  public ShareIndication Indication;
  public GameObject SuccessIndication;
  /// <summary>
  /// Taken from AppController when the window is enabled. Its OnPostFinished event is subscribed
  /// while the window is enabled.
  /// </summary>
  private SocialWorker _socialWorker;
    /// <summary>
    /// The last post this window sent. OnPostFinished compares against it by reference, so posts
    /// made elsewhere do not move the indicator.
    /// </summary>
    private PostWallData _postWallData;
  public WindowStarAnimationController StarsAnimation;
	/// <summary>
	/// The mode the buttons currently display. OnPlayButtonClick writes it back as the level
	/// version to play.
	/// </summary>
	private LevelType CurrentType;
	/// <summary>
	/// Compared with &gt;= by the jar and time buttons, so it relies on the declared order of
	/// LevelType values.
	/// </summary>
	private LevelType _openedLevelType;
	#endregion

	#region publFunctions

    public void Init(EndBattleResult result)
    {
		int season = AppController.GetInstance().currentSeason;
		int level = AppController.GetInstance().currentLevel;

		// The opened type decides which modes the buttons may choose.
		_openedLevelType = UserDataHolder.GetOpenedLevelType(season, level);
		_seashells = UserDataHolder.GetSeashellsForLevel(season, level);

		// The header shows a one-based position, so enumeration 6 is shown as "7".
		string currLevel = (AppController.GetInstance().GetCurrentLevelEnumeration() + 1).ToString();
		string headerText = string.Format(LangManager.GetText(LangElement.WinLevelWindowHeader), currLevel);
		HeaderText.Text = headerText;
		HeaderText.Commit();
		LevelType typeToSelect = AppController.GetInstance().currentLevelVersion;

		ChangeCurrentLevelType(typeToSelect);
		_result = result;
        int starCount = 0;
		// Normal and Bonus wins take their stars from this result, while the other modes show the
		// stars stored for the level.
		if (typeToSelect == LevelType.Normal || typeToSelect == LevelType.Bonus)
        {
            starCount = _result.levelWinData.Stars;
        }
        else
        {
            starCount = UserDataHolder.GetStarsForLevel(season, level);
        }

        RefreshGraphicsSocial(level, season, result.levelWinData.Points);

		_modeTutorial = FindObjectOfType(typeof(BaseModeTutorialController)) as BaseModeTutorialController;
		bool tutorExists = false;
		if (_modeTutorial != null)
		{
			// The out value is discarded. Only whether a tutorial takes over matters, and if it
			// does, no star or label animation runs.
			tutorExists = _modeTutorial.OnModeSelectionStart(season, level, out _);
		}

		if(!tutorExists)
      RunAnimations(starCount, result, typeToSelect);
      // Runs whether or not a tutorial took over, because only the RunAnimations call depends on
      // tutorExists.
      Indication.Init(this);

      SendWinLevelAnalytics(starCount, result);
    }

    private void SendWinLevelAnalytics(int stars, EndBattleResult endBattle)
    {
      AppController controller = AppController.GetInstance();
      AnalyticsEvent analyticsEvent = new AnalyticsEvent();
      analyticsEvent.event_name = "win game";
      analyticsEvent.event_category = "end game";
      analyticsEvent.screen = "level win";
      // The star label is set only for Normal mode, so other modes send no label.
      if (controller.currentLevelVersion == LevelType.Normal)
      {
        analyticsEvent.event_label = stars + " stars";
      }
      analyticsEvent.event_count = UserDataHolder.GetLevelAttempt(controller.currentSeason, controller.currentLevel, controller.currentLevelVersion);
      // Time mode reports the time used against the time limit. Every other mode reports moves
      // used against the move limit.
      if (controller.currentLevelVersion == LevelType.Time)
      {
        analyticsEvent.value2 = endBattle.levelWinData.UsedTime;
        analyticsEvent.value4 = endBattle.levelWinData.Terms.Time;
      }
      else
      {
        analyticsEvent.value2 = endBattle.levelWinData.UsedMoves;
        analyticsEvent.value4 = endBattle.levelWinData.Terms.Moves;
      }
      analyticsEvent.value3 = UserDataHolder.GetConchesForSeason(controller.currentSeason);
      // Packs both task counts into one number: task counts of 3 and 12 give 3 + 12*10000 =
      // 120003. The two parts stay separable only while Task1Number is below 10000.
      analyticsEvent.value6 = endBattle.levelWinData.Task1Number + endBattle.levelWinData.Task2Number*10000;

      controller.AnalyticsSender.SendEvent(analyticsEvent);
    }

	private void RunAnimations(int stars, EndBattleResult result, LevelType currentVersion)
	{
      // Non-Normal versions light their stars at once, while Normal plays the star group
      // animation. When the result unlocks a new mode, the new-mode label plays after the stars
      // and then ResetAnimationsState runs.
      if (currentVersion != LevelType.Normal)
      {
        if (result.NewMode == 0)
        {
          RefreshStarNow(stars);
        }
        else
        {
          RefreshStarNow(stars);
          RunLabelAnimation(ResetAnimationsState);
        }
      }
      else
      {
        if (result.NewMode == 0)
        {
          RunStarGroupAnimation(ResetAnimationsState,stars);
        }
        else
        {
          // Chains the label animation after the star animation, so the label appears only once
          // the stars finish.
          RunStarGroupAnimation(()=>
          {
            RunLabelAnimation(ResetAnimationsState);
          },stars);
          
        }
      }
   
	}

    public void AddCallback(Action<VictoryWindowResult> callback)
    {
		_callback = callback;
	}

  #endregion

	#region privFunctions

  private void FindSocialWorker()
  {
    if(_socialWorker==null)
      _socialWorker = AppController.GetInstance().SocialWorker;
  }
	#endregion

	#region evnHandlers

  protected override void OnEnable()
  {
    base.OnEnable();
    // The worker must be cached before the subscription below, because that line dereferences
    // _socialWorker.
    FindSocialWorker();
    FirstButton.OnClickUIItem += OnFirstButtonClick;
    SecondButton.OnClickUIItem += OnSecondButtonClick;
    ThirdButton.OnClickUIItem += OnThirdButtonClick;
    PlayButton.OnClickUIItem += OnPlayButtonClick;
    NextButton.OnClickUIItem += OnNextButtonClick;
    ReplayButton.OnClickUIItem += OnReplayButtonClick;
    ShareButton.OnClickUIItem += OnShareButtonPressed;
    _socialWorker.OnPostFinished += OnPostFinished;
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    FirstButton.OnClickUIItem -= OnFirstButtonClick;
    SecondButton.OnClickUIItem -= OnSecondButtonClick;
    ThirdButton.OnClickUIItem -= OnThirdButtonClick;
    PlayButton.OnClickUIItem -= OnPlayButtonClick;
    NextButton.OnClickUIItem -= OnNextButtonClick;
    ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    ShareButton.OnClickUIItem -= OnShareButtonPressed;
    _socialWorker.OnPostFinished -= OnPostFinished;
  }

  private void OnPostFinished(bool result, PostWallData data)
  {
    // Checking _postWallData for null first keeps reports from ignoring a window that has not
    // shared yet.
    if(_postWallData!=null && ReferenceEquals(data, _postWallData))
    {
      Indication.OnShareFinished(result);
    }
  }
  

	protected override void tk2dOnCloseButtonPressed(tk2dUIItem obj)
	{
		// Passes false as the third flag here, where the next button passes true. Both pass the
		// level and season flags from the stored result.
		MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, false, true);
		OnWindowClose();
        FireCallback(VictoryWindowResult.Close);
	}

	void OnPlayButtonClick(tk2dUIItem obj)
	{
		// The chosen mode is stored as the version to play before closing, so whoever handles
		// AnoterMode sees that mode.
		AppController.GetInstance().currentLevelVersion = CurrentType;
		OnWindowClose();
        FireCallback(VictoryWindowResult.AnoterMode);

		if (_modeTutorial != null)
		{
			_modeTutorial.OnPlayButtonPressed();
		}
	}

	void OnNextButtonClick(tk2dUIItem obj)
	{
		MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, true, true);
		OnWindowClose();
        FireCallback(VictoryWindowResult.Next);
	}

	void OnReplayButtonClick(tk2dUIItem obj)
	{
		OnWindowClose();
        FireCallback(VictoryWindowResult.Replay);
	}

	protected void ChangeCurrentLevelType(LevelType type)
	{
		CurrentType = type;
		// A type equal to the version just played counts as the finished level: Next and Replay
		// appear, Share only for Normal, and Play hides. Any other type offers only Play.
		if (type == AppController.GetInstance().currentLevelVersion)
		{
			NextButton.gameObject.SetActive(true);
			ReplayButton.gameObject.SetActive(true);

			if (type == LevelType.Normal)
			{
				ShareButton.gameObject.SetActive(true);
        ShareIndicationGroup.SetActive(true);
			}
			else
			{
				ShareButton.gameObject.SetActive(false);
        ShareIndicationGroup.SetActive(false);
			}

			PlayButton.gameObject.SetActive(false);
		}
		else
		{
			NextButton.gameObject.SetActive(false);
			ReplayButton.gameObject.SetActive(false);
			ShareButton.gameObject.SetActive(false);
      ShareIndicationGroup.SetActive(false);
			PlayButton.gameObject.SetActive(true);
		}
	}

    private void RunStarGroupAnimation(Action callback,int starsCount)
    {
      StarsAnimation.StartAnimation(starsCount,callback);
    }
  private void RefreshStarNow(int starIndex)
  {
    // Lights the first starIndex entries of Stars. A count above Stars.Length would index past the
    // array.
    for (int i = 0; i < starIndex; i++)
    {
      Stars[i].SetActive(true);
    }
  }
	private void RunLabelAnimation(Action callback)
	{
		NewModeGroup.SetActive(true);
		NewModeTextMesh.Text = LangManager.GetText(LangElement.WinLevelWindowNewMode);
		NewModeTextMesh.Commit();
		StartCoroutine(WaitLabelAnimation(callback));
	}

	IEnumerator WaitLabelAnimation(Action callback)
	{
		// The new-mode label stays visible for three seconds before it hides and the callback
		// runs.
		yield return new WaitForSeconds(3f);
		NewModeGroup.SetActive(false);
        callback();
	}

	void OnFirstButtonClick(tk2dUIItem obj)
	{
		ChangeCurrentLevelType(LevelType.Normal);
		if (_modeTutorial != null)
		{
			_modeTutorial.OnNormalModeSelected();
		}
	}

	void OnSecondButtonClick(tk2dUIItem obj)
	{
		// Jar is selected only if the opened type reaches it, yet the tutorial is told of the
		// choice either way.
		if (_openedLevelType >= LevelType.Jar)
		{
			ChangeCurrentLevelType(LevelType.Jar);
		}

		if (_modeTutorial != null)
		{
			_modeTutorial.OnJarModeSelected();
		}
	}

	void OnThirdButtonClick(tk2dUIItem obj)
	{
		// Same rule as the jar button: Time is selected only when the opened type reaches it, and
		// the tutorial is notified regardless.
		if (_openedLevelType >= LevelType.Time)
		{
			ChangeCurrentLevelType(LevelType.Time);
		}

		if (_modeTutorial != null)
		{
			_modeTutorial.OnTimeModeSelected();
		}
	}



	void Update()
	{
	}

  private void ResetAnimationsState()
	{
		_isInputLocked = true;
	}

  void OnShareButtonPressed(tk2dUIItem obj)
  {
    SocialWorker worker = AppController.GetInstance().SocialWorker;
    // Without network reachability the press does nothing.
    if (Application.internetReachability != NetworkReachability.NotReachable)
    {
      Share(worker);
    }
  }

  private void Share(SocialWorker worker)
  {
    Resources.UnloadUnusedAssets();
    int score = UserDataHolder.GetScoreForLevel(AppController.GetInstance().currentSeason,
      AppController.GetInstance().currentLevel);
    int level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
    string pattern = LangManager.GetText(LangElement.LevelWinPostMessagePattern);
    // The pattern receives the stored level score as {0} and the readable level number as {1}.
    string post = string.Format(pattern, score, level);
    string picture = PostWallPictures.GetLevelCompleteCommonPicture(worker.GetCurrentType());
    // Every network gets the same message text, but each gets its own link and picture.
    PostWallData data = new PostWallData(post,
                                          "https://apps.facebook.com/YOUR_APP_NAMESPACE/", picture);

    data.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAMESPACE/");
    data.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_NAME");
    data.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");

    data.MessageSet.Add(SocialNetworkType.Facebook, post);
    data.MessageSet.Add(SocialNetworkType.OK, post);
    data.MessageSet.Add(SocialNetworkType.VK, post);
    
    data.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.Facebook));
    data.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.OK));
    data.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.VK));

    data.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));
    worker.PostWall(data);
    Indication.StartShare();
    // Remembered so OnPostFinished can recognise the worker's report for this post.
    _postWallData = data;
    SendShareData();
  }

  private void SendShareData()
  {
    AppController appController = AppController.GetInstance();
    AnalyticsEvent analyticsEvent = new AnalyticsEvent();
    analyticsEvent.event_name = "boast of victory";
    analyticsEvent.event_category = "wall post";
    analyticsEvent.screen = "level win";
    // The current viral id is sent as event_count and then incremented, so each share reports the
    // next number.
    analyticsEvent.event_count = appController.AnalyticsSender.GetViralId();
    appController.AnalyticsSender.IncreaseViralId();
    appController.AnalyticsSender.SendEvent(analyticsEvent);
    
  }

  IEnumerator Test()
  {
    yield return new WaitForSeconds(3f);
    Indication.OnShareFinished(false);
  }

  private void FireCallback(VictoryWindowResult result)
  {
    // With no callback registered through AddCallback, the result is dropped.
    if (_callback != null)
    {
        _callback(result);
    }
  }

  /// <summary>
  /// IShareReciever hook that hides the success indicator once sharing ends.
  /// </summary>
  public void OnShareEnds()
  {
    SuccessIndication.SetActive(false);
  }
	#endregion
}
