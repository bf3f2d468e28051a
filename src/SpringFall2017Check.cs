/*
 * Decides when the SpringFall2017 offer window opens. IsCanShow needs the level check to pass and
 * both the offer data and its completion counter to report the offer as available now.
 * TryOpenOfferWindow then opens the window on every other level load, at most once per elapsed day
 * for the daily reason, and for any other reason such as a button press. The state is held in
 * static fields loaded once by the static constructor, and the daily time is also saved in
 * PlayerPrefs.
 */
using UnityEngine;

public static class SpringFall2017Check
{
    /// <summary>
    /// This flag is not saved, so the first level load of each run shows the window if the offer is
    /// available.
    /// </summary>
    private static bool isOddLevelLoad = true;
    private static System.DateTime lastDailyOpen;
    private const string LAST_DAILY_OPEN_DATE = "spring_fall_2017_last_daily_open";

    static SpringFall2017Check()
    {
        // Removes the PlayerPrefs key that ValentinesDay2017Check uses for its daily date.
        DeletePreviousOfferKey();
        if (PlayerPrefs.HasKey(LAST_DAILY_OPEN_DATE))
        {
            string lastDailyDate = PlayerPrefs.GetString(LAST_DAILY_OPEN_DATE);
            // The stored value is read with the same pattern UpdateLastDailyDate writes; a
            // malformed value makes ParseExact throw.
            lastDailyOpen = System.DateTime.ParseExact(lastDailyDate, "yyyy.MM.dd HH:mm:ss", null);
        }
        else
        {
            // DateTime.MinValue is used when nothing is stored, so the first daily check passes.
            lastDailyOpen = new System.DateTime();
        }
    }

    private static void DeletePreviousOfferKey()
    {
        if (PlayerPrefs.HasKey("valentine_2017_last_daily_open"))
        {
            PlayerPrefs.DeleteKey("valentine_2017_last_daily_open");
        }
    }

    public static void TryOpenOfferWindow(SpringFall2017OfferShowReason reason)
    {
        if (IsCanShow())
        {
            if (reason == SpringFall2017OfferShowReason.LevelLoad)
            {
                if (isOddLevelLoad)
                {
                    ShowOfferWindow();
                }
                // The flag flips only while the offer can show; counted from startup, loads 1, 3
                // and 5 open the window.
                isOddLevelLoad = !isOddLevelLoad;
            }
            else if (reason == SpringFall2017OfferShowReason.Daily)
            {
                // TimeSpan.Days counts whole days, so 24 hours must pass: an open at 20:00 allows
                // the next at 20:00 the following day.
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
        PlayerPrefs.SetString(LAST_DAILY_OPEN_DATE, lastDailyOpen.ToString("yyyy.MM.dd HH:mm:ss"));
    }

    public static bool IsCanShow()
    {
        OfferData offerData = OfferUserDataHolder.GetOfferData("SpringFall2017");
        CompleteOfferData counterData = OfferUserDataHolder.GetCompleteOfferData("SpringFall2017");

        bool result =
            UserDataHolder.IsLevelPassed(0, 9, LevelType.Normal) &&
            offerData.IsOfferAvaliable(System.DateTime.Now) &&
            counterData.IsOfferAvaliable(System.DateTime.Now);
        return result;
    }

    private static void ShowOfferWindow()
    {
        SpringFall2017OfferWindow window = AppController.GetInstance().WindowsController.ShowWindow<SpringFall2017OfferWindow>(WindowType.SpringFall2017);
        BaseOfferWindowInitData data = new BaseOfferWindowInitData();
        data.OfferId = "SpringFall2017";
        data.OfferData = OfferUserDataHolder.GetOfferData(data.OfferId);
        window.Init(data, null);
    }
}
