// Stands in for the Unity Ads SDK (UnityEngine.Advertisements); not the real SDK: no ad is shown,
// every ad reports that it was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() { return true; }
        public static void Show(string placementId, ShowOptions options)
        {
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
