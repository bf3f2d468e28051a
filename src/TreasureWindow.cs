/*
 * Shows a set of rewards and, when the take button is pressed, either closes at once or first
 * posts a wall message through the shared social worker and waits for the progress indication to
 * finish. Initalize fills the panel, decides whether the share checkbox is shown and ticked, and
 * sends one analytics event per reward. OnEnable and OnDisable pair the subscriptions to the
 * post-finished, click and indication events, so the social worker has to be fetched before the
 * first subscription. The post that was sent is kept so that only its own completion report ends
 * the indication, and in test mode a coroutine fakes that report.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UI;
using Mermaid;
using Common;

public class TreasureWindow : WindowWithClose, ITestWindow
{
    [SerializeField]
    private BaseAsyncIndication _indication;

    [SerializeField]
    private tk2dUIToggleButton _shareCheckbox;

    [SerializeField]
    private FixedRewardPanel _panel;

    [SerializeField]
    private tk2dUIItem _takeButton;

    private SocialWorker _socialWorker;

    /// <summary>
    /// The post last sent from this window; OnShareFinished compares incoming completions against
    /// it by reference.
    /// </summary>
    private PostWallData _postWallData;

    /// <summary>
    /// Set only through PrepareTest; when true the checkbox is always offered and TestShare
    /// simulates the post, reporting the outcome held in _testSuccess.
    /// </summary>
    private bool _testMode;
    private bool _testSuccess;


    public void Initalize(List<RewardNodeItem> rewards)
    {
        _panel.RefreshPanel(rewards.ToArray());

        // Sharing is offered only with some network reachability and a logged-in user, and in test
        // mode both checks are skipped. When sharing is not offered the checkbox is hidden and
        // unticked, so the take button just closes.
        bool isEnabled = true;
        if (!_testMode)
        {
            isEnabled = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable) && Integration.IsLogined();
        }
        _shareCheckbox.gameObject.SetActive(isEnabled);
        _shareCheckbox.IsOn = isEnabled;

        SendStartData(rewards);
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Fetched lazily here because the next line subscribes to its event; the cached reference
        // is reused by OnDisable and TryShareAndCloseWindow.
        FindSocialWorker();

        _socialWorker.OnPostFinished += OnShareFinished;
        _takeButton.OnClickUIItem += OnTakeButtonPressed;
        _indication.OnAnimationFinished += OnIndicationAnimationFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _socialWorker.OnPostFinished -= OnShareFinished;
        _takeButton.OnClickUIItem -= OnTakeButtonPressed;
        _indication.OnAnimationFinished -= OnIndicationAnimationFinished;
    }

    private void OnIndicationAnimationFinished(bool success)
    {
        // A failed share leaves the window open; only a successful end closes it.
        if (success)
        {
            CloseWithEvent();
        }
    }

    private void OnTakeButtonPressed(tk2dUIItem obj)
    {
        TryShareAndCloseWindow();
    }

    private void TryShareAndCloseWindow()
    {
        if (_shareCheckbox.IsOn)
        {
            // The per-network sets hold a link, message and picture for each of the three
            // networks, while the constructor's single picture is the one for the currently active
            // network.
            string message = LangManager.GetText(LangElement.ChestOpenPostMessage);

            string picture = PostWallPictures.GetChestPicture(_socialWorker.GetCurrentType());

            PostWallData wallData = new PostWallData(message, "https://apps.facebook.com/YOUR_APP_NAMESPACE/", picture);
            wallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAMESPACE/");
            wallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_ID");
            wallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");

            wallData.MessageSet.Add(SocialNetworkType.Facebook, message);
            wallData.MessageSet.Add(SocialNetworkType.OK, message);
            wallData.MessageSet.Add(SocialNetworkType.VK, message);

            wallData.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetChestPicture(SocialNetworkType.Facebook));
            wallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetChestPicture(SocialNetworkType.OK));
            wallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetChestPicture(SocialNetworkType.VK));

            wallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));
            wallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));

            // Stored before the post is started so the completion handler can match it.
            _postWallData = wallData;

            SendShareData();

            if (_testMode)
            {
                StartCoroutine(TestShare());
            }
            else
            {
                _socialWorker.PostWall(wallData, null);
            }

            // The indication's end is reported later by OnShareFinished, and a successful end
            // closes the window through OnIndicationAnimationFinished.
            _indication.ReportOperationStart();
        }
        else
        {
            CloseWithEvent();
        }
    }

    void OnShareFinished(bool result, PostWallData data)
    {
        // Reference comparison: a completion for any other PostWallData, or one arriving before
        // anything was posted here, is ignored.
        if (_postWallData != null && data == _postWallData)
        {
            _indication.ReportOperationEnd(result);
        }
    }

    #region ITestWindow implementation

    public void PrepareTest(params object[] data)
    {
        // Expects at least two boxed bools: test mode first, then the simulated share outcome;
        // anything else throws on the index or cast.
        _testMode = (bool)data[0];
        _testSuccess = (bool)data[1];
    }

    #endregion

    IEnumerator TestShare()
    {
        // Waits one second, then delivers the stored post itself so it passes the reference check
        // in OnShareFinished.
        yield return new WaitForSeconds(1.0f);

        OnShareFinished(_testSuccess, _postWallData);
    }

    private void SendStartData(List<RewardNodeItem> rewards)
    {
        AppController controller = AppController.GetInstance();

        // One event per reward; a reward type not listed in the switch is still sent, with no
        // label or quantity set.
        foreach (var item in rewards)
        {
            AnalyticsEvent analyEvent = new AnalyticsEvent();

            analyEvent.event_name = "bonus level";
            analyEvent.event_category = "app gift";
            analyEvent.screen = "bag with coins";
            analyEvent.event_id = "7.5";

            switch (item.Type)
            {
                case RewardType.Coins:
                    analyEvent.event_label = "get coins";
                    analyEvent.coin_operations = item.Quantity;
                    break;
                case RewardType.Hoop:
                    analyEvent.event_label = "net";
                    analyEvent.item_operations = item.Quantity;
                    break;
                case RewardType.Dolphin:
                    analyEvent.event_label = "dolphin";
                    analyEvent.item_operations = item.Quantity;
                    break;
                case RewardType.Tornado:
                    analyEvent.event_label = "tornado";
                    analyEvent.item_operations = item.Quantity;
                    break;
                case RewardType.Steps:
                    analyEvent.event_label = "get moves";
                    // Moves and unlimited rewards record the quantity as event_value, coins as
                    // coin_operations, and the three boosters as item_operations.
                    analyEvent.event_value = item.Quantity;
                    break;
                case RewardType.Unlim:
                    analyEvent.event_label = "unlim";
                    analyEvent.event_value = item.Quantity;
                    break;
            }

            analyEvent.value5 = 120;

            controller.AnalyticsSender.SendEvent(analyEvent);
        }
    }

    private void SendShareData()
    {
        AppController controller = AppController.GetInstance();

        AnalyticsEvent analyEvent = new AnalyticsEvent();

        analyEvent.event_name = "bonus level";
        analyEvent.event_category = "wall post";
        analyEvent.screen = "bag with coins";
        analyEvent.event_id = "7.6";
        analyEvent.value5 = 120;
        // The current viral id goes out with this event and is then incremented, so the next share
        // event reports the following number.
        analyEvent.event_count = controller.AnalyticsSender.GetViralId();
        controller.AnalyticsSender.IncreaseViralId();

        controller.AnalyticsSender.SendEvent(analyEvent);
    }

}
