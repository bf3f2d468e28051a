/// <summary>
/// When the device memory event is sent.
/// </summary>
public enum MemoryAnalyticsSendReason
{
    Appstart,
    SceneLoaded
}
