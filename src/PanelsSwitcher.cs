/*
 * While this object is enabled, PanelsController shows the panels chosen in the two inspector
 * flags; on disable both are hidden. Scenes other than "game" and "map" are ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PanelsSwitcher : MonoBehaviour
{
    #region Members

    [SerializeField]
    private bool    _isShowLivesPanel;
    [SerializeField]
    private bool    _isShowCoinsPanel;

    #endregion

    #region Unity methods

    private void OnEnable()
    {
        // SwitchPanels handles only these two scenes, so any other scene returns before
        // PanelsController.Instance is touched.
        switch (SceneManager.GetActiveScene().name)
        {
            case "game":
            case "map":
                break;
            default:
                return;
        }

        PanelsController.Instance.SwitchPanels(_isShowLivesPanel, _isShowCoinsPanel);
    }

    private void OnDisable()
    {
        switch (SceneManager.GetActiveScene().name)
        {
            case "game":
            case "map":
                break;
            default:
                return;
        }

        PanelsController.Instance.SwitchPanels(false, false);
    }

    #endregion
}
