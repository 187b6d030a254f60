// Stand-in for the Unity Ads SDK (not its code): no ad network is reached, so no ad is ready.
// Only Initialize in test mode, a test's own call, makes a test ad ready, which is watched to the
// end when shown.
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
        private static bool _testMode;

        public static void Initialize(string gameId, bool testMode)
        {
            _testMode = testMode;
        }

        public static bool IsReady()
        {
            return _testMode;
        }

        public static void Show(ShowOptions options)
        {
            Debug.Log("[ads] " + (IsReady() ? "test ad watched" : "no ad"));
            options.resultCallback?.Invoke(IsReady() ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
