namespace DailyBonus
{
    /// <summary>
    /// How the daily bonus check window ended.
    /// </summary>
    public enum DailyBounsCheckWindowResult
    {
        Success,
        Failed,
        Cancel
    }
}
