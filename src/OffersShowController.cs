/*
 * Decides whether the active offer may be shown for a given trigger, opens its window and records
 * when it was shown. IsOfferWindowAvailable applies the throttle and conditions of the
 * OfferShowCallReason, TryShowOfferWindow builds the window from OfferUserDataHolder data, and
 * SetLastShowTime persists the time through OffersShowDataHolder. Flags in Conditions are set by
 * other scripts and are cleared after a show. Instance, Conditions and the window controller are
 * assigned only in Start, so calls made earlier find them null.
 */
using Source.Scripts;
using UnityEngine;
using System;
using PlatformData;

public class OffersShowController : MonoBehaviour
{


    /// <summary>
    /// Player actions gathered since the last offer; they stay set until Reset.
    /// </summary>
    public class ConditionsForOffer
    {
        public bool IsUserLaunchedGame;
        public bool IsUserBoughtBonus;
        public bool IsUserUsedBonus;
        public bool IsUserUsedLastBonus;
        public bool IsUserBoughtMoves;
        public bool IsUserCancelledBankForBonus;
        public bool IsUserCancelledBankForMoves;


        /// <summary>
        /// Gate for the AfterGame reason: nothing counts unless the game was launched, and then any
        /// one trigger is enough. With IsUserLaunchedGame and IsUserBoughtMoves set and 250 coins
        /// the result is true; with 300 coins that clause fails, because the check is strictly
        /// below 300.
        /// </summary>
        public bool IsAnyConditionsCompleted()
        {
            if (!IsUserLaunchedGame) return false;
            return (IsUserBoughtBonus && IsUserUsedBonus) || IsUserUsedLastBonus || (IsUserBoughtMoves && UserDataHolder.GetCoins() < 300) || IsUserCancelledBankForBonus || IsUserCancelledBankForMoves;
        }

        public void Reset()
        {
            IsUserLaunchedGame = false;
            IsUserBoughtBonus = false;
            IsUserUsedBonus = false;
            IsUserUsedLastBonus = false;
            IsUserBoughtMoves = false;
            IsUserCancelledBankForBonus = false;
            IsUserCancelledBankForMoves = false;
        }
    }

    const int PAUSE_BETWEEN_OFFERS_AFTER_GAME = 60;

    private static OffersShowController _instance;

    public ConditionsForOffer Conditions;
    private WindowsController _windowsController;
    private OffersShowDataHolder _dataHolder;

    public static OffersShowController Instance { get { return _instance; } }


    /// <summary>
    /// Пытается показать оффер. Возвращает true, если оффер получится показать
    /// </summary>
    /// <returns>True, если оффер был показан</returns>
    public bool TryShowOfferWindow(OfferShowCallReason callReason, Action<WindowWithClose> callback)
    {
        // Null or empty means no offer, so availability is not checked at all.
        var offer = OfferUserDataHolder.GetActiveOffer();

        if (!string.IsNullOrEmpty(offer))
        {
            var show = IsOfferWindowAvailable(callReason);
            if (show)
            {
                try
                {
                    // The offer id must equal a WindowType member name; Enum.Parse throws
                    // otherwise, and the catch below logs the exception instead of letting it
                    // propagate.
                    var type = (WindowType) Enum.Parse(typeof(WindowType), offer);
                    var data = new BaseOfferWindowInitData();

                    data.OfferId = offer;
                    data.OfferData = OfferUserDataHolder.GetOfferData(offer);
                    var window = _windowsController.ShowWindow<BaseOfferWindow>(type);
                    window.Init(data);
                    if (callback != null)
                    {
                        window.OnWindowDestroy += callback;
                    }

                    // Recording happens only after the window opened, so a throw from Parse or
                    // ShowWindow skips both the timestamp and the condition reset.
                    OfferUserDataHolder.ReportOfferShowed(offer, DateTime.Now);
                    SetLastShowTime(callReason);
                    Conditions.Reset();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            return show;
        }
        else
        {
            Debug.Log("No active offer!");
        }

        return false;

    }

    /// <summary>
    /// Пытается показать оффер и если оффер успешно показан - не запускает окно банка
    /// </summary>
    public void TryShowOfferOrBankWindow(BankWindowReason reason = BankWindowReason.OpenStore, Action<WindowWithClose> offerOrBankCallback = null)
    {
        // Runs as the offer window's destroy handler, or directly with null when no offer opened.
        // A purchased PaymentOfferWindow goes straight to the caller's callback; anything else
        // opens the bank with the given reason and hands the caller's callback to the bank
        // window's destroy event.
        Action<WindowWithClose> bankCallback = (x) =>
        {
            var offerWindow = x as PaymentOfferWindow;
            if (offerWindow == null || !offerWindow.WasPurchased)
            {
                var bankWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
                bankWindow.SetReason(reason);
                if (offerOrBankCallback != null)
                {
                    bankWindow.OnWindowDestroy += offerOrBankCallback;
                }
            }
            else
            {
                if (offerOrBankCallback != null)
                {
                    offerOrBankCallback(x);
                }
            }
        };

        // BeforeBankOpens is never throttled, so this returns false only when there is no active
        // offer.
        bool inst = TryShowOfferWindow(OfferShowCallReason.BeforeBankOpens, bankCallback);        
        if (!inst)
        {
            bankCallback(null);
        }
    }

    /// <summary>
    /// Only the two throttled reasons store a timestamp and write to PlayerPrefs; the unthrottled
    /// reasons return early, so nothing is saved for them.
    /// </summary>
    private void SetLastShowTime(OfferShowCallReason callReason)
    {
        switch (callReason)
        {
            case OfferShowCallReason.AfterGame:
                _dataHolder.Data.LastShowTimeAfterGame = DateTime.Now;
                break;
            case OfferShowCallReason.StartOrUnpause:
                _dataHolder.Data.LastShowTimeForCommonCondition = DateTime.Now;
                break;
            case OfferShowCallReason.BeforeDailyBonus:
            case OfferShowCallReason.GameStarted:
            case OfferShowCallReason.BeforeBankOpens:
                return;
            default:
                Debug.LogError("No implementation for " + callReason);
                break;
        }

        _dataHolder.WriteData();
    }

    private void SetLastShowTimeAfterGame()
    {
        _dataHolder.Data.LastShowTimeAfterGame = DateTime.Now;
        _dataHolder.WriteData();
    }

    private bool IsOfferWindowAvailable(OfferShowCallReason callReason)
    {
        switch (callReason)
        {
            case OfferShowCallReason.StartOrUnpause:
                // StartOrUnpause needs a full day since the last such show, no open windows and
                // IsLevelPassed(0, 9). An offer shown 20 hours ago gives TotalDays of about 0.83,
                // so it is refused.
                if ((DateTime.Now - _dataHolder.Data.LastShowTimeForCommonCondition).TotalDays < 1 ||
                    _windowsController.GetWindowsCount() > 0 ||
                    !UserDataHolder.IsLevelPassed(0, 9))
                    return false;

                return true;
            case OfferShowCallReason.AfterGame:
                // AfterGame uses its own timestamp: an offer shown 45 minutes ago is inside the
                // 60-minute pause and is refused; past that, the Conditions flags decide.
                if ((DateTime.Now - _dataHolder.Data.LastShowTimeAfterGame).TotalMinutes < PAUSE_BETWEEN_OFFERS_AFTER_GAME ||
                    !UserDataHolder.IsLevelPassed(0, 9))
                    return false;

                return Conditions.IsAnyConditionsCompleted();
            case OfferShowCallReason.AfterPaywall:
                return true;
            case OfferShowCallReason.BeforeDailyBonus:
            case OfferShowCallReason.GameStarted:
            case OfferShowCallReason.BeforeBankOpens:
                return true;
            default:
                Debug.LogError("No implementation for " + callReason);
                return false;
        }
    }

    void Start()
    {
        _instance = this;
        _dataHolder = new OffersShowDataHolder();
        _windowsController = AppController.GetInstance().WindowsController;
        Conditions = new ConditionsForOffer();
    }
}
