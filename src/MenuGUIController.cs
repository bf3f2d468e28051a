using UnityEngine;

/// <summary>
/// The start menu: Play goes to the map, the Facebook button signs in or out, Settings opens the
/// settings window, the VK groups button the VK groups window. Indicator is the busy spinner that
/// menu windows show while they wait for the network.
/// </summary>
public class MenuGUIController : MonoBehaviour
{
    public GameObject Indicator;

    public tk2dUIItem PlayButton;
    public tk2dUIItem FacebookButton;
    public tk2dSprite FacebookButtonSprite;
    public tk2dUIItem SettingsButton;
    public tk2dUIItem VkGroupsButton;

    public Transform WindowPoint;
    public Transform LoadingBackgroundPoint;

    private AppController _ac;

    private void OnEnable()
    {
        _ac = AppController.GetInstance();
        PlayButton.OnClickUIItem += OnPlayButtonPressed;
        FacebookButton.OnClickUIItem += OnFacebookButtonPressed;
        SettingsButton.OnClickUIItem += OnSettingsButtonPressed;
        VkGroupsButton.OnClickUIItem += OnVkGroupsButtonPressed;
        _ac.SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
    }

    private void OnDisable()
    {
        PlayButton.OnClickUIItem -= OnPlayButtonPressed;
        FacebookButton.OnClickUIItem -= OnFacebookButtonPressed;
        SettingsButton.OnClickUIItem -= OnSettingsButtonPressed;
        VkGroupsButton.OnClickUIItem -= OnVkGroupsButtonPressed;
        _ac.SocialWorker.OnLoginFinishedEvent -= OnLoginFinished;
    }

    private void Start()
    {
        _ac.WindowsController.SetWindowPoint(WindowPoint.position);
        _ac.SetBackgroundLoadingPoint(LoadingBackgroundPoint, false);
        Indicator.SetActive(false);
        RefreshFacebookButton();
        _ac.SetActiveLoading(false);
    }

    public void RefreshFacebookButton()
    {
        FacebookButtonSprite.SetSprite(_ac.SocialWorker.IsLogined() ? "FacebookLogout" : "FacebookLogin");
    }

    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        _ac.LoadSceneAsync("map");
    }

    private void OnFacebookButtonPressed(tk2dUIItem obj)
    {
        if (_ac.SocialWorker.IsLogined())
        {
            _ac.SocialWorker.Logout(RefreshFacebookButton);
        }
        else
        {
            _ac.SocialWorker.Login(SocialNetworkType.Facebook);
        }
    }

    private void OnSettingsButtonPressed(tk2dUIItem obj)
    {
        _ac.WindowsController.ShowWindow<SettingsWindow>(WindowType.Settings).Initalize(false);
    }

    private void OnVkGroupsButtonPressed(tk2dUIItem obj)
    {
        _ac.WindowsController.ShowWindow<VkGroupsWindow>(WindowType.VkGroups).Init();
    }

    private void OnLoginFinished(LoginResponse response)
    {
        RefreshFacebookButton();
    }
}

// TreasureWindow imports this namespace; the menu's users import none, so it stays global.
namespace UI
{
}
