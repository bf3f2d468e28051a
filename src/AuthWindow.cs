using System;
using UnityEngine;

/// <summary>
/// Sign-in window: one button per social network. Given a network, it signs in to it at once.
/// The callback gets the sign-in result, or a cancel when the window is closed first.
/// </summary>
public class AuthWindow : WindowWithClose
{
    [SerializeField]
    private tk2dUIItem _facebookButton;

    [SerializeField]
    private tk2dUIItem _vkButton;

    [SerializeField]
    private tk2dUIItem _okButton;

    /// <summary>
    /// Shown when the first sign-in still earns the reward.
    /// </summary>
    [SerializeField]
    private GameObject _rewardInfo;

    [SerializeField]
    private GameObject _paywallInfo;

    private Action<LoginResponse> _callback;
    private bool _loginStarted;

    public void Init(SocialNetworkType type, Action<LoginResponse> callback, bool isPaywall)
    {
        _callback = callback;
        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        _rewardInfo.SetActive(socialWorker.NeverLoginedBefore());
        _paywallInfo.SetActive(isPaywall);

        if (type != SocialNetworkType.None)
        {
            Login(type);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _facebookButton.OnClickUIItem += OnFacebookPressed;
        _vkButton.OnClickUIItem += OnVkPressed;
        _okButton.OnClickUIItem += OnOkPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _facebookButton.OnClickUIItem -= OnFacebookPressed;
        _vkButton.OnClickUIItem -= OnVkPressed;
        _okButton.OnClickUIItem -= OnOkPressed;
    }

    private void OnFacebookPressed(tk2dUIItem item)
    {
        Login(SocialNetworkType.Facebook);
    }

    private void OnVkPressed(tk2dUIItem item)
    {
        Login(SocialNetworkType.VK);
    }

    private void OnOkPressed(tk2dUIItem item)
    {
        Login(SocialNetworkType.OK);
    }

    /// <summary>
    /// One sign-in at a time; the window closes when it answers.
    /// </summary>
    private void Login(SocialNetworkType type)
    {
        if (_loginStarted)
            return;
        _loginStarted = true;
        AppController.GetInstance().SocialWorker.Login(type, OnLoginFinished);
    }

    private void OnLoginFinished(LoginResponse response)
    {
        _loginStarted = false;
        CloseWithEvent();
        Finish(response);
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        if (_loginStarted)
            return;
        base.tk2dOnCloseButtonPressed(item);
        var response = new LoginResponse();
        response.Code = SocialWorker.CODE_USER_CANCEL;
        response.Text = "Cancel";
        Finish(response);
    }

    private void Finish(LoginResponse response)
    {
        Action<LoginResponse> callback = _callback;
        _callback = null;
        if (callback != null)
        {
            callback(response);
        }
    }
}
