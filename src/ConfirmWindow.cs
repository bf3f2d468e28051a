using System;
using IntegrationData;
using UnityEngine;

/// <summary>
/// Asks to sign in with another network (its logo shown). The OK button runs the action and closes
/// the window; the close button only closes it.
/// </summary>
public class ConfirmWindow : WindowWithClose
{
    private const string LOGO_SPRITE = "logo_";

    [SerializeField]
    private tk2dUIItem _okButton;

    [SerializeField]
    private tk2dSprite _networkLogo;

    private Action<tk2dUIItem> _onConfirm;

    public void Init(SocialNetworkType network, Action<tk2dUIItem> onConfirm)
    {
        _onConfirm = onConfirm;
        _networkLogo.SetSprite(LOGO_SPRITE + network.ToString().ToLower());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _okButton.OnClickUIItem += OnOkButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _okButton.OnClickUIItem -= OnOkButtonPressed;
    }

    private void OnOkButtonPressed(tk2dUIItem item)
    {
        CloseWithEvent();
        _onConfirm(item);
    }
}
