using System;

namespace Assets.MyScripts.Controllers.KeysRunningEvents.Basic
{
    /// <summary>
    /// The "make a word" offer of 2016. OnAuth is what runs after the player signs in from it;
    /// the map sets it to start a sync.
    /// </summary>
    public class MakeWord2016OfferWindow : WindowWithClose
    {
        public static Action OnAuth;
    }
}
