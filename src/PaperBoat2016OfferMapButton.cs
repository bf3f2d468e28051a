/*
 * Keeps this map button shown only while the level check passes and the PaperBoat2016 offer is
 * inside its auto-disable window. The check runs once a second while the button is enabled, and
 * once on each application unpause. A click opens the offer window and initialises it with the
 * offer's id and data.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PaperBoat2016OfferMapButton : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem _button;

    #region Unity events

    /// <summary>
    /// This is subscribed in Awake and not OnEnable so that unpause still reaches a hidden button,
    /// which runs no coroutine.
    /// </summary>
    private void Awake()
    {
        AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpause;
    }

    private void OnDestroy()
    {
        AppController.GetInstance().OnApplicationUnpaused -= OnApplicationUnpause;
    }

    private void OnEnable()
    {
        _button.OnClickUIItem += ButtonOnClick;
        StartCoroutine(TimerCoroutine());
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= ButtonOnClick;
        StopAllCoroutines();
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateTimer()
    {
        System.TimeSpan timeToEnd = OfferUserDataHolder.GetAutoDisableTimerToEnd("PaperBoat2016");
        float duration = OfferUserDataHolder.GetOfferData("PaperBoat2016").GetAutoDisableDays();
        // The day count is converted to seconds: with 7 days the button shows while 0 < timeToEnd
        // < 604800 s.
        bool isShowButton = UserDataHolder.IsLevelPassed(0, 9, LevelType.Normal) && timeToEnd.TotalSeconds > 0 && timeToEnd.TotalSeconds < duration * 24 * 3600;
        // SetActive is skipped when nothing changes; hiding the object fires OnDisable, which
        // stops this timer until an unpause shows it again.
        if (gameObject.activeSelf != isShowButton)
        {
            gameObject.SetActive(isShowButton);
        }
    }

    #endregion

    #region Event handlers

    private void ButtonOnClick(tk2dUIItem obj)
    {
        PaperBoat2016OfferWindow window = AppController.GetInstance().WindowsController.ShowWindow<PaperBoat2016OfferWindow>(WindowType.PaperBoat2016);
        BaseOfferWindowInitData data = new BaseOfferWindowInitData();
        data.OfferId = "PaperBoat2016";
        data.OfferData = OfferUserDataHolder.GetOfferData(data.OfferId);
        // A null callback means nothing extra runs when the window closes with an event.
        window.Init(data, null);
    }

    private void OnApplicationUnpause()
    {
        UpdateTimer();
    }

    #endregion
}
