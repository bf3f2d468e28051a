/*
 * Shows the saved score, star count and task for the level held as AppController's current level
 * when the window starts, and wires the play button while the window is enabled. Subclasses supply
 * the header and the play action through the empty virtual hooks. RefreshHeader runs after the
 * score is committed and before the stars and task are set.
 */
using UnityEngine;

public class BaseLevelSpecialWindow : WindowWithClose
{
    [SerializeField]
    protected TextMeshController _headerTextMesh;

	[SerializeField]
	private TextMeshController _scoreTextMesh;

	[SerializeField]
	private tk2dUIItem _playButton;

	[SerializeField]
	private GameObject[] _stars;

    [SerializeField]
    private TaskPanelSpecial _taskPanel;

    private int _level;

    protected virtual void Start()
    {
        _level = AppController.GetInstance().currentLevel;

        int score = SpecialSeasonUserDataHolder.GetScoreForLevel(_level);

        string scoreString = score.ToString();

        _scoreTextMesh.Text = scoreString;

        _scoreTextMesh.Commit();

        RefreshHeader();
        
        int starCount = SpecialSeasonUserDataHolder.GetStarsForLevel(_level);

        // Activates the first starCount stars and hides the rest. With starCount 2 and three
        // stars, indices 0 and 1 show and index 2 hides. A count above the array length shows them
        // all.
        for (var i = 0; i < _stars.Length; i++)
        {
            if (i < starCount)
                _stars[i].SetActive(true);
            else
                _stars[i].SetActive(false);
        }     

        RefreshTask();
    }

    protected void RefreshTask()
    {
        // The task comes from loading the current level anew, not from _level.
        LevelTarget target = AppController.GetInstance().LoadCurrentLevel();

        TaskData TaskData = target.Task;

        _taskPanel.Init(TaskData, false);
    }

    protected virtual void RefreshHeader() { }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed on enable and removed on disable, so repeated enable cycles never add a
        // second handler.
        _playButton.OnClickUIItem += OnPlayButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

		_playButton.OnClickUIItem -= OnPlayButtonPressed;
    }

	protected virtual void OnPlayButtonPressed(tk2dUIItem obj) { }
}
