/*
 * Offers two VK community buttons that either open the group page when the player is already a
 * member, or join it through the VK adapter, logging in to VK first when needed. Membership of
 * both groups is checked asynchronously on enable and held in static flags, so the results outlive
 * this window; each reply refreshes the button labels. Login, an optional confirmed logout from
 * another network, and the join are chained as callbacks. The menu indicator is shown and the
 * buttons' colliders are disabled while login runs.
 */
using UnityEngine;
using System;
using IntegrationData;

public class VkGroupsWindow : BaseWindow
{
    private const string VK_GAMES = "http://vk.com/vkgames";
    private const string VK_GAMES_ID = "78616012";

    private const string VK_GAME_LINK = "http://vk.com/your-group";
    private const string VK_MERMAID_ID = "YOUR_GROUP_ID";

    public tk2dUIItem CloseButton;
    public tk2dUIItem MermaidButton;
    public tk2dUIItem VKButton;

    public TextMeshController VkGamesText;
    public TextMeshController VkMermaidText;

    /// <summary>
    /// Static, so the flags persist across window instances; they are reset to false whenever the
    /// check runs without a VK session or adapter.
    /// </summary>
    static private bool isVkGamesMember = false;
    static private bool isVkMermaidMember = false;

    /// <summary>
    /// Looked up on each enable; the login flow uses its indicator and refreshes its social button.
    /// </summary>
    private MenuGUIController _menuGuiController;

    void OnEnable()
    {
        // Requires a MenuGUIController in the scene, because the login callbacks use it without a
        // null check.
        _menuGuiController = GameObject.FindObjectOfType<MenuGUIController>();

        CloseButton.OnClickUIItem += OnCloseButtonClick;
        VKButton.OnClickUIItem += OnVKButtonPressed;
        MermaidButton.OnClickUIItem += OnMermaidButtonPressed;

        CheckIsMember();
    }

    /// <summary>
    /// UpdateButtonText writes labels only while the inherited _isActive flag is set, and
    /// membership replies also refresh them.
    /// </summary>
    public void Init()
    {
        UpdateButtonText();
    }

    void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonClick;
        VKButton.OnClickUIItem -= OnVKButtonPressed;
        MermaidButton.OnClickUIItem -= OnMermaidButtonPressed;
    }

    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    /// <summary>
    /// Three routes: a player already on VK joins directly; a player logged in to another network
    /// confirms, is logged out, logs in to VK and then joins; a player who is not logged in logs in
    /// to VK and joins. OnVKButtonPressed follows the same routes for the other group.
    /// </summary>
    private void OnMermaidButtonPressed(tk2dUIItem obj)
    {
        SocialNetworkType type = AppController.GetInstance().SocialWorker.GetCurrentType();
        if (Integration.IsLogined() && type == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_MERMAID_ID);
        }
        else if (Integration.IsLogined() && type != SocialNetworkType.VK)
        {
            var confirmWindow = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
            confirmWindow.Init(SocialNetworkType.VK, delegate (tk2dUIItem item)
            {
                // Shown before logout and hidden again by OnLoginFinished once the VK login
                // replies.
                _menuGuiController.Indicator.SetActive(true);
                AppController.GetInstance().SocialWorker.Logout(() =>
                {
                    AuthBy(SocialNetworkType.VK, () =>
                    {
                        JoinToVkGroup(VK_MERMAID_ID);
                    });
                });
            });
        }
        else
        {
            AuthBy(SocialNetworkType.VK, () =>
            {
                JoinToVkGroup(VK_MERMAID_ID);
            });
        }
    }

    private void OnVKButtonPressed(tk2dUIItem obj)
    {
        SocialNetworkType type = AppController.GetInstance().SocialWorker.GetCurrentType();
        if (Integration.IsLogined() && type == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_GAMES_ID);
        }
        else if (Integration.IsLogined() && type != SocialNetworkType.VK)
        {
            var confirmWindow = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
            confirmWindow.Init(SocialNetworkType.VK, delegate (tk2dUIItem item)
            {
                _menuGuiController.Indicator.SetActive(true);
                AppController.GetInstance().SocialWorker.Logout(() =>
                {
                    AuthBy(SocialNetworkType.VK, () =>
                    {
                        JoinToVkGroup(VK_GAMES_ID);
                    });
                });
            });
        }
        else
        {
            AuthBy(SocialNetworkType.VK, () =>
            {
                JoinToVkGroup(VK_GAMES_ID);
            });
        }
    }

    private void AuthBy(SocialNetworkType type, Action callback)
    {
        DisableAllButtons();
        AppController.GetInstance().SocialWorker.Login(type, delegate (LoginResponse response) {
            OnLoginFinished(response);
            // The join callback runs only when the login response code is positive; otherwise only
            // the buttons and indicator are restored.
            if (callback != null && response.Code > 0)
            {
                callback();
            }
        });
        // The indicator stays on until OnLoginFinished hides it.
        _menuGuiController.Indicator.SetActive(true);
    }

    private void OnLoginFinished(LoginResponse response)
    {
        Debug.Log("ON Login Finished");
        _menuGuiController.Indicator.SetActive(false);
        EnableAllButtons();
        // Refreshes the menu's social button so it reflects the network that is now logged in.
        _menuGuiController.RefreshFacebookButton();
    }

    private void DisableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = false;
        CloseButton.GetComponent<BoxCollider>().enabled = false;
        MermaidButton.GetComponent<BoxCollider>().enabled = false;
    }

    private void EnableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = true;
        CloseButton.GetComponent<BoxCollider>().enabled = true;
        MermaidButton.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Both groups are queried only for a VK session that has an adapter; each reply arrives
    /// separately and updates its own flag and the labels.
    /// </summary>
    private void CheckIsMember()
    {
        SocialNetworkType type = AppController.GetInstance().SocialWorker.GetCurrentType();
        if (type == SocialNetworkType.VK)
        {
            VKMobileAdapter vkModule = Integration.GetVkModileAdapter();
            if (vkModule != null)
            {
                vkModule.PerformIsMember(VK_GAMES_ID, OnVkGamesMemberFinished);
                vkModule.PerformIsMember(VK_MERMAID_ID, OnVkMermaidMemberFinished);
            }
            else
            {
                isVkGamesMember = false;
                isVkMermaidMember = false;
            }
        }
        else
        {
            isVkGamesMember = false;
            isVkMermaidMember = false;
        }
    }

    private void OnVkGamesMemberFinished(IntegrationData.HttpUtils.HttpResponse res)
    {
        switch (res.Type)
        {
            case IntegrationData.HttpUtils.HttpResponseType.Success:
                JsonObject.JSON node = new JsonObject.JSON(res.www.text);
                // A "response" field equal to 1 marks membership and any other number clears it,
                // while a failed request keeps the previous flag.
                if (node.ToInt("response") == 1)
                {
                    isVkGamesMember = true;
                }
                else
                {
                    isVkGamesMember = false;
                }
                break;

            case IntegrationData.HttpUtils.HttpResponseType.Fail:
            default:
                break;
        }
        UpdateButtonText();
    }

    private void OnVkMermaidMemberFinished(IntegrationData.HttpUtils.HttpResponse res)
    {
        switch (res.Type)
        {
            case IntegrationData.HttpUtils.HttpResponseType.Success:
                JsonObject.JSON node = new JsonObject.JSON(res.www.text);
                if (node.ToInt("response") == 1)
                {
                    isVkMermaidMember = true;
                }
                else
                {
                    isVkMermaidMember = false;
                }
                break;

            case IntegrationData.HttpUtils.HttpResponseType.Fail:
            default:
                break;
        }
        UpdateButtonText();
    }

    private void JoinToVkGroup(string groupId)
    {
        // Members are sent to the group page instead of joining, and the switch on the id constant
        // picks which page.
        switch (groupId)
        {
            case VK_GAMES_ID:
                if (isVkGamesMember)
                {
                    Application.OpenURL(VK_GAMES);
                    return;
                }
                break;
            case VK_MERMAID_ID:
                if (isVkMermaidMember)
                {
                    Application.OpenURL(VK_GAME_LINK);
                    return;
                }
                break;
            default:
                break;
        }

        // For a non-member, the join request is sent only if the current network is VK and the
        // adapter exists; otherwise nothing happens.
        SocialNetworkType type = AppController.GetInstance().SocialWorker.GetCurrentType();
        if (type == SocialNetworkType.VK)
        {
            VKMobileAdapter vkModule = Integration.GetVkModileAdapter();
            if (vkModule != null)
            {
                vkModule.PerformJoinGroup(groupId, OnGroupEntered);
            }
        }
    }

    private void UpdateButtonText()
    {
        // Each label is chosen from two fixed strings by its membership flag, and both texts are
        // committed after either may have changed.
        if (_isActive)
        {
            if (isVkGamesMember)
            {
                VkGamesText.Text = "Перейти";
            }
            else
            {
                VkGamesText.Text = "Вступить";
            }

            if (isVkMermaidMember)
            {
                VkMermaidText.Text = "Перейти";
            }
            else
            {
                VkMermaidText.Text = "Вступить";
            }

            VkGamesText.Commit();
            VkMermaidText.Commit();
        }
    }

    private void OnGroupEntered(IntegrationData.HttpUtils.HttpResponse res)
    {
        // Rechecks membership so the labels follow the join. The info window is shown only for a
        // successful reply with "response" equal to 1.
        CheckIsMember();
        if (res.Type == IntegrationData.HttpUtils.HttpResponseType.Success && new JsonObject.JSON(res.www.text).ToInt("response") == 1)
        {
            InfoWindow window = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init("Информация", "Вы успешно вступили в группу");
        }
    }


}
