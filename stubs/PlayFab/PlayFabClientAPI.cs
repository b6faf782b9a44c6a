// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabError, PlayFabErrorCode) and its old Android push plugin:
// each call is logged, then answered by the in-process title (PlayFabTitle) on a later frame through EngineLoop.Post.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Every client call is answered in process by PlayFabTitle rather than over HTTP. Call logs
    /// the call name, then on a later frame through EngineLoop.Post runs the work under
    /// PlayFabTitle.Locked, first asking for a session unless the call is a log-in or registration.
    /// It then hands the outcome to the result or the error callback. The error codes are the few
    /// listed here, numbered from zero in this order, not the SDK's numeric codes.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown, InvalidParams, NotAuthenticated, AccountNotFound, AccountBanned, InvalidUsernameOrPassword,
        UsernameNotAvailable, EmailAddressNotAvailable, LinkedAccountAlreadyClaimed, InsufficientFunds,
        InvalidVirtualCurrency, ItemNotFound, WrongPrice, NoRemainingUses, InvalidSharedGroupId, NotAuthorized,
        UsersAlreadyFriends, InvalidReceipt, ReceiptAlreadyUsed, CloudScriptNotFound
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public override string ToString() => Error + ": " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Unlike the SDK, errors come from PlayFabTitle.Failure or from a null, argument or format
        /// exception mapped to InvalidParams, while any other exception escapes the posted action
        /// with no callback at all. The SDK also fills CustomData and sends extraHeaders, both of
        /// which every method here ignores.
        /// </summary>
        static void Call<TReq, TRes>(string name, TReq request, Action<TRes> ok, Action<PlayFabError> fail, Func<TReq, TRes> work, bool open = false)
        {
            Debug.Log("[PlayFab] " + name);
            EngineLoop.Post(() =>
            {
                TRes result = default;
                PlayFabError error = null;
                try
                {
                    result = PlayFabTitle.Locked(() =>
                    {
                        if (!open) PlayFabTitle.RequireSession();
                        return work(request);
                    });
                }
                catch (PlayFabTitle.Failure f) { error = new PlayFabError { Error = f.Code, ErrorMessage = f.Message }; }
                catch (Exception e) when (e is NullReferenceException || e is ArgumentException || e is FormatException)
                { error = new PlayFabError { Error = PlayFabErrorCode.InvalidParams, ErrorMessage = e.Message }; }
                if (error == null) { ok?.Invoke(result); return; }
                Debug.Log("[PlayFab] " + name + " failed: " + error);
                fail?.Invoke(error);
            });
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("LoginWithCustomID", request, resultCallback, errorCallback, PlayFabTitle.LoginWithCustomID, true);
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("LoginWithPlayFab", request, resultCallback, errorCallback, PlayFabTitle.LoginWithPlayFab, true);
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("LoginWithFacebook", request, resultCallback, errorCallback, PlayFabTitle.LoginWithFacebook, true);
        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("RegisterPlayFabUser", request, resultCallback, errorCallback, PlayFabTitle.RegisterPlayFabUser, true);
        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("LinkFacebookAccount", request, resultCallback, errorCallback, PlayFabTitle.LinkFacebookAccount);
        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetAccountInfo", request, resultCallback, errorCallback, PlayFabTitle.GetAccountInfo);
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetPlayerCombinedInfo", request, resultCallback, errorCallback, PlayFabTitle.GetPlayerCombinedInfo);
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("UpdateUserData", request, resultCallback, errorCallback, PlayFabTitle.UpdateUserData);
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetUserData", request, resultCallback, errorCallback, PlayFabTitle.GetUserData);
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("UpdatePlayerStatistics", request, resultCallback, errorCallback, PlayFabTitle.UpdatePlayerStatistics);
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetLeaderboard", request, resultCallback, errorCallback, PlayFabTitle.GetLeaderboard);
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetLeaderboardAroundPlayer", request, resultCallback, errorCallback, PlayFabTitle.GetLeaderboardAroundPlayer);
        /// <summary>
        /// Both currency calls share ModifyCurrency with a sign of 1 or -1 and answer with an empty
        /// result, where the SDK's result reports the new balance and the change.
        /// </summary>
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("AddUserVirtualCurrency", request, resultCallback, errorCallback, r => PlayFabTitle.ModifyCurrency(r.VirtualCurrency, r.Amount, 1));
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("SubtractUserVirtualCurrency", request, resultCallback, errorCallback, r => PlayFabTitle.ModifyCurrency(r.VirtualCurrency, r.Amount, -1));
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("PurchaseItem " + request?.ItemId, request, resultCallback, errorCallback, PlayFabTitle.PurchaseItem);
        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("ConsumeItem", request, resultCallback, errorCallback, PlayFabTitle.ConsumeItem);
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("ValidateGooglePlayPurchase", request, resultCallback, errorCallback, PlayFabTitle.ValidateGooglePlayPurchase);
        public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetSharedGroupData " + request?.SharedGroupId, request, resultCallback, errorCallback, PlayFabTitle.GetSharedGroupData);
        public static void UpdateSharedGroupData(UpdateSharedGroupDataRequest request, Action<UpdateSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("UpdateSharedGroupData " + request?.SharedGroupId, request, resultCallback, errorCallback, PlayFabTitle.UpdateSharedGroupData);
        public static void AddSharedGroupMembers(AddSharedGroupMembersRequest request, Action<AddSharedGroupMembersResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("AddSharedGroupMembers " + request?.SharedGroupId, request, resultCallback, errorCallback, PlayFabTitle.AddSharedGroupMembers);
        public static void RemoveSharedGroupMembers(RemoveSharedGroupMembersRequest request, Action<RemoveSharedGroupMembersResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("RemoveSharedGroupMembers " + request?.SharedGroupId, request, resultCallback, errorCallback, PlayFabTitle.RemoveSharedGroupMembers);
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("GetFriendsList", request, resultCallback, errorCallback, PlayFabTitle.GetFriendsList);
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("AddFriend", request, resultCallback, errorCallback, PlayFabTitle.AddFriend);
        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("RemoveFriend", request, resultCallback, errorCallback, PlayFabTitle.RemoveFriend);
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("ExecuteCloudScript " + request?.FunctionName, request, resultCallback, errorCallback, PlayFabTitle.ExecuteCloudScript);
        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Call("AndroidDevicePushNotificationRegistration", request, resultCallback, errorCallback, PlayFabTitle.RegisterPushToken);
    }

    // The old Android push plugin. There is no device here: the plugin reports itself not ready and gives no token.
    public static class PlayFabAndroidPlugin
    {
        public static void Init(string senderId)
        {
            Debug.Log("[PlayFab] AndroidPlugin.Init " + senderId);
            EngineLoop.Post(() => PlayFabGoogleCloudMessaging._RegistrationReadyCallback?.Invoke(false));
        }

        /// <summary>
        /// Only logs the flag; nothing changes where notifications are routed.
        /// </summary>
        public static void UpdateRouting(bool routeToNotificationArea) => Debug.Log("[PlayFab] AndroidPlugin.UpdateRouting " + routeToNotificationArea);
    }

    public static class PlayFabGoogleCloudMessaging
    {
        public static Action<bool> _RegistrationReadyCallback;
        public static Action<string, string> _RegistrationCallback;
        public static Action<string> _MessageCallback;

        public static void GetToken()
        {
            Debug.Log("[PlayFab] GoogleCloudMessaging.GetToken");
            EngineLoop.Post(() => _RegistrationCallback?.Invoke(null, "No push service on this device"));
        }
    }
}
