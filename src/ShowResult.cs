namespace DefaultNamespace
{
    /// <summary>
    /// How a video ad ended.
    /// </summary>
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }
}
