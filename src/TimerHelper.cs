using System;

/// <summary>
/// Countdown texts. A negative time shows as zero.
/// </summary>
public static class TimerHelper
{
    /// <summary>
    /// Hours, minutes and seconds, the hours counting whole days too: 1 day 2:03:04 is "26:03:04".
    /// </summary>
    public static string FormatTimer(TimeSpan time)
    {
        time = NotNegative(time);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Days apart from the time of day: "2d 03:04:05"; under a day only the time.
    /// </summary>
    public static string FormatTimerDaysAndTime(TimeSpan time)
    {
        time = NotNegative(time);
        string clock = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
        return time.Days > 0 ? string.Format("{0}d {1}", time.Days, clock) : clock;
    }

    /// <summary>
    /// Whole hours and minutes: "26:03".
    /// </summary>
    public static string FormatTimerHours(TimeSpan time)
    {
        time = NotNegative(time);
        return string.Format("{0:D2}:{1:D2}", (int)time.TotalHours, time.Minutes);
    }

    private static TimeSpan NotNegative(TimeSpan time)
    {
        return time < TimeSpan.Zero ? TimeSpan.Zero : time;
    }
}

// TreasureWindow imports this namespace; the helper's users import none, so it stays global.
namespace Common
{
}
