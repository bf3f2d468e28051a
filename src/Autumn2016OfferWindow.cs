/*
 * Extends the invite offer window for the offer chosen by the init data. Init picks a background
 * for the current language. Each layout refresh shows one layout per mode with its price, coin
 * count and a countdown. The invite text is set, and an analytics event is sent after the friends
 * window finishes. RefreshLayout uses (int)_mode as one index into _layouts, _itemToPurchase,
 * _priceTextMesh, _coins, _timer and the offer's PurchaseInfo, so all of these must line up by
 * mode. When the countdown reaches zero, the window closes itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class Autumn2016OfferWindow : InviteOfferWindow
{
    [SerializeField]
    private GameObject[] _layouts;

    [SerializeField]
    private TextMeshController[] _priceTextMesh;

    [SerializeField]
    private TextMeshController[] _timer;

    [SerializeField] 
    private tk2dSprite _background;

    [SerializeField]
    private TextMeshController[] _coins;

    public override void Init(BaseOfferWindowInitData data, Action callback = null)
    {
        base.Init(data, callback);
        _background.SetSprite(LangManager.CurrentLanguage == LangType.RU ? "Back_rus" : "Back_eng");
    }

    protected override void RefreshLayout()
    {
        // The mode value doubles as the array index; for example, mode value 1 activates
        // _layouts[1] and hides every other layout.
        int index = (int)_mode;
        for (int i = 0; i < _layouts.Length; i++)
        {
            _layouts[i].SetActive(i == index);
        }

        string price = _paymentController.GetPriceForPackage(_itemToPurchase[index]);
        _priceTextMesh[index].SetText(price);

        int coins = OfferUserDataHolder.GetOfferData(_data.OfferId).PurchaseInfo[index].Coins;
        _coins[index].SetText(coins.ToString());

        // Updates once immediately so the text is correct before the coroutine's first one-second
        // wait.
        UpdateTimer();
        // Each call to RefreshLayout starts another timer coroutine alongside any that are already
        // running.
        StartCoroutine(TimerCoroutine());
    }

    protected override SelectFriendData GetSelectData()
    {
        SelectFriendData data = base.GetSelectData();
        // The invite message uses the Summer2016OfferInviteText entry.
        data.Message = LangManager.GetText(LangElement.Summer2016OfferInviteText);
        return data;
    }

    protected override void OnFriendsWindowFinished(FriendWindowData data, bool success)
    {
        base.OnFriendsWindowFinished(data, success);
        // Facebook and VK send the "invitation" event with the invited count. OK sends a separate
        // "wall post" event without a count. Any other network sends nothing.
        switch (_socialWorker.GetCurrentType())
        {
            case SocialNetworkType.Facebook:
            case SocialNetworkType.VK:
                SendAnalyticsForVkAndFb(data.Count);
                break;
            case SocialNetworkType.OK:
                SendAnalyticsForOk();
                break;
        }
    }

    private void SendAnalyticsForVkAndFb(int count)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "8.10";
        analyticsEvent.event_name = "autumn has come";
        analyticsEvent.event_category = "invitation";
        analyticsEvent.event_label = "get coins";
        // event_count takes the current viral id, and the counter is then increased so the next
        // viral event gets the next value.
        analyticsEvent.event_count = AppController.GetInstance().AnalyticsSender.GetViralId();
        AppController.GetInstance().AnalyticsSender.IncreaseViralId();
        analyticsEvent.value3 = count;
        analyticsEvent.screen = _socialWorker.GetCurrentSocialPrefix();
        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void SendAnalyticsForOk()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "8.11";
        analyticsEvent.event_name = "autumn has come";
        analyticsEvent.event_category = "wall post";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.event_count = AppController.GetInstance().AnalyticsSender.GetViralId();
        AppController.GetInstance().AnalyticsSender.IncreaseViralId();
        analyticsEvent.screen = _socialWorker.GetCurrentSocialPrefix();
        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1);
        }
    }

    private void UpdateTimer()
    {
        TimeSpan timer = OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId);
        // Only the timer text of the current mode's layout is updated.
        TextMeshController timerText = _timer[(int)_mode];
        if (timer.TotalSeconds > 0)
        {
            timerText.Text = String.Format(LangManager.GetText(LangElement.Autumn2016OfferWindowTimer), TimerHelper.FormatTimer(timer));
            timerText.ChangeFont(LangManager.GetCurrentFont());
            timerText.Commit();
        }
        else
        {
            // Closing goes through the same handler as the close button.
            tk2dOnCloseButtonPressed(_closeButton);
        }
    }
}
