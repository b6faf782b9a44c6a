// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and shows at once; the result callback
// comes on a later frame with Finished, or with what a test put in Advertisement.StandInResult.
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
        // Stand-in's own: how the ads shown from now on end.
        public static ShowResult StandInResult = ShowResult.Finished;

        static Advertisement() => EngineLoop.Resetting += () => { StandInResult = ShowResult.Finished; isInitialized = false; };

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log($"[Ads] initialized {gameId}{(testMode ? " (test mode)" : "")}");
        }

        public static bool IsReady(string placementId = null) => true;

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            var result = StandInResult;
            Debug.Log($"[Ads] showing {placementId ?? "default"}: {result}");
            EngineLoop.Post(() => options?.resultCallback?.Invoke(result));
        }
    }
}
