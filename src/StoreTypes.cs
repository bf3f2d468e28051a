namespace PlatformData
{
    /// <summary>
    /// Stores named in Payment/OpenIabConfiguration.
    /// </summary>
    public enum StoreTypes
    {
        Android,
        IOS
    }
}
