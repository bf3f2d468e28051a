// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): no network; initializes at once and prints each app event it is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
    /// <summary>
    /// Init ignores onHideUnity and authResponse. Events and purchases go to standard error with
    /// invariant-culture numbers, "-" for a missing value to sum, and parameters in braces.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Marks the SDK ready and calls back at once.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Print("Init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Print("ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string value = valueToSum.HasValue ? valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "-";
            Print("LogAppEvent " + logEvent + " value=" + value + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Print("LogPurchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Format(parameters));
        }

        private static string Format(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
        }

        private static void Print(string line)
        {
            Console.Error.WriteLine("[Facebook] " + line);
        }
    }
}
