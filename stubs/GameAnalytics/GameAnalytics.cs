// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): each event is written to the log as one line.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }
    public enum GAResourceFlowType { Undefined, Source, Sink }

    public class GameAnalytics : MonoBehaviour
    {
        private static void Log(string line) => Debug.Log("[GameAnalytics] " + line);

        public static void NewDesignEvent(string eventName) => Log($"design {eventName}");
        public static void NewDesignEvent(string eventName, float eventValue) => Log($"design {eventName} = {eventValue}");

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => Log($"progression {status} {progression01}");
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) =>
            Log($"progression {status} {progression01}:{progression02}");
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03) =>
            Log($"progression {status} {progression01}:{progression02}:{progression03}");
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score) =>
            Log($"progression {status} {progression01}:{progression02} score {score}");

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Log($"resource {flowType} {amount} {currency} {itemType}:{itemId}");

        /// <summary>
        /// The receipt and signature are only checked for presence in the log line and are never
        /// validated. The SDK passes them on for receipt validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) =>
            Log($"business {amount} {currency} {itemType}:{itemId} cart {cartType} receipt {(string.IsNullOrEmpty(receipt) ? "none" : "present")}");

        public static void SetCustomDimension01(string dimension) => Log($"custom dimension 01 = {dimension}");
        public static void SetCustomDimension02(string dimension) => Log($"custom dimension 02 = {dimension}");
    }
}
