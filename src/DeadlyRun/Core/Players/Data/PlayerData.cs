/*
 * Holds player profile state in memory, built either from the local save by LocalLoad or from the
 * backend's combined player info by Load. The setters of SpentMoney, ShowFbAvatar and Language
 * push each change to the backend through PlayFabManager.UpdateData under the key constants, and
 * UpdateDiplayName does the same for the name. PlayerDataSave is the serializable record that
 * LocalLoad reads. TokenUpdater turns the callback-based Facebook token refresh into a Task that
 * always completes with a token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tools.Ads;
using DeadlyRun.Utils;
using Facebook.Unity;
using JetBrains.Annotations;
using PlayFab.ClientModels;
using UnityEngine;

namespace DeadlyRun.Core.Players.Data
{
    public class PlayerData
    {
        /// <summary>
        /// Keys of the backend user-data entries that Load reads and the setters write.
        /// </summary>
        public const string DISPLAY_NAME = "DisplayName";
        public const string FACEBOOK_ID = "FacebookId";
        public const string SHOW_FB_AVATAR = "ShowFacebookAvatar";
        public const string SPENT_MONEY = "SpentMoney";
        public const string LAST_ROOM_NAME = "LastRoomName";
        public const string LANGUAGE = "Language";
        public const string AB_CUSTOM_DIMENSION = "ABCustomDimension";
        public const string DONATE = "Donate";

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check.
        /// </summary>
        public event Action<string> NameUpdated = (a) => { };

        public string DisplayName { get; private set; }
        public string Username { get; private set; }
        public uint UserID { get; private set; }
        /// <summary>
        /// Writes to the backend only when the value changes; any positive amount also turns off
        /// interstitial ads.
        /// </summary>
        public int SpentMoney
        {
            get { return spentMoney; }
            set
            {
                if (spentMoney == value)
                    return;
                spentMoney = value;
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(SPENT_MONEY, spentMoney);
                if (spentMoney > 0)
                    AdController.Interstitial.Disable();
            }
        }
        public AccessToken FacebookToken { get; private set; }
        public bool ShowFbAvatar
        {
            get { return showFbAvatar; }
            set
            {
                if (value == showFbAvatar)
                    return;

                showFbAvatar = value;
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(SHOW_FB_AVATAR, value);
            }
        }
        public int RandomSeed { get; private set; }
        public int ABCustomDimension { get; private set; }
        public bool IsDonater => SpentMoney > 0;
        /// <summary>
        /// "-" is what Load stores when no Facebook id exists, so it counts as not connected, just
        /// like null or empty.
        /// </summary>
        public bool FbConected => !string.IsNullOrEmpty(FacebookId) && FacebookId != "-";

        public string LastRoomName;

        public string FacebookId;
        private int spentMoney;
        private SystemLanguage language;
        private bool showFbAvatar = true;

        /// <summary>
        /// Every new instance, including the results of both loaders, gets a fresh seed; the seed
        /// kept in PlayerDataSave is not read back.
        /// </summary>
        public PlayerData()
        {
            RefreshSeed();
        }

        /// <summary>
        /// The setter also calls L10n.Prepare and stores the language on the backend; the loaders
        /// assign the field directly, so neither happens on load.
        /// </summary>
        public SystemLanguage Language
        {
            get { return language; }
            set
            {
                language = value;
                GameGlobalMonoBehaviour<L10n>.Instance.Prepare(language);
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(LANGUAGE, value.ToString());
            }
        }

        private List<Reward> _rewardsStack;
        public List<Reward> RewardsStack
        {
            get { return _rewardsStack; }
            private set { _rewardsStack = value; }
        }

        public static PlayerData LocalLoad()
        {
            // The Key of the loaded entry holds the save record.
            var ent = SaveController.LoadLocal<PlayerDataSave>(SaveType.PlayerData);
            var data = ent.Key;
            var ot = data.Token;
            var token = data.Token;
            Debug.Log($"ot = {ot}, token = {token}");
            // Logs only whether a token string exists, not the token string itself.
            Debug.Log($"Loaded Token = {(string.IsNullOrEmpty(token?.TokenString) ? "none" : "present")}");
            // FacebookId comes from the saved token, so without a token it stays null and
            // FbConected is false.
            return new PlayerData
            {
                DisplayName = data.Name,
                FacebookToken = token,
                FacebookId = token?.UserId,
                language = data.Language,
                ABCustomDimension = data.ABCustomDimension
            };
        }

        public void UpdateDiplayName(string newName, bool playerCreation = false)
        {
            // The comparison runs before truncation, so a long name whose first 12 characters
            // match the current name still raises NameUpdated and writes again.
            if (newName.Equals(DisplayName))
                return;
            // Keeps at most 12 characters; for example, a 15-character name is cut to its first
            // 12.
            if (newName.Length > 12) newName = newName.Substring(0, 12);
            DisplayName = newName;
            NameUpdated(newName);
            // During player creation the name is only set locally and announced, not written to
            // the backend.
            if (!playerCreation)
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(DISPLAY_NAME, newName);
        }

        internal static async Task<PlayerData> Load(GetPlayerCombinedInfoResultPayload data)
        {
            SystemLanguage systemLanguage;
            // Both branches give English, so any stored value, or none, yields English.
            switch (PlayFabDataTools.GetValue(data.UserData, LANGUAGE, nameof(SystemLanguage.English)))
            {
                case "English":
                    systemLanguage = SystemLanguage.English;
                    break;
                default:
                    systemLanguage = SystemLanguage.English;
                    break;
            }

            // A player without a group gets a random one in 0..15, written to the backend and kept
            // by the object below.
            var abCustomDimension = PlayFabDataTools.GetValue(data.UserData, AB_CUSTOM_DIMENSION, -1);
            if (abCustomDimension == -1)
            {
                abCustomDimension = UnityEngine.Random.Range(0, 16);
                // Awaited so the backend holds the group before the object is returned.
                await GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateDataAsync(AB_CUSTOM_DIMENSION, abCustomDimension);
            }
            return new PlayerData
            {
                DisplayName = PlayFabDataTools.GetValue(data.UserData, DISPLAY_NAME, ""),
                FacebookId = PlayFabDataTools.GetValue(data.UserData, FACEBOOK_ID, "-"),
                showFbAvatar = PlayFabDataTools.GetValue(data.UserData, SHOW_FB_AVATAR, false),
                SpentMoney = PlayFabDataTools.GetValue(data.UserData, SPENT_MONEY, 0),
                UserID = PlayFabDataTools.PlayFabName2UserId(data.AccountInfo.Username),
                LastRoomName = PlayFabDataTools.GetValue(data.UserData, LAST_ROOM_NAME, "-"),
                Username = data.AccountInfo.Username,
                language = systemLanguage,
                ABCustomDimension = abCustomDimension
            };
        }

        public void PushRewards(List<Reward> rewards)
        {
            // Keeps the caller's list itself, so later changes made through either reference are
            // shared.
            RewardsStack = rewards;
        }

        public void CleanUpRewardsStack()
        {
            // Requires a prior PushRewards, since the stack is null until then; clearing also
            // empties the list the caller passed in.
            RewardsStack.Clear();
        }

        public void RefreshSeed()
        {
            // Next returns a non-negative value below int.MaxValue.
            RandomSeed = new System.Random().Next();
        }

        public override string ToString()
        {
            return $"Name: {DisplayName}, Guid: {Username}, ab: {ABCustomDimension}";
        }
    }
    
    /// <summary>
    /// Serializable record stored locally under SaveType.PlayerData; ForCloud returns this same
    /// object.
    /// </summary>
    [Serializable]
    public class PlayerDataSave : ISaveable<PlayerDataSave>
    {
        public string Name;
        public string Guid;
        public AccessToken Token;
        public bool HasNewClothes;
        public int RandomSeed;
        public int ABCustomDimension { get; private set; }
        public SaveType Type => SaveType.PlayerData;
        public SystemLanguage Language;
        public string LastRoomName;


        public ISaveable ForCloud()
        {
            return this;
        }

        public PlayerDataSave(string name, bool hasNewClothes, string userId, int seed, AccessToken token, SystemLanguage language, int ab, string lastRoomName)
        {
            Name = name;
            Token = token;
            Guid = userId;
            RandomSeed = seed;
            HasNewClothes = hasNewClothes;
            Language = language;
            ABCustomDimension = ab;
            LastRoomName = lastRoomName;
        }

        /// <summary>
        /// Same as the string overload, except the numeric id is stored as its decimal text.
        /// </summary>
        public PlayerDataSave(string name, bool hasNewClothes, uint userId, int seed, AccessToken token, SystemLanguage language, int ab, string lastRoomName)
        {
            Name = name;
            Token = token;
            Guid = userId.ToString();
            RandomSeed = seed;
            HasNewClothes = hasNewClothes;
            Language = language;
            ABCustomDimension = ab;
            LastRoomName = lastRoomName;
        }

        /// <summary>
        /// Defaults for a fresh save: empty name, the device's system language, a random seed, a
        /// random group in 0..15 and id "0".
        /// </summary>
        public PlayerDataSave()
        {
            Name = string.Empty;
            Language = Application.systemLanguage;
            RandomSeed = (int)UnityEngine.Random.Range(0f, float.MaxValue);
            ABCustomDimension = UnityEngine.Random.Range(0, 16);
            Guid = "0";
        }
    }

    /// <summary>
    /// Wraps one Facebook token refresh as a Task.
    /// </summary>
    public class TokenUpdater
    {
        AccessToken oldToken;

        /// <summary>
        /// A TaskCompletionSource completes only once, so each instance serves a single Refresh.
        /// </summary>
        private TaskCompletionSource<AccessToken> task = new TaskCompletionSource<AccessToken>();

        public TokenUpdater(AccessToken oldToken)
        {
            this.oldToken = oldToken;
        }
        
        public Task<AccessToken> Refresh()
        {
            Debug.Log($"Refreshing token... {(string.IsNullOrEmpty(oldToken.TokenString) ? "none" : "present")}");
            // The old token is made current first, so that RefreshCurrentAccessToken refreshes
            // this token.
            AccessToken.CurrentAccessToken = oldToken;
            FB.Mobile.RefreshCurrentAccessToken(Callback);
            return task.Task;
        }

        private void Callback(IAccessTokenRefreshResult result)
        {
            // Success needs a result with no error and a non-empty new token string. Anything else
            // completes with the old token, so the task never faults and awaiting callers always
            // receive a token.
            if (result != null && result.Error == null && result.AccessToken != null &&
                !string.IsNullOrEmpty(result.AccessToken.TokenString))
            {
                Debug.Log("Token refreshed!");
                task.SetResult(result.AccessToken);
            }
            else
            {
                Debug.Log($"Can not refresh token: {result?.Error}");
                task.SetResult(oldToken);
            }
        }
    }
}
