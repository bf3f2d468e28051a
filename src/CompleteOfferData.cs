using System;

/// <summary>
/// An offer's data together with what the player did with it.
/// </summary>
public class CompleteOfferData
{
    public OfferData OfferData { get; set; }
    public BaseUserOfferData UserData { get; set; }

    /// <summary>
    /// Within the offer's dates and not held back by the player's data (bought lately, or outside
    /// its auto-disable period).
    /// </summary>
    public bool IsOfferAvaliable(DateTime time)
    {
        return OfferData.IsOfferAvaliable(time) && UserData.IsOfferAvaliable(time, OfferData);
    }

    public void GetCheckpointLevel(out int level, out int season)
    {
        level = OfferData.CheckpointLevel;
        season = OfferData.CheckpointSeason;
    }
}
