/// <summary>
/// The event tracker's app names for the Android and iOS builds.
/// </summary>
public class CustomWorkerAnalyticsInitData
{
    public string AndroidAppId;
    public string IosAppId;
}
