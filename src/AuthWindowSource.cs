/// <summary>
/// The window whose friends top led the player to sign in. None: no such window.
/// </summary>
public enum AuthWindowSource
{
    None,
    StartWindowMiniTop,
    WinWindowMiniTop
}
