// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels): plain data, answered by PlayFabTitle.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only public fields and no methods, each request or result keeping just some of the fields of
    /// the SDK model of that name, while both enums have the SDK's values.
    /// </summary>
    public enum UserDataPermission { Private, Public }
    public enum CloudScriptRevisionOption { Live, Latest, Specific }

    public class UserDataRecord { public string Value; public DateTime LastUpdated; public UserDataPermission? Permission; }
    public class SharedGroupDataRecord { public string Value; public DateTime LastUpdated; public string LastUpdatedBy; }
    public class ItemInstance { public string ItemInstanceId; public string ItemId; public string DisplayName; public int? RemainingUses; public List<string> BundleContents; }
    public class FriendInfo { public string FriendPlayFabId; public string Username; }
    public class UserAccountInfo { public string PlayFabId; public string Username; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class LogStatement { public string Message; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }

    // Log-ins and accounts
    public class LoginWithCustomIDRequest { public string TitleId; public string CustomId; public bool? CreateAccount; }
    public class LoginWithPlayFabRequest { public string TitleId; public string Username; public string Password; }
    public class LoginWithFacebookRequest { public string TitleId; public string AccessToken; public bool? CreateAccount; }
    /// <summary>
    /// Only the id and the new-account flag; the SDK's result also carries a session ticket and an
    /// entity token.
    /// </summary>
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
    public class RegisterPlayFabUserRequest { public string TitleId; public string Username; public string Password; public string Email; }
    public class RegisterPlayFabUserResult { public string PlayFabId; public string Username; }
    public class LinkFacebookAccountRequest { public string AccessToken; }
    public class LinkFacebookAccountResult { }
    public class GetAccountInfoRequest { public string Username; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }

    /// <summary>
    /// Just four flags, where the SDK's parameters can also ask for statistics, title data, a
    /// player profile and more.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; public bool GetUserData; public bool GetUserInventory; public bool GetUserVirtualCurrency; }
    public class GetPlayerCombinedInfoRequest { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
    }
    public class GetPlayerCombinedInfoResult { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    // User data and statistics
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
    public class UpdateUserDataResult { }
    public class GetUserDataRequest { public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    // Currencies and items
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { }
    public class PurchaseItemRequest { public string ItemId; public int Price; public string VirtualCurrency; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }
    public class ConsumeItemRequest { public string ItemInstanceId; public int ConsumeCount; }
    public class ConsumeItemResult { }
    public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson; public string Signature; }
    public class ValidateGooglePlayPurchaseResult { }

    // Shared groups
    public class GetSharedGroupDataRequest { public string SharedGroupId; public List<string> Keys; public bool? GetMembers; }
    public class GetSharedGroupDataResult { public Dictionary<string, SharedGroupDataRecord> Data; public List<string> Members; }
    public class UpdateSharedGroupDataRequest { public string SharedGroupId; public Dictionary<string, string> Data; }
    public class UpdateSharedGroupDataResult { }
    public class AddSharedGroupMembersRequest { public string SharedGroupId; public List<string> PlayFabIds; }
    public class AddSharedGroupMembersResult { }
    public class RemoveSharedGroupMembersRequest { public string SharedGroupId; public List<string> PlayFabIds; }
    public class RemoveSharedGroupMembersResult { }

    // Friends
    public class GetFriendsListRequest { public bool? IncludeFacebookFriends; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class AddFriendRequest { public string FriendPlayFabId; }
    public class AddFriendResult { }
    public class RemoveFriendRequest { public string FriendPlayFabId; }
    public class RemoveFriendResult { }

    // Cloud script and push
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public CloudScriptRevisionOption? RevisionSelection; }
    /// <summary>
    /// The SDK's result also reports a script error and the execution time; here there is only the
    /// return value and the logs.
    /// </summary>
    public class ExecuteCloudScriptResult { public object FunctionResult; public List<LogStatement> Logs; }
    public class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken; public bool? SendPushNotificationConfirmation; public string ConfirmationMessage; }
    public class AndroidDevicePushNotificationRegistrationResult { }
}
