/*
 * Window shown after a level is lost. Back clears the bonus context, closes the window and loads
 * the "map" scene. Replay starts a new battle only while lives remain, and sends a play analytics
 * event first. With no lives, it opens the buy-lives window for a retry instead.
 */
using UnityEngine;

public class LooseWindow : BaseWindow
{
    public tk2dUIItem BackButton;
    public tk2dUIItem ReplayButton;

    private void OnEnable()
    {
        BackButton.OnClickUIItem += OnBackButtonClick;
        ReplayButton.OnClickUIItem += OnReplayButtonClick;
    }

    private void OnDisable()
    {
        BackButton.OnClickUIItem -= OnBackButtonClick;
        ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    }

    private void OnBackButtonClick(tk2dUIItem obj)
    {
	    AppController.GetInstance().isBonusContext = false;
        OnWindowClose();
        AppController.GetInstance().LoadSceneAsync("map");
    }

    private void OnReplayButtonClick(tk2dUIItem obj)
    {
        if (LivesController.Instance.GetLivesCount() > 0)
        {
            // Analytics is sent before closing and starting, while the current season, level and
            // version still describe the lost level.
            SendPlayButtonAnalytics();
            
            OnWindowClose();
            AppController.GetInstance().StartBattle();
        }
        else
        {
            BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Retry);
        }
    }

    private void SendPlayButtonAnalytics()
    {
        AppController app = AppController.GetInstance();
        
        AnalyticsEvent analyticEvent = new AnalyticsEvent();
        
        // if Game is played Firstly (player is lose this level)
        if (!UserDataHolder.IsLevelPlayedBefore(app.currentSeason, app.currentLevel, app.currentLevelVersion))
        {
            analyticEvent.event_name = "new game";
            analyticEvent.event_category = "click start game";

            analyticEvent.screen = "level start";

            // A first-time play reports event 2.2 with a count of 1 and leaves the label unset.
            analyticEvent.event_id = "2.2";
            analyticEvent.event_count = 1;
        } 
        // Player already play this level and lose it
        else
        {
            analyticEvent.event_name = "replay game";
            analyticEvent.event_category = "click start game";
            analyticEvent.event_label = "replay after lose game";

            analyticEvent.screen = "level start";

            analyticEvent.event_id = "2.3";
            // The count is the next attempt number; after 2 recorded attempts it reports 3. value2
            // is 1 if the level was passed before, otherwise 0.
            analyticEvent.event_count = UserDataHolder.GetLevelAttempt(app.currentSeason, app.currentLevel, app.currentLevelVersion) + 1;
            analyticEvent.value2 = UserDataHolder.IsLevelPassed(app.currentSeason, app.currentLevel, app.currentLevelVersion) ? 1 : 0;
        }
	    
	    // Makes the season one-based; season index 0 is sent as 1.
	    analyticEvent.value5 = AppController.GetInstance().currentSeason + 1;
		analyticEvent.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        
        app.AnalyticsSender.SendEvent(analyticEvent);
    }
}
