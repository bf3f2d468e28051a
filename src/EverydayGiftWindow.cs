/*
 * Shows the daily-bonus window. Init highlights the chosen day's background and labels every day
 * slot. The close button then consumes that day's reward, sends an analytics event and closes the
 * window. Init must run first, because _giftDay stays 0 until Init accepts a day. A day outside
 * the Backgrounds range makes Init close the window at once.
 */
using System;
public class EverydayGiftWindow : BaseWindow
{
    #region prop
    public tk2dUIItem CloseButton;
    public tk2dSprite[] Backgrounds;
    public TextMeshController[] DayText;

    #endregion

    #region pribVar

    /// <summary>
    /// Zero-based day accepted by Init. The close handler reads it to pick both the reward and the
    /// analytics payload.
    /// </summary>
    private int _giftDay = 0;

    #endregion


    #region publFunction

    public void Init(int day)
    {
        // The day is checked against Backgrounds only. DayText is walked on its own, so its length
        // alone decides how many labels get filled.
        if (day >= 0 && day < Backgrounds.Length)
        {
          _giftDay = day;
            // Index 4 gets the separate last-day sprite, and every other day gets the plain violet
            // one.
            if (day != 4)
            {
                Backgrounds[day].SetSprite("bgDailyViolet");
            }
            else
            {
                Backgrounds[day].SetSprite("bgDailyLastViolet");
            }
            string dayText = LangManager.GetText(LangElement.UnlimDays);
            // Only the first '|'-separated piece of the localized text is used as a suffix. For
            // example, slot index 2 reads "3 " followed by that piece.
            string[] texts = dayText.Split(new char[] { '|' });
            string ostTxt = texts[0];
            for (int i = 0; i < DayText.Length; i++)
            {
                if (i != day)
                {
                    DayText[i].Text = (i + 1).ToString() + " " + ostTxt;
                }
                else
                {
                    DayText[i].Text = LangManager.GetText(LangElement.Today);
                }
                DayText[i].Commit();
            }
        }
        else
        {
          // A day outside the Backgrounds range closes the window without changing _giftDay.
          OnWindowClose();
          return;
        }
    }

    #endregion



    #region evns
    void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
    }

    void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        // The reward is consumed before the analytics event is sent and the window closes.
        UserDataHolder.ConsumeDailyBonus(DailyBonusRewards.GetRewardAtDay(_giftDay));
        SendTakeGiftData(_giftDay);
        OnWindowClose();
    }

    private void SendTakeGiftData(int giftDay)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "app daily bonus";
        analyticsEvent.event_category = "app gift";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.screen = "daily bonus";
        // Days 0 to 2 record 10, 30 and 80 in coin_operations. Day 3 records 5 in event_value with
        // a moves label, and day 4 records one item. Any other value keeps the default "get coins"
        // label and sets no amount.
        switch (giftDay)
        {
            case 0: analyticsEvent.coin_operations = 10;
                    analyticsEvent.event_label = "get coins";
                break;
            case 1: analyticsEvent.coin_operations = 30;
                    analyticsEvent.event_label = "get coins";
                break;
            case 2: analyticsEvent.coin_operations = 80;
                    analyticsEvent.event_label = "get coins";
                break;
            case 3: analyticsEvent.event_value = 5;
                    analyticsEvent.event_label = "get moves";
               break;
            case 4: 
                    analyticsEvent.item_operations = 1;
                    analyticsEvent.event_label = "get net";
                break;
        }
        // value4 carries the one-based day, so index 4 is sent as 5.
        analyticsEvent.value4 = _giftDay + 1;
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }
    #endregion
}
