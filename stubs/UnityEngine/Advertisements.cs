// Engine stand-in (not Unity): the ad service. It plays nothing and reports every ad as watched.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static int Shown { get; private set; }
        static bool initialized;

        public static bool isSupported { get { return true; } }
        public static void Initialize(string gameId) { initialized = true; }
        public static bool IsReady() { return initialized; }
        public static bool IsReady(string placementId) { return initialized; }
        public static void Show() { Shown++; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Shown++;
            // Calls back Finished at once; Unity Ads calls back only once the ad closes.
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
