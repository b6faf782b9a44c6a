/*
 * Turns PlayFab's callback-based client calls into awaitable Tasks by resolving a
 * TaskCompletionSource inside each success or error callback, and holds the session state that the
 * other calls depend on. Logging in with a stored username and password falls back to registering
 * a new account when PlayFab reports the account missing. Registering takes a uid, retries with a
 * fresh one while the name is taken, then stores the credentials, sets the display name, grants
 * start items and creates a lobby. Facebook login reconnects through FacebookController and
 * retries on failure. User-data and statistic writes, and GetPlayerData, run only after OnLoggedIn
 * or OnRegistred has set LoggedIn, so a login or registration must complete first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using DeadlyRun.Utils;
using DeadlyRun.Social;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Core.Players;
using Facebook.Unity;

namespace DeadlyRun.PlayFabIntegration
{
    /// <summary>
    /// Login state lives on this single shared instance from GameGlobalMonoBehaviour, so every
    /// caller sees the same PlayFabId and LoggedIn.
    /// </summary>
    public class PlayFabManager : GameGlobalMonoBehaviour<PlayFabManager>
    {
        public const string TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";
        public const string USERNAME_PREFIX = "deadlyrun";
        private const string PASSWORD = "Password";
        private const string USERS_COUNT = "UsersCount";

        /// <summary>
        /// Rich-text templates exposed read-only through the properties below; the {DisplayName}
        /// token is kept literally in the stored text.
        /// </summary>
        [SerializeField] private string addToFriendIncommingText = "<color=magenta>{DisplayName}</color> want add you to <color=green>friends</color>.";
        [SerializeField] private string raceInviteIncommingText = "<color=magenta>{DisplayName}</color> want invite you to <color=green>race</color>.";
        [SerializeField] private string addToFriendConfirmationSuccessText = "<color=magenta>{DisplayName}</color> add you to <color=green>friends</color>.";

        public string AddToFriendIncommingText => this.addToFriendIncommingText;
        public string RaceInviteIncommingText => this.raceInviteIncommingText;
        public string AddToFriendConfirmationSuccessText => this.addToFriendConfirmationSuccessText;

        /// <summary>
        /// Set by OnLoggedIn and OnRegistred; GetPlayerData sends this id, so it must be set before
        /// that call.
        /// </summary>
        public string PlayFabId { get; set; }
        /// <summary>
        /// Gate for every server write and for GetPlayerData; when it is false those calls skip the
        /// request instead of failing.
        /// </summary>
        public bool LoggedIn { get; private set; } = false;

        /// <summary>
        /// Cache filled only by a successful GetPlayerData and never cleared here; callers passing
        /// allowUseOldData get this copy back.
        /// </summary>
        private GetPlayerCombinedInfoResult getUserCombinedInfoResult;

        #region LoginLogic

        /// <summary>
        /// Resolves only after registration, start items and lobby creation have all finished; a
        /// taken username restarts the whole method with a new uid, with no limit on the number of
        /// attempts.
        /// </summary>
        public async Task<RegisterPlayFabUserResult> RegisterPlayFabUser(string displayName = "")
        {
            // GenerateUsername
            var userId = await PlayFabUidManager.TakeUid();
            // Same uid-to-name mapping that IsUserExist(uint) uses, so one uid always yields the
            // same PlayFab username.
            string username = PlayFabDataTools.UserId2PlayFabName(userId);
            // Only the exact empty string is replaced; any other value is sent as given.
            if (displayName == string.Empty) displayName = "New Player";

            // Registering
            var request = new RegisterPlayFabUserRequest
            {
                TitleId = TITLE_ID,
                Username = username,
                Password = Guid.NewGuid().ToString("N"),
                Email = "player." + userId + "@players.example",
            };

            // Completed from the PlayFab callbacks, which is how the awaiting caller receives the
            // callback's result.
            var tcs = new TaskCompletionSource<RegisterPlayFabUserResult>();

            async void onSuccess(RegisterPlayFabUserResult result)
            {
                // Must run first: it sets LoggedIn, without which UpdateDataOnServer below would
                // silently skip the DisplayName write.
                this.OnRegistred(result);
                PlayFabDataTools.SetPlayFabUserNameToLocalStorage(username);
                PlayFabDataTools.SetPlayFabPasswordToLocalStorage(request.Password);

                // Not awaited; a failure here is only logged and does not fail the registration.
                this.UpdateDataOnServer("DisplayName", displayName);

                // Take a default inventory
                try { await PlayFabInventory.Instance.GetStartItemsPack(); } catch (Exception exception) { tcs.SetException(exception); return; }

                // Create player lobby
                await PlayFabLobbyController.Instance.Own.Create();

                // Only reached after the lobby is created, so callers get the result with the
                // account fully set up.
                tcs.SetResult(result);
            }

            async void onFail(PlayFabError error)
            {
                // Try again registrating with the next uid if this username is taken; another error fails the registration
                Debug.LogWarning($"{error.ErrorMessage} {request.Username}.");
                // Any error other than a taken username ends the attempt with the PlayFab message
                // as the exception text.
                if (error.Error != PlayFabErrorCode.UsernameNotAvailable) { tcs.SetException(new Exception(error.ErrorMessage)); return; }
                // The nested attempt's result or exception is forwarded, so the outer task
                // completes with whatever the retry produced.
                try { tcs.SetResult(await this.RegisterPlayFabUser(displayName)); } catch (Exception exception) { tcs.SetException(exception); }
                return;
            }

            PlayFabClientAPI.RegisterPlayFabUser(request, onSuccess, onFail);

            return await tcs.Task;
        }

        /// <summary>
        /// Looks up the WeaponryWindow in the loaded scene at call time rather than keeping a
        /// reference, then hands the race connection to it.
        /// </summary>
        public void StartMatchWithFriends()
        {
            var weaponryWindow = GameObject.FindObjectOfType<WeaponryWindow>();
            weaponryWindow.ConnectToFriendsRace();
        }

        /// <summary>
        /// On failure TryToSolveLoginError decides the outcome: for example, AccountNotFound
        /// registers a new account and returns a LoginResult with that PlayFabId and NewlyCreated
        /// true; a ban or any other error yields null, which becomes an exception carrying the
        /// original login message.
        /// </summary>
        public async Task<LoginResult> AsyncLoginOrRegistration(string username)
        {
            var tcs = new TaskCompletionSource<LoginResult>();

            void onSuccess(LoginResult result)
            {
                this.OnLoggedIn(result);
                tcs.SetResult(result);
            }

            async void onFail(PlayFabError error)
            {
                Debug.Log($"Error Play Fab login: {error.ErrorMessage}");

                LoginResult result;
                // Exceptions from the fallback registration are passed on to the caller through
                // the task.
                try { result = await this.TryToSolveLoginError(error); } catch (Exception exception) { tcs.SetException(exception); return; }

                if (result != null)
                    tcs.SetResult(result);
                else
                    tcs.SetException(new Exception(error.ErrorMessage));
            }

            // Reads the locally stored password, passing the PASSWORD constant; registration
            // writes its password to local storage for this login.
            var request = new LoginWithPlayFabRequest
            {
                TitleId = TITLE_ID,
                Username = username,
                Password = PlayFabDataTools.GetPlayFabPasswordFromLocalStorage(PASSWORD),
            };

            Debug.Log($"Login Username: {request.Username}");

            PlayFabClientAPI.LoginWithPlayFab(request, onSuccess, onFail);

            return await tcs.Task;
        }
        #endregion

        #region UpdatingUserData

        /// <summary>
        /// The stored string is whatever T's ToString gives, for example true becomes "True".
        /// </summary>
        public void UpdateData<T>(string key, T value, Action onFail = null)
        {
            this.UpdateDataOnServer(key, value.ToString(), onFail);
        }

        /// <summary>
        /// Does nothing when not logged in, and onFail is not called in that case; data is written
        /// with Public permission.
        /// </summary>
        private void UpdateDataOnServer(string key, string value, Action onFail = null)
        {
            if (this.LoggedIn)
            {
                var request = new UpdateUserDataRequest
                {
                    Data = new Dictionary<string, string>
                    {
                        {key, value}
                    },

                    Permission = UserDataPermission.Public,
                };

                async void onSuccess(UpdateUserDataResult result)
                {
                    Debug.Log($"Updating {key} to {value} succes.");
                }

                async void onError(PlayFabError error)
                {
                    Debug.LogError($"Updating {key} to {value} has error! {error.ErrorMessage}");

                    // onFail is invoked only for a server-side error reported by PlayFab.
                    if (onFail != null) onFail();
                }

                PlayFabClientAPI.UpdateUserData(request, onSuccess, onError);
            }
        }

        /// <summary>
        /// Sends the value as the "Experience" player statistic; same LoggedIn gate and onFail
        /// behaviour as UpdateDataOnServer.
        /// </summary>
        public void UpdateExperienceStatistics(int value, Action onFail = null)
        {
            if (this.LoggedIn)
            {
                var request = new UpdatePlayerStatisticsRequest
                {
                    Statistics = new List<StatisticUpdate>
                    {
                        new StatisticUpdate
                        {
                            StatisticName = "Experience",
                            Value = value
                        }
                    }
                };

                async void onSuccess(UpdatePlayerStatisticsResult result)
                {
                    Debug.Log($"Updating Experience Statistics to {value} succes.");
                }

                async void onError(PlayFabError error)
                {
                    Debug.LogError($"Updating Experience Statistics to {value} has error! {error.ErrorMessage}");

                    if (onFail != null) onFail();
                }

                PlayFabClientAPI.UpdatePlayerStatistics(request, onSuccess, onError);
            }
        }

        /// <summary>
        /// Never throws for a PlayFab error: the task resolves true on success and false on an
        /// error, and it returns false at once without a request when not logged in.
        /// </summary>
        public async Task<bool> UpdateDataAsync(string key, string value)
        {
            var tcs = new TaskCompletionSource<bool>();

            async void onSuccess(UpdateUserDataResult result)
            {
                tcs.SetResult(true);
                Debug.Log($"Updating {key} to {value} succes.");
            }

            async void onError(PlayFabError error)
            {
                tcs.SetResult(false);
                Debug.LogError($"Updating {key} to {value} has error! {error.ErrorMessage}");
            }

            if (this.LoggedIn)
            {
                var request = new UpdateUserDataRequest
                {
                    Data = new Dictionary<string, string>
                {
                    {key, value}
                },

                    Permission = UserDataPermission.Public,
                };

                PlayFabClientAPI.UpdateUserData(request, onSuccess, onError);

                return await tcs.Task;
            }
            else return false;
        }
        /// <summary>
        /// Stored as "True" or "False" through bool.ToString.
        /// </summary>
        public Task<bool> UpdateDataAsync(string key, bool value)
        {
            return this.UpdateDataAsync(key, value.ToString());
        }

        /// <summary>
        /// Stored in the int's ToString form, for example 42 becomes "42".
        /// </summary>
        public Task<bool> UpdateDataAsync(string key, int value)
        {
            return this.UpdateDataAsync(key, value.ToString());
        }

        #endregion

        /// <summary>
        /// CreateAccount is false, so an unknown Facebook account fails instead of creating one;
        /// the failure path reconnects to Facebook and calls this method again with the new token,
        /// repeating as long as Connect keeps returning a token.
        /// </summary>
        public async Task<LoginResult> AsyncLoginFacebook(string tokenString)
        {
            var tcs = new TaskCompletionSource<LoginResult>();

            async void onSuccess(LoginResult result)
            {
                this.OnLoggedIn(result);

                GetPlayerCombinedInfoResult allPlayersData;
                // Bypasses the cache to read the account's username, which is then saved locally
                // for later logins.
                try { allPlayersData = await this.GetPlayerData(false); } catch (Exception exception) { tcs.SetException(exception); return; }
                var username = allPlayersData.InfoResultPayload.AccountInfo.Username;

                PlayFabDataTools.SetPlayFabUserNameToLocalStorage(username);

                tcs.SetResult(result);
            }

            async void onFail(PlayFabError error)
            {
                Debug.LogWarning(error.ErrorMessage);

                FacebookController FBC = GameGlobalMonoBehaviour<FacebookController>.Instance;

                // A fresh Facebook login is made to obtain a new token before retrying.
                ILoginResult fbResult = await FBC.Connect();
                if (fbResult.AccessToken != null)
                {
                    PlayFabDataTools.SetFacebookTokenToLocalStorage(fbResult.AccessToken);
                }
                else
                {
                    // Without a token there is nothing to retry with, so the PlayFab login error
                    // is passed on.
                    tcs.SetException(new Exception(error.ErrorMessage));
                    return;
                }

                try { tcs.SetResult(await this.AsyncLoginFacebook(fbResult.AccessToken.TokenString)); } catch (Exception exception) { tcs.SetException(exception); }
            }

            var request = new LoginWithFacebookRequest
            {
                TitleId = TITLE_ID,

                CreateAccount = false,

                AccessToken = tokenString,
            };

            Debug.Log("Facebook Login");

            PlayFabClientAPI.LoginWithFacebook(request, onSuccess, onFail);

            return await tcs.Task;
        }

        /// <summary>
        /// Logs the error code together with its message.
        /// </summary>
        private void OnError(PlayFabError error)
        {
            Debug.LogWarning($"PF error: {error.Error}, {error.ErrorMessage}");
        }

        /// <summary>
        /// A null result means the error could not be resolved; only AccountNotFound is recovered,
        /// by registering a new account.
        /// </summary>
        private async Task<LoginResult> TryToSolveLoginError(PlayFabError error)
        {
            var tcs = new TaskCompletionSource<LoginResult>();
            switch (error.Error)
            {
                case PlayFabErrorCode.AccountBanned:
                    Debug.LogError($" YOU ARE BANNED!");
                    tcs.SetResult(null);
                    break;
                case PlayFabErrorCode.AccountNotFound:
                    var registerPlayFabUserResult = await this.RegisterPlayFabUser();
                    // Built locally from the registration result, so only PlayFabId and
                    // NewlyCreated are filled in.
                    LoginResult res = new LoginResult();
                    res.PlayFabId = registerPlayFabUserResult.PlayFabId;
                    res.NewlyCreated = true;
                    tcs.SetResult(res);
                    break;
                default:
                    Debug.LogError($"Error logging in player with custom ID: {error.ErrorMessage}");
                    tcs.SetResult(null);
                    break;
            }
            return await tcs.Task;
        }

        /// <summary>
        /// Login and registration leave the same session state: PlayFabId set and LoggedIn true.
        /// </summary>
        private void OnLoggedIn(LoginResult result)
        {
            this.PlayFabId = result.PlayFabId;
            Debug.Log($"Got existing PlayFabID: {this.PlayFabId}");
            this.LoggedIn = true;
        }

        private void OnRegistred(RegisterPlayFabUserResult result)
        {
            this.PlayFabId = result.PlayFabId;
            Debug.Log($"Registred new PlayFabID: {this.PlayFabId}");
            this.LoggedIn = true;
        }

        /// <summary>
        /// The returned error is null on success, the PlayFab error on failure, or a new empty
        /// PlayFabError when not logged in.
        /// </summary>
        public async Task<PlayFabError> LinkFacebook(AccessToken accessToken)
        {
            var tcs = new TaskCompletionSource<PlayFabError>();

            void onSuccess(LinkFacebookAccountResult result)
            {
                async void RelinkDataOnFb()
                {
                    // The task is resolved before the profile and server updates below, so an
                    // awaiting caller may resume before FacebookId is saved.
                    tcs.SetResult(null);
                    if (Profile.Data != null)
                    {
                        Profile.Data.FacebookId = accessToken.UserId;
                        Profile.Data.ShowFbAvatar = true;
                    }
                    // If player linked not his account, so he get over his facebook account
                    // And we need rewrite our filling of facebook account
                    PlayFabDataTools.SetFacebookTokenToLocalStorage(accessToken);
                    // Stores the Facebook user id as public user data; this only succeeds while
                    // LoggedIn is true, which was checked before linking.
                    await this.UpdateDataAsync("FacebookId", accessToken.UserId);
                    Debug.Log("Linked facebook account to playfab");
                }

                RelinkDataOnFb();
            }

            void onFail(PlayFabError error)
            {
                tcs.SetResult(error);

                Debug.Log($"Error linking facebook: {error.ErrorMessage}");
            }

            if (this.LoggedIn)
            {
                var request = new LinkFacebookAccountRequest
                {
                    AccessToken = accessToken.TokenString,
                };

                PlayFabClientAPI.LinkFacebookAccount(request, onSuccess, onFail);

                return await tcs.Task;
            }
            else
            {
                Debug.Log("Cannot link into fb, while not logged in");
                // No request is made; the caller receives a PlayFabError with no fields filled in.
                return new PlayFabError();
            }
        }

        #region Check exist

        /// <summary>
        /// Any error resolves to null, so the IsUserExist overloads treat every failure as the user
        /// not existing.
        /// </summary>
        private async Task<UserAccountInfo> GetUserAccountInfoByName(string username)
        {
            var tcs = new TaskCompletionSource<UserAccountInfo>();

            void onSuccess(GetAccountInfoResult result)
            {
                tcs.SetResult(result.AccountInfo);
            }

            void onFail(PlayFabError error)
            {
                tcs.SetResult(null);
            }

            var request = new GetAccountInfoRequest
            {
                Username = username,
            };

            PlayFabClientAPI.GetAccountInfo(request, onSuccess, onFail);

            return await tcs.Task;
        }

        private async Task<bool> IsUserExist(string name)
        {
            var user = await this.GetUserAccountInfoByName(name);
            return (user != null);
        }

        private async Task<bool> IsUserExist(uint id)
        {
            // Maps the uid to its username with the same mapping used during registration.
            var user = await this.GetUserAccountInfoByName(PlayFabDataTools.UserId2PlayFabName(id));
            return (user != null);
        }
        #endregion

        /// <summary>
        /// Returns null when not logged in; otherwise it requests account info, user data,
        /// inventory and virtual currency, and a successful answer replaces the cache.
        /// </summary>
        public async Task<GetPlayerCombinedInfoResult> GetPlayerData(bool allowUseOldData)
        {
            if (this.LoggedIn)
            {
                if (allowUseOldData && this.getUserCombinedInfoResult != null) return this.getUserCombinedInfoResult;

                var tcs = new TaskCompletionSource<GetPlayerCombinedInfoResult>();

                void onSuccess(GetPlayerCombinedInfoResult result)
                {
                    this.getUserCombinedInfoResult = result;
                    tcs.SetResult(result);
                }

                var request = new GetPlayerCombinedInfoRequest
                {
                    PlayFabId = this.PlayFabId,

                    InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
                    {
                        GetUserAccountInfo = true,
                        GetUserData = true,
                        GetUserInventory = true,
                        GetUserVirtualCurrency = true,
                    },
                };

                // A load error fails the task with the PlayFab message, and the cache keeps its
                // previous value.
                PlayFabClientAPI.GetPlayerCombinedInfo(request, onSuccess,
                    error => { Debug.LogError($"LOADING ERROR! {error.ErrorMessage}"); tcs.SetException(new Exception(error.ErrorMessage)); });

                return await tcs.Task;
            }
            else
            {
                Debug.LogError($"We Dont Logged In Yet!");
                return null;
            }
        }
    }
}
