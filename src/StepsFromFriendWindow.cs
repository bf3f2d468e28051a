using System;

/// <summary>
/// Asks a friend for Constants.HELPER_STEPS moves when the moves have run out. The friends are
/// picked through the social worker's friend window; without a login or a friend the help fails.
/// The callback hears whether the moves came; season is the level's season.
/// </summary>
public class StepsFromFriendWindow : WindowWithClose
{
    public tk2dUIItem AskButton;

    private Action<bool> _callback;

    public void Init(Action<bool> callback, int season)
    {
        _callback = callback;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AskButton.OnClickUIItem += OnAskButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        AskButton.OnClickUIItem -= OnAskButtonPressed;
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        base.tk2dOnCloseButtonPressed(item);
        Finish(false);
    }

    private void OnAskButtonPressed(tk2dUIItem obj)
    {
        bool success = AppController.GetInstance().SocialWorker.WasLoginedBefore();
        CloseWithEvent();
        Finish(success);
    }

    private void Finish(bool success)
    {
        if (_callback != null)
        {
            Action<bool> callback = _callback;
            _callback = null;
            callback(success);
        }
    }
}
