/*
 * Displays the lives count, unlimited-lives state and refill timer held by the LivesController
 * singleton. Awake subscribes to its count, tick and timer-type events, and to the level-lost
 * event when a TaskController is set, and OnDestroy unsubscribes from them. Each event leads to
 * UpdateGraphics or UpdateTimer. With the fake-lives flag set, the shown count is one above the
 * real count, capped at 5, until a level is lost.
 */
using System;
using UnityEngine;

public class LivesPanelController : MonoBehaviour
{
	[SerializeField] private TaskController TaskController;
	[SerializeField] private TextMeshController LivesCount;
	[SerializeField]
	private bool TurnOffAtStart;
	[SerializeField] private TextMeshController Timer;
	[SerializeField] private bool IsFakeLives;
    [SerializeField] private tk2dSprite PearlIcon;
    [SerializeField] private GameObject PlusIcon;

    private void Start()
	{
		UpdateGraphics();

		if (TurnOffAtStart)
		{
			gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		if (TaskController != null)
		{
			TaskController.OnLevelLoose += OnLevelLoose;
		}

		LivesController.Instance.OnLivesCountChanged += OnLivesCountChanged;
		LivesController.Instance.OnTimerTicked += UpdateTimer;
		LivesController.Instance.OnLivesTimerTypeChanged += OnLivesTimerTypeChanged;
	}

	private void OnDestroy()
	{
		if (TaskController != null)
		{
			TaskController.OnLevelLoose -= OnLevelLoose;
		}

		LivesController.Instance.OnLivesCountChanged -= OnLivesCountChanged;
        LivesController.Instance.OnTimerTicked -= UpdateTimer;
        LivesController.Instance.OnLivesTimerTypeChanged -= OnLivesTimerTypeChanged;
    }

	private void UpdateGraphics()
	{
		var unlimitedLives = LivesController.Instance.IsUnlimitedLives();
		LivesCount.gameObject.SetActive(!unlimitedLives);
		PlusIcon.gameObject.SetActive(!unlimitedLives);

        PearlIcon.SetSprite(unlimitedLives ? "LivesPearlUnlimited" : "LivesPearlLimited");
        // The timer sits further right when the count and plus icon are hidden.
        Timer.transform.localPosition = unlimitedLives ? new Vector3(160, 0, -22) : new Vector3(135, 0, -22);

        LivesCount.SetText(GetLivesCount().ToString());

        // At five lives the timer is hidden, and UpdateTimer also hides it in the limited case.
        if ( GetLivesCount() == 5 ) {
	        this.Timer.gameObject.SetActive(false);
        }
        
        UpdateTimer(LivesController.Instance.GetTimer());
	}
    	
	private void OnLivesCountChanged()
	{
		UpdateGraphics();
	}

	private void OnLivesTimerTypeChanged(LivesTimerType timerType)
	{
		UpdateGraphics();
	}

	private void OnLevelLoose()
	{
		// After a level is lost, the extra fake life is dropped and the panel redraws the real
		// count.
		IsFakeLives = false;
		UpdateGraphics();
	}

	private void UpdateTimer(int timerSeconds)
	{
        // For 125 seconds, minutes is 2 and seconds is 5, shown as 02:05.
        int minutes = timerSeconds / 60;      
        int seconds = timerSeconds % 60;

        if (!LivesController.Instance.IsUnlimitedLives())
        {
            this.Timer.gameObject.SetActive( GetLivesCount() < 5 );

            string text = string.Empty;

            if (GetLivesCount() < 5)
            {
	            text = string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
            }
            
            Timer.SetText(text);
        }
        else
        {
            // With unlimited lives the timer is always shown and is formatted by TimerHelper
            // rather than as mm:ss.
            this.Timer.gameObject.SetActive(true);
            string text = TimerHelper.FormatTimer(new TimeSpan(0, 0, timerSeconds));
            Timer.SetText(text);
        }
    }

	private int GetLivesCount()
	{
		// A real count of 4 shows as 5, while a real count of 5 stays 5 because of the Min.
		return IsFakeLives ? Mathf.Min(LivesController.Instance.GetLivesCount() + 1, 5) : LivesController.Instance.GetLivesCount();
	}
}
