using UnityEngine;

/// <summary>
/// The tutorial of the level variants: when the first level has been won in its normal variant,
/// the next level window points at the variant buttons and the play button once.
/// </summary>
public class BaseModeTutorialController : MonoBehaviour
{
    public GameObject Root;
    public float ButtonZ = -20f;

    private bool _isShown;

    /// <summary>
    /// True when the tutorial is shown for this level; z is the depth the play button is lifted to.
    /// </summary>
    public bool OnModeSelectionStart(int season, int level, out float z)
    {
        z = ButtonZ;
        _isShown = season == 0 && level == 0
                   && UserDataHolder.IsLevelPassed(0, 0, LevelType.Normal)
                   && !UserDataHolder.IsSelectionTutorialComplete();
        Root.SetActive(_isShown);
        return _isShown;
    }

    public void OnPlayButtonPressed()
    {
        if (_isShown)
        {
            _isShown = false;
            Root.SetActive(false);
            UserDataHolder.ReportSelectionTutorialCompleted();
        }
    }

    // A mode chosen while the tutorial is shown changes nothing: it waits for the play button.
    public void OnNormalModeSelected()
    {
    }

    public void OnJarModeSelected()
    {
    }

    public void OnTimeModeSelected()
    {
    }
}
