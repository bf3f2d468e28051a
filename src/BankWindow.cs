using UnityEngine;

namespace Source.Scripts
{
    /// <summary>
    /// The coin store: one button per package, each buying through PaymentController.
    /// </summary>
    public class BankWindow : WindowWithClose
    {
        [SerializeField]
        private BasePackageButton[] _packageButtons;
        /// <summary>
        /// The package each button sells, button by button.
        /// </summary>
        [SerializeField]
        private PurchaseType[] _packages;

        private BankWindowReason _reason;

        public void SetReason(BankWindowReason reason)
        {
            _reason = reason;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            for (int i = 0; i < _packageButtons.Length; i++)
            {
                _packageButtons[i].Type = _packages[i];
                _packageButtons[i].Init();
                _packageButtons[i].OnPackageButtonPressed += OnPackageButtonPressed;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            foreach (BasePackageButton button in _packageButtons)
            {
                button.OnPackageButtonPressed -= OnPackageButtonPressed;
            }
        }

        /// <summary>
        /// The purchase goes on in the background; its result opens the reward or failure window.
        /// </summary>
        private void OnPackageButtonPressed(PurchaseType type)
        {
            string referrer = _reason == BankWindowReason.Season ? "season unlock" : "click interface";
            AnalyticsEvent transaction = AnalyticsEvent.GetClickBuy("get coins", type, referrer, AnalyticsSender.Reason);
            AnalyticsSender.TransactionPrevScreen = transaction.screen;
            AppController.GetInstance().AnalyticsSender.SendEvent(transaction);

            AppController.GetInstance().PaymentController.PurchaseItem(type);
        }
    }
}
