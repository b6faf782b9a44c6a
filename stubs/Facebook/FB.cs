// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a local sign-in. Init completes, log-in gives a token
// for a local user whose id is kept in the data folder, the Graph API answers for that user, app events are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult { string Error { get; } bool Cancelled { get; } IDictionary<string, object> ResultDictionary { get; } }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppInviteResult : IResult { }

    // Token format "fb-<userId>-<nonce>": the PlayFab stand-in reads the user id from it.
    [Serializable]
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString; UserId = userId; ExpirationTime = expirationTime; Permissions = permissions?.ToList() ?? new List<string>();
        }

        internal static AccessToken Issue(string userId, IEnumerable<string> permissions) =>
            new AccessToken($"fb-{userId}-{Guid.NewGuid():N}", userId, DateTime.Now.AddDays(60), permissions);
    }

    internal class FbResult : IGraphResult, ILoginResult, IAccessTokenRefreshResult, IAppInviteResult
    {
        public string Error { get; init; }
        public bool Cancelled { get; init; }
        public IDictionary<string, object> ResultDictionary { get; init; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; init; }
    }

    public static class FB
    {
        // Stand-in's own: the local Facebook user who logs in next (null: this machine's stored user).
        public static string StandInUserId;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static FB() => EngineLoop.Resetting += () =>
        {
            IsInitialized = false; AccessToken.CurrentAccessToken = null; StandInUserId = null;
        };

        /// <summary>
        /// The onHideUnity and authResponse arguments are ignored, and onHideUnity is never called.
        /// The SDK calls onHideUnity when its own overlays hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) =>
            EngineLoop.Post(() => { IsInitialized = true; Debug.Log("[Facebook] initialized"); onInitComplete?.Invoke(); });

        public static void ActivateApp() => Debug.Log("[Facebook] ActivateApp");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log($"[Facebook] LogAppEvent {logEvent}{(valueToSum.HasValue ? " " + valueToSum : "")}");

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) =>
            Debug.Log($"[Facebook] LogPurchase {logPurchase} {currency} {string.Join(",", parameters ?? new())}");

        /// <summary>
        /// No dialog is shown, so this log-in always succeeds and is never cancelled and never has
        /// an error. The SDK lets the user decline or cancel in its log-in dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var perms = permissions?.ToList();
            EngineLoop.Post(() =>
            {
                AccessToken.CurrentAccessToken = AccessToken.Issue(StandInUserId ?? LocalUserId(), perms);
                var result = new FbResult { AccessToken = AccessToken.CurrentAccessToken };
                Debug.Log($"[Facebook] log-in: user {result.AccessToken.UserId}");
                callback?.Invoke(result);
            });
        }

        // Graph requests: "me" (fields id, name, first_name, last_name) and "me/friends" (no friends here).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The method and formData arguments are ignored, so a POST or DELETE is answered like
            // a GET. The Graph API acts on both.
            EngineLoop.Post(() =>
            {
                var token = AccessToken.CurrentAccessToken;
                var parts = query.TrimStart('/').Split('?');
                var fields = parts.Length > 1
                    ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).SelectMany(p => p.Substring(7).Split(',')).ToList()
                    : new List<string> { "id", "name" };
                FbResult result;
                if (token == null) result = new FbResult { Error = "An active access token must be used to query information about the current user." };
                else if (parts[0] == "me/friends") result = new FbResult { ResultDictionary = { ["data"] = new List<object>() } };
                else if (parts[0] == "me")
                {
                    result = new FbResult();
                    foreach (var f in fields.Append("id"))
                    {
                        object v = f switch
                        {
                            "id" => token.UserId, "name" => UserName(token.UserId), "first_name" => "Local",
                            "last_name" => "User " + Tail(token.UserId), _ => null
                        };
                        if (v != null) result.ResultDictionary[f] = v;
                    }
                }
                else result = new FbResult { Error = $"Unsupported request: {query}" };
                callback?.Invoke(result);
            });
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null) => EngineLoop.Post(() =>
            {
                var old = AccessToken.CurrentAccessToken;
                if (old != null) AccessToken.CurrentAccessToken = AccessToken.Issue(old.UserId, old.Permissions);
                callback?.Invoke(old == null ? new FbResult { Error = "No current access token" } : new FbResult { AccessToken = AccessToken.CurrentAccessToken });
            });

            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) => EngineLoop.Post(() =>
            {
                Debug.Log($"[Facebook] AppInvite {appLinkUrl}");
                callback?.Invoke(IsLoggedIn ? new FbResult() : new FbResult { Error = "Not logged in" });
            });
        }

        private static string Tail(string id) => id.Length > 4 ? id.Substring(id.Length - 4) : id;
        private static string UserName(string id) => "Local User " + Tail(id);

        // This machine's Facebook user: made once, then read back from the data folder.
        private static string LocalUserId()
        {
            string path = Path.Combine(EngineLoop.DataFolder, "facebook_user.txt");
            if (File.Exists(path)) return File.ReadAllText(path).Trim();
            string id = "10" + System.Random.Shared.NextInt64(10_000_000_000_000, 99_999_999_999_999);
            Directory.CreateDirectory(EngineLoop.DataFolder);
            File.WriteAllText(path, id);
            return id;
        }
    }
}
