namespace Assets.Scripts.Metrics
{
    /// <summary>
    /// Why a sync reply was not taken.
    /// </summary>
    public enum OnSyncFailedReason
    {
        NoConnection,
        Timeout,
        EmptyResponse,
        FailInResponse,
        InvalidJson
    }
}
