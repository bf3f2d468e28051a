using System;

/// <summary>
/// Runs the special season's clock. A season runs SPECIAL_SEASON_TIMER_DAYS days from the
/// player's first level in it; when they run out before the reward is won, its levels start
/// over. Only the current special season (Constants.SPECIAL_SEASON_MODE) is offered.
/// </summary>
public class SpecialSeasonChecker
{
    public void RefreshSpecialSeason(SpecialSeasonMode mode)
    {
        if (mode == Constants.SPECIAL_SEASON_MODE.Key && GetToEndTimer(mode) == 0)
        {
            SpecialSeasonUserDataHolder.ResetProgress();
        }
    }

    public bool IsSpecialSeasonAvaliableNow(SpecialSeasonMode mode)
    {
        return mode == Constants.SPECIAL_SEASON_MODE.Key && !SpecialSeasonUserDataHolder.IsRewardToken()
               && GetToEndTimer(mode) > 0;
    }

    /// <summary>
    /// Seconds left; the full time while the player has not started the season.
    /// </summary>
    public int GetToEndTimer(SpecialSeasonMode mode)
    {
        TimeSpan duration = TimeSpan.FromDays(Constants.SPECIAL_SEASON_TIMER_DAYS);
        DateTime? start = SpecialSeasonUserDataHolder.GetStartTime();
        if (start == null)
        {
            return (int)duration.TotalSeconds;
        }
        TimeSpan left = start.Value + duration - DateTime.Now;
        return left > TimeSpan.Zero ? (int)left.TotalSeconds : 0;
    }

    public string GetTimerText(SpecialSeasonMode mode)
    {
        return TimerHelper.FormatTimer(new TimeSpan(0, 0, GetToEndTimer(mode)));
    }
}

// MapGUIController imports these namespaces of the season events; their types are used from files
// without those using lines as well, so they stay in the global namespace.
namespace Assets.MyScripts.Controllers.Seasons_Events.Special_Season
{
}

namespace Assets.MyScripts.Controllers.Seasons_Events.Stars_Collection.Shop_Window
{
}
