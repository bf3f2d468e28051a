// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): plays no video, prints what it was asked and reports every video watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            Console.WriteLine("[ads] initialize " + gameId);
            isInitialized = true;
        }

        /// <summary>A video is ready as soon as the plug-in is initialized, and not while one plays.</summary>
        public static bool IsReady(string placementId = null)
        {
            return isInitialized && !isShowing;
        }

        /// <summary>The result comes the next frame, as the plug-in answers after its video closes.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ads] show " + placementId);
            if (!IsReady(placementId))
            {
                StubsCommon.NextFrame.Post(() => Report(options, ShowResult.Failed));
                return;
            }
            isShowing = true;
            StubsCommon.NextFrame.Post(() =>
            {
                isShowing = false;
                Report(options, ShowResult.Finished);
            });
        }

        private static void Report(ShowOptions options, ShowResult result)
        {
            Console.WriteLine("[ads] video " + result);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
