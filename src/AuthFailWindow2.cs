using UnityEngine;

/// <summary>
/// Tells why the sign-in gave nothing (e.g. the first sign-in reward was already taken by this
/// account). For a network, its button signs in to it again.
/// </summary>
public class AuthFailWindow2 : WindowWithClose
{
    [SerializeField]
    private TextMeshController _messageText;

    [SerializeField]
    private tk2dUIItem _loginButton;

    private SocialNetworkType _type;

    public void Initalize(SocialNetworkType type, LangElement message)
    {
        _type = type;
        _messageText.Text = LangManager.GetText(message);
        _messageText.Commit();
        _loginButton.gameObject.SetActive(type != SocialNetworkType.None);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _loginButton.OnClickUIItem += OnLoginPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _loginButton.OnClickUIItem -= OnLoginPressed;
    }

    private void OnLoginPressed(tk2dUIItem item)
    {
        CloseWithEvent();
        AppController.GetInstance().SocialWorker.Login(_type);
    }
}
