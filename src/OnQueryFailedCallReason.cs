namespace Assets.Scripts.Metrics
{
    /// <summary>
    /// Step of the sign-in or sync at which SocialWorker gave up.
    /// </summary>
    public enum OnQueryFailedCallReason
    {
        SocialLoginFail,
        GetAppFriends,
        GetInvFriends,
        RefreshData,
        NoInternet,
        SyncAlreadyStarted
    }
}
