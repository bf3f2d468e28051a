namespace Assets.MyScripts.Controllers.AppUpdateWindow
{
    /// <summary>
    /// When the map asked for the update prompt.
    /// </summary>
    public enum AppUpdateCallReason
    {
        FromSwitchToMap,
        FromUnpauseApp
    }
}
