/*
 * Tracks one level's goal counters, score, and remaining moves or seconds, and decides when the
 * level is won or lost. Init copies the task's goal counts into a working copy and sets up the
 * counters. Field code then calls the Report…Destroyed methods; each lowers the matching counter,
 * adds points, flies a particle to the task panel, checks for a win and redraws score and shells.
 * ReportStepStarted spends a move and ReportStepFinished ends it: it either finishes a won level
 * or checks whether moves ran out, and on timed levels it starts the one-second countdown. Running
 * out opens the end-moves window, which either adds moves or time or leads to the lose window; a
 * win runs through FinalLevel and EndLevel, which record results and send analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// Init looks up TaskPanelController with GetComponent, so that component must sit on the same
/// object.
/// </summary>
[RequireComponent(typeof(TaskPanelController))]
public class TaskController : MonoBehaviour
{
    /// <summary>
    /// Same value as GetCurrentScore: every point added by the report methods and
    /// ReportStarDeleted.
    /// </summary>
    public int Points
    {
        get { return _points; }
    } 


    /// <summary>
    /// Raised only from CalculateTask, at most once per level, because _isWin is set before the
    /// event fires; the win buttons set _isWin without raising it.
    /// </summary>
    public event Action OnLevelWin;
    /// <summary>
    /// Raised from ShowLooseWindow before the lose sound and result window.
    /// </summary>
    public event Action OnLevelLoose;
    /// <summary>
    /// Original task; its counts stay as the targets, and EndLevel and the analytics compare them
    /// with the working copy.
    /// </summary>
    private TaskData _currentTask;
    /// <summary>
    /// Working copy of the goal counts that the report methods decrement; a goal is done when its
    /// value reaches zero.
    /// </summary>
    private TaskData _taskValues;
    /// <summary>
    /// Seconds left on a timed level; it is a float but only ever changes by whole seconds or set
    /// values.
    /// </summary>
    private float _time;
    /// <summary>
    /// Moves left: the level's moves plus the everyday gift moves at Init, lowered by
    /// ReportStepStarted and raised by bought or free moves.
    /// </summary>
    private int _steps;
    /// <summary>
    /// When false, moves are never spent, and ReportStepFinished starts the countdown instead of
    /// checking for zero moves.
    /// </summary>
    private bool _isHasSteps;
    private int _points;
    private bool firstLoose = true;
    /// <summary>
    /// Counts only moves actually spent in ReportStepStarted, so it can differ from Terms.Moves
    /// minus _steps once extra moves are added.
    /// </summary>
    public int UsedSteps;
    public int UsedTime;
    /// <summary>
    /// Copy of the moves left at win time that ReportStarEmmited counts down on screen while stars
    /// are emitted.
    /// </summary>
    private int _fakeSteps;

    public TextMesh StepsText;
    public TextMesh PointsText;
    public FieldController FieldController;
    public TextMeshController StepsLabel;
    public FieldWindowsHelper WindowsHelper;

    public tk2dUIItem LooseButton;
    public tk2dUIItem WinButton;

    private bool _isWin;
    private bool _isLoose;
    private bool _isTimerStarted;

    public Transform[] Stars;
    public tk2dSprite[] StarsSprites;
    public TaskStarEmmiter Emmiter;
    public Transform FieldTaskGUIPoint;

    public TaskParticlesController ParticlesController;

    private int _openedModeInfo;

    /// <summary>
    /// Filled asynchronously by OnFriendScoreRecieved after Init requests friend scores; EndLevel
    /// reads it to decide the champion flag.
    /// </summary>
    private SocialWorker _socialWorker;
    private List<FriendProgress> _friendScore;

    /// <summary>
    /// FindSocialWorker must run before the subscription below, since the event is reached through
    /// _socialWorker.
    /// </summary>
    private void OnEnable()
    {
        FindSocialWorker();
        LooseButton.OnClickUIItem += LooseButton_OnClickUIItem;
        WinButton.OnClickUIItem += WinButton_OnClickUIItem;
      
        _socialWorker.OnFriendScoreRecieved += this.OnFriendScoreRecieved;
    }

    /// <summary>
    /// Replaces the list instead of merging it, so only the latest response is used for the
    /// champion check.
    /// </summary>
    private void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        _friendScore = score.Friends;
    }

    private void OnDisable()
    {
        LooseButton.OnClickUIItem -= LooseButton_OnClickUIItem;
        WinButton.OnClickUIItem -= WinButton_OnClickUIItem;
        _socialWorker.OnFriendScoreRecieved -= this.OnFriendScoreRecieved;
    }

    /// <summary>
    /// Cached lazily because both OnEnable and Init need it, and either may run first.
    /// </summary>
    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    /// <summary>
    /// Forces the out-of-moves or out-of-time state. On a timed level, _time is set to 1 rather
    /// than 0. ReportStepFinished then starts the countdown if it isn't running, and the countdown
    /// takes the last second before calling TryLoose. On a moves level, zero moves make
    /// ReportStepFinished call TryLoose at once.
    /// </summary>
    private void LooseButton_OnClickUIItem(tk2dUIItem obj)
    { 
        // Presses are ignored while the field has locked input, so this can't fire in the middle
        // of a cascade.
        if (FieldController.GetInputLockedState())
        {
            return;
        }

        if (_currentTask.Terms.Time > 0)
        {
            _time = 1;
            RefreshTimeText();
        }
        else
        {
            _steps = 0;
            RefreshStepsText();
        }
        ReportStepFinished();
    }

    /// <summary>
    /// Setting _isWin before FinalLevel makes repeated presses and any later CalculateTask return
    /// early; OnLevelWin is not raised on this path.
    /// </summary>
    private void WinButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (FieldController.GetInputLockedState())
        {
            return;
        }

        if (_isWin)
        {
            return;
        }
        _isWin = true;
        FinalLevel();
    }

    /// <summary>
    /// Must run before any report method, since all of them read _currentTask, _taskValues and
    /// _taskPanelController.
    /// </summary>
    public void Init(TaskData task, float scale)
    {
        _currentTask = task;
        // The working copy is decremented while _currentTask keeps the targets, so the two must
        // stay separate objects.
        _taskValues = task.CloneTaskItems();
        // Gift moves are added on top of the level's moves; for example, 20 moves with 3 gift
        // moves gives 23. They are added on timed levels too.
        _steps = _currentTask.Terms.Moves + UserDataHolder.ConsumeEverydayGiftMoves();
        _time = _currentTask.Terms.Time;
        _isHasSteps = _currentTask.Terms.IsHasMoves;
        // A positive time limit makes the shared counter text and label show seconds; otherwise
        // they show turns.
        if (_time > 0)
        {
            RefreshTimeText();
            StepsLabel.Text = LangManager.GetText(LangElement.Time);
            StepsLabel.ChangeFont(LangManager.GetCurrentFont());
            StepsLabel.Commit();
        }
        else
        {
            RefreshStepsText();
            StepsLabel.Text = LangManager.GetText(LangElement.Turns);
            StepsLabel.ChangeFont(LangManager.GetCurrentFont());
            StepsLabel.Commit();
        }
        // Fetched before DetectTask because DetectTask and every particle target lookup use it.
        _taskPanelController = GetComponent<TaskPanelController>();
        DetectTask();

        // Fixed count passed to the particle controller together with the field scale.
        int quantity = 64;

        ParticlesController.Init(quantity, scale);

        firstLoose = true;
        

        // Reset before the request so a response for an earlier level can't linger; if no response
        // arrives, the champion check sees an empty list.
        _friendScore = new List<FriendProgress>();
        FindSocialWorker();
        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;

        _socialWorker.GetFriendsScore(season, level);
         
            // _points is not reset here, so this shows whatever the component already holds.
            PointsText.text = _points.ToString();

		_wc = AppController.GetInstance().WindowsController;

        _achievementsHelper = new GameAchievementsHelper();
        _achievementsHelper.ReportLevelStart();
       
        // The send loop runs as a coroutine on this component for as long as it stays active.
        StartCoroutine(_achievementsHelper.SendItemsLoop());
    }

    /// <summary>
    /// False for Jar and Time levels; on those, FinalLevel skips the leftover-move star emission.
    /// </summary>
    private bool IsCountStars()
    {
        return (!(AppController.GetInstance().currentLevelVersion == LevelType.Jar || AppController.GetInstance().currentLevelVersion == LevelType.Time));
    }

    private void DetectTask()
    {
        _taskPanelController.Init(_currentTask);

    }

    /// <summary>
    /// Ticks once a second until the level is won or lost. While time remains, each tick takes one
    /// second off. At zero, each tick calls TryLoose unless the end-moves window is open. For
    /// example, with 3 seconds the ticks at 1, 2 and 3 s reach 0 and the tick at 4 s starts the
    /// loss flow.
    /// </summary>
    private IEnumerator  CountSeconds()
    {
        while (!_isWin && !_isLoose)
        {
            yield return new WaitForSeconds(1);
            // With infinity mode on, the clock stays frozen and never reaches the loss branch
            // through decrements.
            if (_time > 0 && !_isInfinityMode)
            {
                _time--;
                UsedTime++;
            }
            else if(!_isWin && !_isBuyTimeWindowShowed)
            {
                TryLoose(false);
            }
            RefreshTimeText();
        }
    }

    /// <summary>
    /// Counts one destroyed fish against the goals and adds its points.
    /// </summary>
    public void ReportFishDestroyed(Fish item)
    {
        // An echinus scores only through the package and star goals (1000 each), gets no base
        // score, and is not reported to achievements; for example, one on a star inside a package
        // with both goals open gives 2000.
        if (item.IsEchinus())
        {
            int echinusScore = 0;
            if (_currentTask.HasTaskItem(TaskType.package) && item.IsInPackage() && _taskValues.Tasks[TaskType.package] > 0)
            {
                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.package] -= 1;
                }

                echinusScore += 1000;
                ParticlesController.EmmitParticle(item.Coords, TaskType.package, _taskPanelController.GetTargetPos(TaskType.package), DicreaseDispalyedNumber);
            }
            if (_currentTask.HasTaskItem(TaskType.star) && item.IsOnStar() && (_taskValues.Tasks[TaskType.star] > 0))
            {
                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.star] -= 1;
                }

                echinusScore += 1000;
                ParticlesController.EmmitParticle(item.Coords, TaskType.star, _taskPanelController.GetTargetPos(TaskType.star), DicreaseDispalyedNumber);
            }

            if ((echinusScore > 0) && (_isCanPlayScoreSound))
            {
                SoundManager.PlaySound(SoundType.Score);
                _isCanPlayScoreSound = false;
                StartCoroutine(WaitScoreSound());
            }
            _points += echinusScore;

            CalculateTask();
            UpdateScoreNStars();
            return;
        }


        _achievementsHelper.OnTileDestroyed(item.Type);

        // Every ordinary fish gives 100. Matching an open colour goal raises this to 500, and an
        // open package or star goal adds 1000 each; for example, a red fish in a package with the
        // red and package goals open gives 1500.
        int score = 100;
        // Fish colours map to colour goals; any other item type maps to anyColor.
        TaskType type = GetTaskTypeFromItemColor(item.Type);
        // The anyColor goal is checked separately from the colour goal, so one fish can lower both
        // counters.
        if ((_currentTask.HasTaskItem(TaskType.anyColor)) && (_taskValues.Tasks[TaskType.anyColor] > 0))
        {
            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.anyColor] -= 1;
            }
            // A simple fish updates the panel when its particle lands; a special figure updates
            // the panel immediately.
            if (item.GetSuperType() == FigureType.Simple)
            {
                ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(TaskType.anyColor), DicreaseDisplayNumberAnyColor);
            }
            else
            {
                DicreaseDisplayNumberAnyColor(type);
            }
        }
        if ((_currentTask.HasTaskItem(type)) && (_taskValues.Tasks[type] > 0))
        {

            score = 500;
            if (!_isInfinityMode)
            {
                _taskValues.Tasks[type] -= 1;
            }
        
            if (item.GetSuperType() == FigureType.Simple)
            {
                ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
            }
            else
            {
                DicreaseDispalyedNumber(type);
            }
        }
        if (_currentTask.HasTaskItem(TaskType.package) && item.IsInPackage() && _taskValues.Tasks[TaskType.package] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.package] -= 1;
            }
        
            score += 1000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.package, _taskPanelController.GetTargetPos(TaskType.package), DicreaseDispalyedNumber);
        }
        if (_currentTask.HasTaskItem(TaskType.star) && item.IsOnStar() && (_taskValues.Tasks[TaskType.star] > 0))
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.star] -= 1;
            }
        
            score += 1000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.star, _taskPanelController.GetTargetPos(TaskType.star), DicreaseDispalyedNumber);
        }
      

        // score is at least 100 on this path, so only the 0.3 s cooldown limits the sound.
        if ((score > 0) && (_isCanPlayScoreSound))
        {
            SoundManager.PlaySound(SoundType.Score);
            _isCanPlayScoreSound = false;
            StartCoroutine(WaitScoreSound());
        }
        _points += score;

        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Clears the sound gate after 0.3 s, so a burst of destroys plays one score sound instead of
    /// one per item.
    /// </summary>
    private IEnumerator WaitScoreSound()
    {
        yield return new WaitForSeconds(0.3f);
        _isCanPlayScoreSound = true;
    }

    /// <summary>
    /// Boots, bottles, wheels and anchors give 5000 each while their goal is open. The win check
    /// and shell refresh run even when the item matched no goal.
    /// </summary>
    public void ReportBootDestroyed(Boot item)
    {
        

        if (_currentTask.HasTaskItem(TaskType.boot) && _taskValues.Tasks[TaskType.boot] > 0)
        {
            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.boot] -= 1;
            }
            _points += 5000;
            
            ParticlesController.EmmitParticle(item.Coords, TaskType.boot, _taskPanelController.GetTargetPos(TaskType.boot), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Returns true whenever the task has a crab goal, even if that goal is already at zero; points
    /// (25000) and the counter change only while it is above zero.
    /// </summary>
    public bool ReportCrabDestroyed(Crab crab)
    {
        bool needExplode = false;
        if (_currentTask.HasTaskItem(TaskType.crab))
        {

            if (_taskValues.Tasks[TaskType.crab] > 0)
            {
                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.crab] -= 1;
                }
                _points += 25000;
                ParticlesController.EmmitParticle(crab.Coords, TaskType.crab, _taskPanelController.GetTargetPos(TaskType.crab), DicreaseDispalyedNumber);
        
                
            }
            needExplode = true;

        }
        CalculateTask();
        UpdateScoreNStars();

        return needExplode;
    }

    public void ReportEelDestroyed(Eel eel)
    {

        TaskType type = TaskType.none;
        int score = 0;
        
        // An eel of level 1 counts as a plain eel worth 3000; any other level counts as a royal
        // eel worth 4000.
        if (eel.EelLevel == 1)
        {
            type = TaskType.eel;
            score = 3000;
        }
        else
        {
            type = TaskType.eel_royal;
            score = 4000;
        }

        if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
        {
            if (!_isInfinityMode)
            {
                _taskValues.Tasks[type] -= 1;
            }
            _points += score;
            ParticlesController.EmmitParticle(eel.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    public void ReportBottleDestroyed(Bottle item)
    {


        if (_currentTask.HasTaskItem(TaskType.bottle) && _taskValues.Tasks[TaskType.bottle] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.bottle] -= 1;
            }
            
            _points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.bottle, _taskPanelController.GetTargetPos(TaskType.bottle), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    public void ReportWheelDestroyed(Wheel item)
    {
        

        if (_currentTask.HasTaskItem(TaskType.wheel) && _taskValues.Tasks[TaskType.wheel] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.wheel] -= 1;
            }

            _points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.wheel, _taskPanelController.GetTargetPos(TaskType.wheel), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    public void ReportAnchorDestroyed(FieldAnchor item)
    {
        if (_currentTask.HasTaskItem(TaskType.anchor) && _taskValues.Tasks[TaskType.anchor] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.anchor] -= 1;
            }

            _points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.anchor, _taskPanelController.GetTargetPos(TaskType.anchor), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Jars give 1000 per open jar goal.
    /// </summary>
    public void ReportJarDestroyed(Jar item)
    {



        if (_currentTask.HasTaskItem(TaskType.jar) && _taskValues.Tasks[TaskType.jar] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[TaskType.jar] -= 1;
            }
            _points += 1000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.jar, _taskPanelController.GetTargetPos(TaskType.jar), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// The particle flies whenever the task has a turtle goal, even after the counter reached zero;
    /// the 5000 points come only while the counter is above zero.
    /// </summary>
    public void ReportTurtleDestroyed(Turtle item)
    {

        if (_currentTask.HasTaskItem(TaskType.turtle))
        {

            ParticlesController.EmmitParticle(item.Coords, TaskType.turtle, _taskPanelController.GetTargetPos(TaskType.turtle), DicreaseDispalyedNumber);

            if (_taskValues.Tasks[TaskType.turtle] > 0)
            {
                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.turtle] -= 1;
                }

                _points += 5000;
                
            }
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Same pattern as the turtle: a particle for any boss-goal level, and 25000 points and a
    /// decrement only while the goal is open.
    /// </summary>
    public void ReportBossDestoyed(BaseBoss boss)
    {

        if (_currentTask.HasTaskItem(TaskType.bossSpecial))
        {

            ParticlesController.EmmitParticle(boss.Coords, TaskType.bossSpecial, _taskPanelController.GetTargetPos(TaskType.bossSpecial), DicreaseDispalyedNumber);

            if (_taskValues.Tasks[TaskType.bossSpecial] > 0)
            {
                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.bossSpecial] -= 1;
                }

                _points += 25000;

            }
        }
        CalculateTask();
        UpdateScoreNStars();
    
    }

    /// <summary>
    /// The particle is emitted before the decrement, but the panel callback reads the counter when
    /// the particle lands, so it shows the lowered value.
    /// </summary>
    public void ReportSeaweedDestroyed(Fish item)
    {


        if (_currentTask.HasTaskItem(TaskType.seaweed))
        {

            if (_taskValues.Tasks[TaskType.seaweed] > 0)
            {

                ParticlesController.EmmitParticle(item.Coords, TaskType.seaweed, _taskPanelController.GetTargetPos(TaskType.seaweed), DicreaseDispalyedNumber);


                if (!_isInfinityMode)
                {
                    _taskValues.Tasks[TaskType.seaweed] -= 1;
                }
                
                // Marks the goal as done once it reaches zero, so ReportSeaweedGenerated stops
                // raising it again.
                if (_taskValues.Tasks[TaskType.seaweed] == 0)
                {
                    _isSeaweedTaskCompleted = true;
                }



                _points += 500;
            }
        }
        CalculateTask();
        UpdateScoreNStars();
    }
    /// <summary>
    /// Newly grown seaweed raises the remaining count and refreshes the panel at once, until the
    /// goal has been completed once.
    /// </summary>
    public void ReportSeaweedGenerated()
    {
        if (_isSeaweedTaskCompleted)
        {
            return;
        }
        if (_taskValues.HasTaskItem(TaskType.seaweed))
        {
            _taskValues.Tasks[TaskType.seaweed]++;
            _taskPanelController.RefreshText(TaskType.seaweed, _taskValues.Tasks[TaskType.seaweed]);
           
        }
    }

    public int GetTaskCount(TaskType ttype)
    {
        return _taskValues.Tasks[ttype];
    }

    /// <summary>
    /// An echinus explosion skips the end-moves offer and loses the level immediately, unless it is
    /// already lost.
    /// </summary>
    public void ReportEchinusExplode()
    {
        if (!_isLoose)
        {
            
            TryLoose(true);
        }
    }

    public void ReportLifebuoyDestroyed(Lifebuoy item)
    {


        // Red is the fallback when the lifebuoy type matches neither case; each one counted gives
        // 500.
        var type = TaskType.lifebuoy_red;
        switch (item.GetLifebuoyType())
        {
            case LifebuoyType.Red:
                type = TaskType.lifebuoy_red;
                break;

            case LifebuoyType.Blue:
                type = TaskType.lifebuoy_blue;
                break;
        }

        if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[type] -= 1;
            }
            _points += 500;
            ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    public void ReportSeahorseDestroyed(Seahorse item)
    {
        TaskType type = TaskType.seahorse;

        if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[type] -= 1;
            }
            _points += 20000;
            ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Blue is the fallback colour. Petards give 2000 and update the panel directly, without a
    /// particle.
    /// </summary>
    public void ReportPetardDestroyed(Petard item)
    {
        TaskType type = TaskType.petard_blue;
        switch (item.Color)
        {
            case PetardColor.Red:
                type = TaskType.petard_red;
                break;

            case PetardColor.Green:
                type = TaskType.petard_green;
                break;

            case PetardColor.Blue:
                type = TaskType.petard_blue;
                break;

            case PetardColor.Yellow:
                type = TaskType.petard_yellow;
                break;

            case PetardColor.Purple:
                type = TaskType.petard_purple;
                break;

            case PetardColor.Orange:
                type = TaskType.petard_orange;
                break;

            case PetardColor.White:
                type = TaskType.petard_white;
                break;
        }

        if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
        {

            if (!_isInfinityMode)
            {
                _taskValues.Tasks[type] -= 1;
            }
            _points += 2000;
            DicreaseDispalyedNumber(type);
        }
        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// A shell is filled when the score has reached its threshold. For example, with Bronze 1000,
    /// Silver 3000 and Gold 5000, a score of 3500 fills the first two.
    /// </summary>
    private void UpdateScoreNStars()
    {
        PointsText.text = _points.ToString();

        string enableSprite = "seashell_top";
        string disableSprite = "seashell_top_empty";

        var enablePosition = new List<string>();
        StarsSprites[0].SetSprite(_points < _currentTask.Terms.Bronze ? disableSprite : enableSprite);
        StarsSprites[1].SetSprite(_points < _currentTask.Terms.Silver ? disableSprite : enableSprite);
        StarsSprites[2].SetSprite(_points < _currentTask.Terms.Gold ? disableSprite : enableSprite);
    }

    /// <summary>
    /// Wins only when every working counter is exactly zero. The move still finishes first:
    /// ReportStepFinished sees _isWin and calls FinalLevel.
    /// </summary>
    private void CalculateTask()
    {
        // Keeps OnLevelWin from firing a second time after later destroys in the same cascade.
        if (_isWin)
        {
            return;
        }

        bool win = true;
        string debug = String.Empty;
        foreach (KeyValuePair<TaskType, int> pair in _taskValues.Tasks)
        {
            if (pair.Value != 0)
            {
                win = false;
            }
        }


        if (win)
        {
            _isWin = true;
            FireOnWinLevelEvent();
        }
    }

    private void FireOnWinLevelEvent()
    {
        if (OnLevelWin != null)
        {
            OnLevelWin();
        }
    }

    /// <summary>
    /// On star-counting levels with moves left, the emitter runs once per leftover move with
    /// 1/_steps as its second argument (0.25 for 4 moves) and calls EndLevel when done. Otherwise
    /// EndLevel runs at once.
    /// </summary>
    private void FinalLevel()
    {
        if (IsCountStars() && _steps > 0)
        {
            _fakeSteps = _steps;
            Emmiter.StartEmmision(_steps, 1 / (float)_steps, EndLevel);
        }
        else
        {
            EndLevel();
        }

    }

    /// <summary>
    /// Builds the win record. Task numbers are target minus remaining, so they count collected
    /// items; for example, a target of 20 with 0 left records 20.
    /// </summary>
    private void EndLevel()
    {
        LevelType type = AppController.GetInstance().currentLevelVersion;
        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;
        LevelEndData data = new LevelEndData { IsWin = true, Type = type, Points = 1, Season = season, LevelNumber = level, Terms = _currentTask.Terms};
        data.Task1Number = GetTermTaskNumber(0) - GetTaskNumber(0);
        data.Task2Number = GetTermTaskNumber(1) - GetTaskNumber(1);
        data.Task3Number = GetTermTaskNumber(2) - GetTaskNumber(2);

        // Counts from the level's moves, so gift and bought moves shift it; for example, 20 level
        // moves with 5 left records 15.
        data.UsedMoves = _currentTask.Terms.Moves - _steps;
        data.UsedTime = _currentTask.Terms.Time - (int)_time;

        

        int stars = 0;
        switch (type)
        {
            case LevelType.Jar:
                data.Moves = _steps;
                break;
            // Time levels record the seconds left, never less than 1; for example, 0.4 left is
            // recorded as 1.
            case LevelType.Time:
                if (_time < 1)
                {
                    data.Time = 1;
                }
                else
                {
                    data.Time = (int)_time;
                }
               
                break;
            // Only Normal and Bonus levels record stars and the real score; other types keep the
            // initial Points value of 1.
            case LevelType.Normal:
            case LevelType.Bonus:
                if (_points >= _currentTask.Terms.Bronze)
                {
                    stars++;
                }
                if (_points >= _currentTask.Terms.Silver)
                {
                    stars++;
                }
                if (_points >= _currentTask.Terms.Gold)
                {
                    stars++;
                }

                data.Stars = stars;
                data.Points = _points;

                
                
                break;
        }

        if (type == LevelType.Normal)
        {
            OpenedLevelData openedLevel = UserDataHolder.GetOpenedLevel();
            // The level reached is reported only when this is the furthest opened level; season 2,
            // level 5 is sent as 2*40+5+1 = 86.
            if ((openedLevel.OpenedSeason == data.Season) && (openedLevel.OpenedLevel == data.LevelNumber))
            {
                FBAnalyticsController.Instance.SendAchievedLevel(data.Season * 40 + data.LevelNumber + 1);
            }
        }

        // The result is kept in a field and shared with analytics, achievements and the win
        // windows below.
        _endBattleResult = UserDataHolder.EndBattle(data);

		if(AppController.GetInstance().SpecialMode == SpecialSeasonMode.None)
		{
	        // Champion only on Normal levels outside special seasons, with at least one friend
	        // score, a score strictly above every friend, and at least 6000 points. For example,
	        // friends at 5000 and 7000 with a score of 7000 is not a champion.
	        bool isChampion = false;
	        if ((_friendScore != null) && (type == LevelType.Normal))
	        {
	            if(_friendScore.Count > 0)
	            {
	                isChampion = true;
	            }


	            foreach (FriendProgress score in _friendScore)
	            {
	                isChampion &= (_points > score.Score);
	            }
	          

	            if (_points < 6000)
	            {
	                isChampion = false;
	            }
	        }

	        _endBattleResult.IsChampion = isChampion;
		}

        if(AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
		{
			_endBattleResult.IsSpecialSeason = true;
		}


        SendWinLevelAnalytics(_endBattleResult.levelWinData.Stars, _endBattleResult);


        _achievementsHelper.EndBattle(_endBattleResult);

       
        
        WindowsHelper.StartWinWindowsSequence(_endBattleResult);

        SoundManager.PlaySound(SoundType.LevelWin);
    }


    /// <summary>
    /// Builds the "win game" event; move or time fields are used depending on whether the level is
    /// a Time level.
    /// </summary>
    private void SendWinLevelAnalytics(int stars, EndBattleResult endBattle)
    {
        var app = AppController.GetInstance();
        var ev = new AnalyticsEvent();
        ev.event_name = "win game";
        ev.event_category = "end game";
        ev.screen = "level win";
        ev.event_id = "2.6";


        if (app.currentLevelVersion == LevelType.Normal)
        {
            ev.event_label = stars + " stars";
        }

        ev.event_count = UserDataHolder.GetLevelAttempt(app.currentSeason, app.currentLevel, app.currentLevelVersion);
        

        if (app.currentLevelVersion == LevelType.Time)
        {
            ev.value2 = endBattle.levelWinData.UsedTime;
            ev.value4 = endBattle.levelWinData.Terms.Time;
        }
        else
        {
            ev.value2 = endBattle.levelWinData.UsedMoves;
            ev.value4 = endBattle.levelWinData.Terms.Moves;
        }

        ev.value3 = UserDataHolder.GetConchesForSeason(app.currentSeason);
        // Packs the three collected counts into one number, using 10000 and 1000000 as
        // multipliers; for example, 12, 5 and 3 give 12 + 50000 + 3000000 = 3050012.
        ev.value6 = endBattle.levelWinData.Task1Number + endBattle.levelWinData.Task2Number*10000 + endBattle.levelWinData.Task3Number*1000000;
        ev.value5 = AppController.GetInstance().currentSeason + 1;

        ev.event_value = endBattle.levelWinData.Points;


        app.AnalyticsSender.SendEvent(ev);
    }


    /// <summary>
    /// Here the record's task numbers are the full targets, not collected counts; the analytics
    /// below compute collected counts on their own.
    /// </summary>
    private void ShowLooseWindow()
    {
      
        FireOnLevelLooseEvent();
        SoundManager.PlaySound(SoundType.LevelLoose);
        LevelType type = AppController.GetInstance().currentLevelVersion;
        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;
        LevelEndData data = new LevelEndData { IsWin = false, Type = type, Points = 1, Season = season, LevelNumber = level, Terms = _currentTask.Terms };
        data.UsedMoves = _currentTask.Terms.Moves - _steps;
        data.UsedTime = _currentTask.Terms.Time - (int)_time;
        data.Task1Number = GetTermTaskNumber(0);
        data.Task2Number = GetTermTaskNumber(1);
        data.Task3Number = GetTermTaskNumber(2);

        EndBattleResult endBattle = UserDataHolder.EndBattle(data);
        SendLooseLevelAnalyctis(data);

        WindowsHelper.ShowLooseWindowSequence(endBattle);
       
    }

    private void FireOnLevelLooseEvent()
    {
        if (OnLevelLoose != null)
        {
            OnLevelLoose();
        }
    }

    /// <summary>
    /// Same packing as the win event, but built from live goal counters rather than the stored
    /// result.
    /// </summary>
    private void SendLooseLevelAnalyctis(LevelEndData data)
    {
        AppController app = AppController.GetInstance();
        var ev = new AnalyticsEvent();
        ev.event_name = "lose game";
        ev.event_category = "end game";
        ev.screen = "level lose";
        ev.event_id = "2.7";

        ev.event_count = UserDataHolder.GetLevelAttempt(app.currentSeason, app.currentLevel, app.currentLevelVersion);

        ev.event_value = _points;
        if (app.currentLevelVersion == LevelType.Time)
        {
            ev.value2 = data.UsedTime;
            ev.value4 = data.Terms.Time;
        }
        else
        {
            ev.value2 = data.UsedMoves;
            ev.value4 = data.Terms.Moves;
        }

        ev.value3 = UserDataHolder.GetConchesForSeason(app.currentSeason);
        ev.value6 = GetTermTaskNumber(0) - GetTaskNumber(0);
        ev.value6 += (GetTermTaskNumber(1) - GetTaskNumber(1)) * 10000;
        ev.value6 += (GetTermTaskNumber(2) - GetTaskNumber(2)) * 1000000;
        ev.value5 = AppController.GetInstance().currentSeason + 1;


        app.AnalyticsSender.SendEvent(ev);
    }




    /// <summary>
    /// Called as the particle landing callback or directly. It shows the current remaining count
    /// and plays the all-targets sound once, after the level has been flagged as won.
    /// </summary>
    private void DicreaseDispalyedNumber(TaskType type)
    {
        _taskPanelController.RefreshText(type, _taskValues.Tasks[type]);

		if (_isCanPlayTargetsAllSound && _isWin)
		{
		    SoundManager.PlaySound(SoundType.TargetsAll);
		   _isCanPlayTargetsAllSound = false;
		}
	}

    /// <summary>
    /// Ignores the colour type passed by the particle callback and always refreshes the anyColor
    /// counter.
    /// </summary>
    private void DicreaseDisplayNumberAnyColor(TaskType type)
    {
        DicreaseDispalyedNumber(TaskType.anyColor);
    }

    private void RefreshStepsText()
    {
        StepsText.text = _steps.ToString();
    }

    private void RefreshTimeText()
    {
        StepsText.text = _time.ToString();
    }

    /// <summary>
    /// isBonusUsed keeps a bonus action from starting the countdown; the countdown starts only
    /// after a real first move on a timed level.
    /// </summary>
    public void ReportStepFinished(bool isBonusUsed = false)
    {
        if (_isWin)
        {
            FinalLevel();
        }
        else
        {
            if (_isHasSteps)
            {
                // Zero or fewer moves at the end of a move that didn't win starts the loss flow.
                if (_steps <= 0)
                {
                    TryLoose(false);
                }
            }
            else
            {
                if (_time > 0 && !_isTimerStarted && !isBonusUsed)
                {
                    StartCoroutine(CountSeconds());
                    _isTimerStarted = true;
                }
            }
        }

    }

    /// <summary>
    /// A non-echinus loss always opens the end-moves window first, since both branches lead to it;
    /// an echinus ends the level at once.
    /// </summary>
    private void TryLoose(bool echinus)
    {
        if (!echinus)
        {
            if (AppController.GetInstance().currentLevelVersion ==
                LevelType.Normal)
            {
                TryLooseNormalMode();
            }
            else
            {
                ShowEndMovesWindow();
            }
        }
        else
        {
            _isLoose = true;
            ShowLooseWindow();
        }
    }

    private void TryLooseNormalMode()
    {
        ShowEndMovesWindow();

        // Cleared after the first offer; nothing shown here reads it again.
        firstLoose = false;
    }

    private void ShowStepsFromFriendWindow()
    {
        var stepsWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.StepsFromFriend) as StepsFromFriendWindow;
        stepsWindow.Init(OnFriendStepsWindowClosed, AppController.GetInstance().currentSeason);
        
    }

    /// <summary>
    /// Special seasons use their own window type. Setting _isBuyTimeWindowShowed pauses the
    /// countdown's loss trigger while the window is open.
    /// </summary>
    private void ShowEndMovesWindow()
    {
        WindowType windowType = WindowType.EndMoves;
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            windowType = WindowType.EndMovesWindowSpecial;
        }

        var endMoves = AppController.GetInstance().WindowsController.ShowWindow(windowType) as EndMovesWindow;
        LooseReason reason = _currentTask.Terms.Time > 0
            ? LooseReason.EndTime
            : LooseReason.EndMoves;

        endMoves.Init(reason, OnEndMovesWindowClosed);
        _isBuyTimeWindowShowed = true;
    }

    private void OnInviteFriendsWindowClosed(InviteData data)
    {
        ShowEndMovesWindow();
    }

    /// <summary>
    /// Canceled loses the level. Purchase sets time to the bought amount (replacing it) or adds
    /// moves, and may turn a random fish into a Cross or SuperLong figure. Free adds 15 seconds or
    /// 3 moves. Both Purchase and Free reopen the countdown's loss check.
    /// </summary>
    private void OnEndMovesWindowClosed(EndMovesWindowResut result)
    {
        switch (result.Type)
        {
            case EndMovesWindowResutType.Canceled:
                _isLoose = true;
                ShowLooseWindow();
                break;
            case EndMovesWindowResutType.Purchase:
                if (_currentTask.Terms.Time > 0)
                {
                    // Time is replaced rather than added; for example, buying 30 seconds at 0
                    // leaves 30.
                    _time = result.Quantity;
                    RefreshTimeText();
                }
                else
                {
                    _steps += result.Quantity;
                    RefreshStepsText();
                }

		        FigureType type = FigureType.Simple;
		        switch(result.AdditionalBonus)
		        {
			        case AdditionalMovesController.AdditionalBonus.Cross:
				        type = FigureType.Cross;
				        break;
                    case AdditionalMovesController.AdditionalBonus.RunFish:
				        type = FigureType.SuperLong;
				        break;
		        }

		        if(type != FigureType.Simple)
		        {
			        FieldController.UpdateRandomFish(type);
		        }

                _isBuyTimeWindowShowed = false;

                break;
            case EndMovesWindowResutType.Free:
                if (_currentTask.Terms.Time > 0)
                {
                    _time += 15;
                    RefreshTimeText();
                }
                else
                {
                    _steps += 3;
                    RefreshStepsText();
                }
                _isBuyTimeWindowShowed = false;
                break;
        }
    }

    /// <summary>
    /// Success adds 3 moves; failure falls back to the end-moves offer.
    /// </summary>
    private void OnFriendStepsWindowClosed(bool success)
    {
        if (success)
        {
            _steps += 3;
            RefreshStepsText();
        }
        else
        {
            ShowEndMovesWindow();
        }
    }

    /// <summary>
    /// Called at the start of each move. It spends one move only on move-based levels outside
    /// infinity mode; timed levels leave the display to the countdown.
    /// </summary>
    public void ReportStepStarted()
    {
        if (_isHasSteps && !_isInfinityMode)
        {
            _steps--;
            UsedSteps++;
        }
        if (_currentTask.Terms.Time == 0)
        {
            RefreshStepsText();
        }
    }

    public bool GetIsWinState()
    {
        return _isWin;
    }

    public bool GetIsLooseState()
    {
        return _isLoose;
    }

    /// <summary>
    /// Non-fish item types map to none.
    /// </summary>
    public TaskColor GetTaskColorFromItemType(ItemType type)
    {
        switch (type)
        {
            case ItemType.FishRed:
                return TaskColor.red;

            case ItemType.FishGreen:
                return TaskColor.green;

            case ItemType.FishBlue:
                return TaskColor.blue;

            case ItemType.FishYellow:
                return TaskColor.yellow;

            case ItemType.FishPurple:
                return TaskColor.purple;

            case ItemType.FishOrange:
                return TaskColor.orange;

            case ItemType.FishWhite:
                return TaskColor.white;

            default:
                return TaskColor.none;
        }
    }

    public TaskData GetCurrentTask()
    {
        return _currentTask;
    }

    public int GetCurrentTime()
    {
        return (int) _time;
    }

    public int GetCurrentMoves()
    {
        return _steps;
    }

    /// <summary>
    /// Any type that isn't a coloured fish falls back to the anyColor goal.
    /// </summary>
    public TaskType GetTaskTypeFromItemColor(ItemType type)
    {
        switch (type)
        {
            case ItemType.FishRed:
                return TaskType.red;

            case ItemType.FishGreen:
                return TaskType.green;

            case ItemType.FishBlue:
                return TaskType.blue;

            case ItemType.FishYellow:
                return TaskType.yellow;

            case ItemType.FishPurple:
                return TaskType.purple;

            case ItemType.FishOrange:
                return TaskType.orange;

            case ItemType.FishWhite:
                return TaskType.white;

            default:
                return TaskType.anyColor;
        }
    }

    /// <summary>
    /// Adds points and refreshes the shells without touching goal counters or checking for a win.
    /// </summary>
    public void ReportStarDeleted(int score)
    {
        _points += score;
        UpdateScoreNStars();

    }

    public TermsData GetTerms()
    {
        return _currentTask.Terms;
    }

    /// <summary>
    /// Set while the end-moves window is open and cleared on Purchase or Free; CountSeconds checks
    /// it before calling TryLoose.
    /// </summary>
    private bool _isBuyTimeWindowShowed;
    private EndBattleResult _endBattleResult;
    private TaskPanelController _taskPanelController;
    private GameAchievementsHelper _achievementsHelper;
    private bool _isGameNextScene;

    public int GetCurrentScore()
    {
        return _points;
    }

    /// <summary>
    /// Called once per emitted star; the displayed count stops at zero.
    /// </summary>
    public void ReportStarEmmited()
    {
        if (_fakeSteps > 0)
        {
            _fakeSteps--;

        }
        StepsText.text = _fakeSteps.ToString();

    }

    /// <summary>
    /// Picks a goal by its position in the task's enumeration order and returns its target, or 0
    /// when the index is past the end. For example, with goals {red: 20, star: 5}, index 1 gives 5
    /// and index 2 gives 0.
    /// </summary>
    public int GetTermTaskNumber(int taskIndex)
    {
        if (_currentTask.Tasks.Count > taskIndex)
        {
            int index = 0;
            TaskType type = TaskType.none;
            foreach (KeyValuePair<TaskType, int> pair in _currentTask.Tasks)
            {
                if (index == taskIndex)
                {

                    type = pair.Key;
                    break;
                }
                index++;
            }
            if (_currentTask.HasTaskItem(type))
            {
                return _currentTask.Tasks[type];
            }
            else
            {

                return 0;
            }

        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same lookup on the working copy. EndLevel pairs the two lookups by position, so both
    /// collections must enumerate their goals in the same order.
    /// </summary>
    public int GetTaskNumber(int taskIndex)
    {
        if (_taskValues.Tasks.Count > taskIndex)
        {
            int index = 0;
            TaskType type = TaskType.none;
            foreach (KeyValuePair<TaskType, int> pair in _taskValues.Tasks)
            {
                if (index == taskIndex)
                {

                    type = pair.Key;
                    break;
                }
                index++;
            }
            if (_taskValues.HasTaskItem(type))
            {
                return _taskValues.Tasks[type];
            }
            else
            {

                return 0;
            }

        }
        else
        {
            return 0;
        }
    }

    public int GetAmountMoves()
    {
        return UsedSteps;
    }

	private WindowsController _wc;

    /// <summary>
    /// Once set, seaweed growth no longer raises the seaweed goal.
    /// </summary>
    private bool _isSeaweedTaskCompleted;

    /// <summary>
    /// Cooldown gate for the score sound, reopened by WaitScoreSound.
    /// </summary>
    private bool _isCanPlayScoreSound = true;
    /// <summary>
    /// Lets the all-targets sound play only once per level.
    /// </summary>
    private bool _isCanPlayTargetsAllSound = true;
    /// <summary>
    /// When true, report methods still add points but leave goal counters, moves and time
    /// unchanged.
    /// </summary>
    private bool _isInfinityMode = false;
}
