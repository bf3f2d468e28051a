/*
 * Lets the player switch sound, pick a language, open help, sign out and restore purchases.
 * Initalize sets the toggle and which buttons show from the current state; without it the toggle
 * keeps its scene value and both buttons keep their scene visibility. OnEnable and OnDisable
 * attach and detach the same handlers in pairs, so reopening the window never adds a handler
 * twice.
 */
using UnityEngine;

/// <summary>
/// Settings: sound on or off, the language, the support mail (help) and, outside a game, signing
/// out of the social network; where the store allows it, restoring the purchases.
/// </summary>
public class SettingsWindow : WindowWithClose
{
    [SerializeField] private tk2dUIToggleButton _soundToggle;
    [SerializeField] private tk2dUIItem _languageButton;
    [SerializeField] private tk2dUIItem _helpButton;
    [SerializeField] private tk2dUIItem _logoutButton;
    [SerializeField] private tk2dUIItem _restoreButton;

    public void Initalize(bool isInGame)
    {
        _soundToggle.IsOn = UserDataHolder.Options.Sound;
        // Sign-out is hidden during a level and when no network session is signed in.
        _logoutButton.gameObject.SetActive(!isInGame && AppController.GetInstance().SocialWorker.IsLogined());
        _restoreButton.gameObject.SetActive(AppController.GetInstance().PaymentController.IsRestoreAvaliable());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _soundToggle.OnToggle += OnSoundToggled;
        _languageButton.OnClickUIItem += OnLanguageButtonPressed;
        _helpButton.OnClickUIItem += OnHelpButtonPressed;
        _logoutButton.OnClickUIItem += OnLogoutButtonPressed;
        _restoreButton.OnClickUIItem += OnRestoreButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _soundToggle.OnToggle -= OnSoundToggled;
        _languageButton.OnClickUIItem -= OnLanguageButtonPressed;
        _helpButton.OnClickUIItem -= OnHelpButtonPressed;
        _logoutButton.OnClickUIItem -= OnLogoutButtonPressed;
        _restoreButton.OnClickUIItem -= OnRestoreButtonPressed;
    }

    private void OnSoundToggled(tk2dUIToggleButton toggle)
    {
        // Written and saved at once, so the choice survives a restart without waiting for the
        // window to close.
        UserDataHolder.Options.Sound = toggle.IsOn;
        UserDataHolder.SaveOptions();
    }

    /// <summary>
    /// The language window takes this one's place and opens it again when it closes.
    /// </summary>
    private void OnLanguageButtonPressed(tk2dUIItem obj)
    {
        CloseWithEvent();
        _windowsController.ShowWindow(WindowType.LanguageSelect);
    }

    private void OnHelpButtonPressed(tk2dUIItem obj)
    {
        _windowsController.ShowWindow(WindowType.Help);
    }

    private void OnRestoreButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().PaymentController.RestorePurchases();
    }

    private void OnLogoutButtonPressed(tk2dUIItem obj)
    {
        // The menu is looked up only after sign-out completes, so its Facebook button shows the
        // signed-out state; with no menu in the scene the window still closes.
        AppController.GetInstance().SocialWorker.Logout(() =>
        {
            MenuGUIController menu = FindObjectOfType<MenuGUIController>();
            if (menu != null)
            {
                menu.RefreshFacebookButton();
            }
            CloseWithEvent();
        });
    }
}
