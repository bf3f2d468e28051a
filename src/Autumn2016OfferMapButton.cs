/*
 * Shows the map entry point for the "Autumn2016" offer. It has a language-dependent icon, a
 * countdown refreshed once a second, and a button that opens the offer window. While enabled it
 * listens for language changes and clicks and runs the timer coroutine. OnDisable removes both
 * handlers and stops the coroutine, so re-enabling does not subscribe twice. When the remaining
 * time leaves its allowed range, the object deactivates itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class Autumn2016OfferMapButton : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite _icon;

    [SerializeField]
    private TextMeshController _timer;

    [SerializeField]
    private tk2dUIItem _button;

    private void OnEnable()
    {
        // Sets the sprite for the current language right away, because the event only fires on
        // later changes.
        OnLanguageChanged();
        LangManager.OnLanguageChanged += OnLanguageChanged;
        _button.OnClickUIItem += ButtonOnClick;
        StartCoroutine(TimerCoroutine());
    }

    private void OnDisable()
    {
        LangManager.OnLanguageChanged -= OnLanguageChanged;
        _button.OnClickUIItem -= ButtonOnClick;
        StopAllCoroutines();
    }

    private void OnLanguageChanged()
    {
        _icon.SetSprite(LangManager.GetCurrentLanguage() == LangType.RU ? "Autumn_Rus_button" : "Autumn_Eng_button");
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
        TimeSpan timer = OfferUserDataHolder.GetAutoDisableTimerToEnd("Autumn2016");
        // The upper bound is the auto-disable period in seconds; for example, 3 days gives 259200.
        // A timer of zero or less, or of 259200 or more, hides the button.
        if (timer.TotalSeconds > 0 && timer.TotalSeconds < OfferUserDataHolder.GetOfferData("Autumn2016").GetAutoDisableDays() * 24f * 3600f)
        {
            _timer.Text = TimerHelper.FormatTimer(timer);
            _timer.ChangeFont(LangManager.GetCurrentFont());
            _timer.Commit();
        }
        else
        {
            // Deactivating the object runs OnDisable, which stops this coroutine.
            gameObject.SetActive(false);
        }
    }

    private void ButtonOnClick(tk2dUIItem obj)
    {
        // The window is shown first and then given the offer id and its data.
        Autumn2016OfferWindow window = AppController.GetInstance().WindowsController.ShowWindow<Autumn2016OfferWindow>(WindowType.Autumn2016);
        BaseOfferWindowInitData initData = new BaseOfferWindowInitData();
        initData.OfferId = "Autumn2016";
        initData.OfferData = OfferUserDataHolder.GetOfferData(initData.OfferId);
        window.Init(initData);
    }
}
