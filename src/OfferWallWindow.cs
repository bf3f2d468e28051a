/*
 * Shows one banner string at a time from the array given to Init, and opens that string as a URL
 * when the banner is tapped. Init resets the position to the first banner and draws it, and the
 * next button steps round the array. The button handlers are attached while the window is enabled
 * and removed when it is disabled.
 */
using UnityEngine;

namespace Assets.MyScripts.Controllers.Offer_Wall
{
    /// <summary>
    /// Shows the offer wall's banners one at a time; tapping one opens its store page.
    /// </summary>
    public class OfferWallWindow : WindowWithClose
    {
        [SerializeField] private tk2dUIItem _bannerButton;
        [SerializeField] private tk2dUIItem _nextButton;
        [SerializeField] private TextMeshController _bannerText;

        private string[] _banners;
        private int _index;

        /// <summary>
        /// Both tap handlers index into the array stored here, so this has to run before the first
        /// tap.
        /// </summary>
        public void Init(string[] banners)
        {
            _banners = banners;
            _index = 0;
            RefreshBanner();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _bannerButton.OnClickUIItem += OnBannerPressed;
            _nextButton.OnClickUIItem += OnNextPressed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _bannerButton.OnClickUIItem -= OnBannerPressed;
            _nextButton.OnClickUIItem -= OnNextPressed;
        }

        private void RefreshBanner()
        {
            _bannerText.SetText(_banners[_index]);
            // The next button shows only when there is another banner to step to.
            _nextButton.gameObject.SetActive(_banners.Length > 1);
        }

        private void OnBannerPressed(tk2dUIItem obj)
        {
            Application.OpenURL(_banners[_index]);
        }

        private void OnNextPressed(tk2dUIItem obj)
        {
            // The index wraps round, so with 3 banners it goes 0, 1, 2, 0.
            _index = (_index + 1) % _banners.Length;
            RefreshBanner();
        }
    }
}
