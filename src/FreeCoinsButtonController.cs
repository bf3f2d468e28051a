using System;
using UnityEngine;

namespace Controllers.Ad
{
    /// <summary>
    /// The map's free coins button: shown while a rewarded video is ready.
    /// </summary>
    [RequireComponent(typeof(tk2dUIItem))]
    public class FreeCoinsButtonController : MonoBehaviour
    {
        public event Action<FreeCoinsButtonController> OnButtonPressed;

        private tk2dUIItem _button;
        private bool _isVisible;

        /// <summary>
        /// Shows or hides the button by the video's readiness. Forced, it sets the state even when
        /// it has not changed.
        /// </summary>
        public void ChangeVisibilityNow(bool force)
        {
            bool isVisible = AdHelper.IsAdLoaded();
            if (force || isVisible != _isVisible)
            {
                _isVisible = isVisible;
                gameObject.SetActive(isVisible);
            }
        }

        private void OnEnable()
        {
            _button = GetComponent<tk2dUIItem>();
            _button.OnClickUIItem += OnClick;
        }

        private void OnDisable()
        {
            _button.OnClickUIItem -= OnClick;
        }

        private void OnClick(tk2dUIItem obj)
        {
            if (OnButtonPressed != null)
            {
                OnButtonPressed(this);
            }
        }
    }
}
