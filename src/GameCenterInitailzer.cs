using System;

/// <summary>
/// Signs the player in to the platform's game service (Game Center, Google Play game services).
/// This build runs on no such platform, so authentication finishes at once without success.
/// </summary>
public class GameCenterInitailzer
{
    public event Action<bool> OnAuthFinished;

    public bool IsAuthenticated { get; private set; }

    public void Authenticate()
    {
        IsAuthenticated = false;
        if (OnAuthFinished != null)
        {
            OnAuthFinished(IsAuthenticated);
        }
    }
}
