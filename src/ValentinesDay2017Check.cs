/*
 * Decides when the ValentinesDay2017 offer window opens. IsCanShow needs the level check plus
 * offer and completion-counter availability at the current time. TryOpenOfferWindow then opens the
 * window on alternate level loads, at most once per elapsed day for the daily reason, and for any
 * other reason. Static fields hold the state; the static constructor loads the last daily time
 * from PlayerPrefs once, and SpringFall2017Check's static constructor deletes that key.
 */
using UnityEngine;

public static class ValentinesDay2017Check
{
    /// <summary>
    /// Not persisted, so each run starts by showing the window on its first level load if the offer
    /// is available.
    /// </summary>
    private static bool isOddLevelLoad = true;
    private static System.DateTime lastDailyOpen;
    private const string LAST_DAILY_OPEN_DATE = "valentine_2017_last_daily_open";

    static ValentinesDay2017Check()
    {
        if (PlayerPrefs.HasKey(LAST_DAILY_OPEN_DATE))
        {
            string lastDailyDate = PlayerPrefs.GetString(LAST_DAILY_OPEN_DATE);
            // Read back in the format and culture UpdateLastDailyDate writes with; throws on a
            // malformed value.
            lastDailyOpen = System.DateTime.ParseExact(lastDailyDate, "yyyy.MM.dd HH:mm:ss", null);
        }
        else
        {
            // A default DateTime is used when no date is stored, so the first daily request opens
            // the window.
            lastDailyOpen = new System.DateTime();
        }
    }

    public static void TryOpenOfferWindow(ValentinesDay2017OfferShowReason reason)
    {
        if (IsCanShow())
        {
            if (reason == ValentinesDay2017OfferShowReason.LevelLoad)
            {
                if (isOddLevelLoad)
                {
                    ShowOfferWindow();
                }
                // Alternates only while the offer can show: the first, third and fifth loads open
                // it.
                isOddLevelLoad = !isOddLevelLoad;
            }
            else if (reason == ValentinesDay2017OfferShowReason.Daily)
            {
                // Days is the whole-day count of the span, so 23 hours since the last open is not
                // enough.
                if ((System.DateTime.Now - lastDailyOpen).Days > 0)
                {
                    ShowOfferWindow();
                    UpdateLastDailyDate(System.DateTime.Now);
                }
            }
            else
            {
                ShowOfferWindow();
            }
        }
    }

    private static void UpdateLastDailyDate(System.DateTime newDateTime)
    {
        lastDailyOpen = newDateTime;
        // Saves the time in the same pattern the static constructor parses.
        PlayerPrefs.SetString(LAST_DAILY_OPEN_DATE, lastDailyOpen.ToString("yyyy.MM.dd HH:mm:ss"));
    }

    public static bool IsCanShow()
    {
        OfferData offerData = OfferUserDataHolder.GetOfferData("ValentinesDay2017");
        CompleteOfferData counterData = OfferUserDataHolder.GetCompleteOfferData("ValentinesDay2017");

        bool result =
            UserDataHolder.IsLevelPassed(0, 9, LevelType.Normal) &&
            offerData.IsOfferAvaliable(System.DateTime.Now) &&
            counterData.IsOfferAvaliable(System.DateTime.Now);
        return result;
    }

    private static void ShowOfferWindow()
    {
        ValentinesDay2017OfferWindow window = AppController.GetInstance().WindowsController.ShowWindow<ValentinesDay2017OfferWindow>(WindowType.ValentinesDay2017);
        BaseOfferWindowInitData data = new BaseOfferWindowInitData();
        data.OfferId = "ValentinesDay2017";
        data.OfferData = OfferUserDataHolder.GetOfferData(data.OfferId);
        window.Init(data, null);
    }
}
