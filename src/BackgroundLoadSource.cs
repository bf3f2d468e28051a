namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// Where a season's map background comes from: the asset bundle cache on the device, or a
    /// download.
    /// </summary>
    public enum BackgroundLoadSource
    {
        AssetBundleCache,
        AssetBundleRemote
    }
}
