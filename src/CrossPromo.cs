using System;
using UnityEngine;

namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// The cross promotion of the studio's other games: its banner is shown at most once between
    /// two returns to the app (UserDataHolder's popup flag).
    /// </summary>
    public class CrossPromo
    {
        private static CrossPromo _instance;

        public static CrossPromo Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CrossPromo();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The banner is the promotion's own popup over the game; the callback runs after it.
        /// </summary>
        public void ShowCachedBanner(Action callback)
        {
            if (UserDataHolder.GetCrossPromoShowData().PopupReady)
            {
                UserDataHolder.ReportPopUpShowed();
                Debug.Log("Cross promotion banner: " + CrossPromoType.FunnyFarm);
            }
            if (callback != null)
            {
                callback();
            }
        }
    }
}
