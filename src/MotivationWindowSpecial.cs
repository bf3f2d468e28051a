/*
 * Special-season motivation window that shows the countdown only when fewer than 3 days remain and
 * refreshes the text about once per second. Play sets the special mode and loads the
 * special_season scene.
 */
using System;
using UnityEngine;


public class MotivationWindowSpecial : BaseMotivationWindowSpecial
{
    [SerializeField] private TextMeshController _timerTextMesh;

    private float _timer;
    private bool _timerEnabled;

    private void Start()
    {
        RefreshTimer();
        // GetToEndTimer is read as seconds. For example, 200000 s is about 2.31 days, so the timer
        // is shown. The text is refreshed even while hidden.
        if (new TimeSpan(0,0,AppController.GetInstance().SpecialSeasonChecker.
            GetToEndTimer(Constants.SPECIAL_SEASON_MODE.Key)).TotalDays < 3)
        {
            _timerEnabled = true;
            _timerTextMesh.gameObject.SetActive(true);
        }
        else
        {
            _timerEnabled = false;
            _timerTextMesh.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Once a full second has accumulated, the timer resets to 0 and the text refreshes; any
        // leftover fraction of the frame is discarded.
        if (_timer < 1f)
        {
            _timer += Time.deltaTime;
        }
        else
        {
            _timer = 0f;
            RefreshTimer();
        }
    }

    private void RefreshTimer()
    {
        _timerTextMesh.Text =
            AppController.GetInstance().SpecialSeasonChecker.GetTimerText(Constants.SPECIAL_SEASON_MODE.Key);
        _timerTextMesh.Commit();
    }

    protected override void OnPlayButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().SpecialMode = Constants.SPECIAL_SEASON_MODE.Key;
        AppController.GetInstance().LoadSceneAsync("special_season");
        SendStartAnalytics();
    }
}
