/*
 * Shows or hides the lives and coins panels, in a way that depends on the scene. In the "game"
 * scene it toggles the panels' GameObjects. In the "map" scene the panels stay active and move
 * along z instead. The instance is reached through Instance, which is set in Awake, and that is
 * how PanelsSwitcher calls it. In the game scene a click on the lives button opens the buy-lives
 * window, unless that window is already open or lives are unlimited.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PanelsController : MonoBehaviour
{
    private static PanelsController _instance;
    /// <summary>
    /// Returns whichever instance ran Awake most recently, or null before any has.
    /// </summary>
    public static PanelsController Instance
    {
        get
        {
            return _instance;
        }
    }

    #region Members

    [SerializeField]
    private LivesPanelController    _livesPanel;
    [SerializeField]
    private CoinsPanelController    _coinsPanel;
    [SerializeField]
    private tk2dUIItem              _livesButton;

    #endregion

    public void SwitchPanels(bool isShowLivesPanel, bool isShowCoinsPanel)
    {
        // Any other scene name leaves both panels as they are.
        switch (SceneManager.GetActiveScene().name)
        {
            case "game":
                if (_livesPanel != null)
                {
                    _livesPanel.gameObject.SetActive(isShowLivesPanel);
                }

                if (_coinsPanel != null)
                {
                    _coinsPanel.gameObject.SetActive(isShowCoinsPanel);
                }
                break;

            case "map":
            {
                if (_livesPanel != null)
                {
                    // True puts the panel at z -155 and false at 0; x and y keep their current
                    // values.
                    _livesPanel.transform.localPosition = new Vector3(
                        _livesPanel.transform.localPosition.x,
                        _livesPanel.transform.localPosition.y,
                        (isShowLivesPanel) ? -155f : 0f);
                }

                if (_coinsPanel != null)
                {
                    _coinsPanel.transform.localPosition = new Vector3(
                        _coinsPanel.transform.localPosition.x,
                        _coinsPanel.transform.localPosition.y,
                        (isShowCoinsPanel) ? -155f : 0f);
                }
                break;
            }
        }
    }

    #region Unity Methods

    private void Awake()
    {
        _instance = this;
        // The click handler is attached only in the game scene, so _livesButton is used only
        // there.
        if (SceneManager.GetActiveScene().name == "game")
        {
            _livesButton.OnClick += LivesPanelOnClick;
        }
    }

    #endregion

    #region Event handlers

    private void LivesPanelOnClick()
    {
        // Returns early so a repeated click does not open a second buy-lives window.
        if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives))
        {
            return;
        }

        if (!LivesController.Instance.IsUnlimitedLives())
        {
            BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Store);
        }
    }

    #endregion
}
