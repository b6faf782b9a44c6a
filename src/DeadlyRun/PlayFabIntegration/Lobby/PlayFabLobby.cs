/*
 * Treats a PlayFab shared group as a multiplayer lobby by polling its data and member list and
 * turning the differences into C# events. Connect marks the lobby active, and Listen then calls
 * UpdateData every two seconds for as long as the lobby stays connected and active. Each poll does
 * several things: it reports a started room and a changed level name, adds new members to Players,
 * drops members who have left, and decides whether the local player still belongs to the group.
 * Disconect clears the active and connected flags. Any poll callback that runs after that resolves
 * to false and stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using DeadlyRun.Core.Players;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.Lobby
{
    /// <summary>
    /// Every request uses SharedGroupId, which starts as null, so it has to be set before Connect
    /// or Listen are used.
    /// </summary>
    public abstract class PlayFabLobby
    {
        protected const string ROOM = "Room";
        protected const string LEVELNAME = "LevelName";

        protected string SharedGroupId = default;
        protected event Action OnLobbyUpdated;

        public bool IsActive { get; protected set; } = false;

        public List<PlayFabFriend> Players { get; private set; } = new();

        private bool connected = false;
        /// <summary>
        /// The setter raises OnConnected only when the value changes from false to true. Setting
        /// true again fires nothing, and switching to false raises no event.
        /// </summary>
        public bool Connected
        {
            get => connected;
            private set
            {
                if (connected == value)
                    return;

                connected = value;

                if (connected)
                {
                    OnConnected?.Invoke();
                }
            }
        }

        public event Action OnConnected;

        public event Action<DisconectReason> OnDisconnected;

        public event Action<PlayFabFriend> OnOtherUserConnected;
        public event Action<PlayFabFriend> OnOtherUserDisconnected;

        protected event Action<string> OnRoomStarted;

        private string cloudLevelName = string.Empty;
        public event Action<string> OnCloudLevelNameChanged;

        public const float UPDATE_INFO_REQUEST_INTERVAL = 2f;

        /// <summary>
        /// Wraps the callback-based PlayFab call in a TaskCompletionSource. The task is true only
        /// when the local player is a member and the lobby is still active. The callback is an
        /// async lambda, so the task may complete after awaited friend loading has finished.
        /// </summary>
        protected async Task<bool> UpdateData()
        {
            var tcs = new TaskCompletionSource<bool>();

            GetSharedGroupDataRequest request = new()
            {
                SharedGroupId = SharedGroupId,
                GetMembers = true,
                Keys = new() { ROOM, LEVELNAME },
            };

            PlayFabClientAPI.GetSharedGroupData(request, async result =>
            {
                // The lobby may have been deactivated while the request was in flight. In that
                // case the result is dropped.
                if (!IsActive)
                {
                    Connected = false;
                    tcs.SetResult(false);
                    return;
                }

                Debug.Log($"Taking data from Shared Group {SharedGroupId} success! {result.Members.Count} players");

                if (result.Data.ContainsKey(ROOM))
                    if (!string.IsNullOrEmpty(result.Data[ROOM].Value))
                    {
                        // A handler of OnRoomStarted can deactivate the lobby, for example through
                        // Disconect. The check after it stops the rest of the update.
                        OnRoomStarted?.Invoke(result.Data[ROOM].Value);

                        if (!IsActive)
                        {
                            tcs.SetResult(false);
                            return;
                        }
                    }

                if (result.Data.ContainsKey(LEVELNAME))
                    if (!string.IsNullOrEmpty(result.Data[LEVELNAME].Value))
                    {
                        // Empty values are skipped, so cloudLevelName is never reset to empty. The
                        // event fires only when the name actually changes.
                        if (result.Data[LEVELNAME].Value != cloudLevelName)
                        {
                            cloudLevelName = result.Data[LEVELNAME].Value;
                            OnCloudLevelNameChanged?.Invoke(cloudLevelName);
                        }
                    }

                for (int i = 0; i < result.Members.Count; i++)
                {
                    // Members already in Players are skipped, so each poll adds only newcomers.
                    if (Players.Find(x => x.PlayFabId == result.Members[i]) != null)
                        continue;

                    // The local player is built from Profile instead of the friends list, and it
                    // does not raise OnOtherUserConnected.
                    if (result.Members[i] == GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId)
                    {
                        PlayFabFriend player = new PlayFabFriend(GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);
                        player.Init(
                            Profile.Data.DisplayName,
                            Profile.Costume.HeadIndex,
                            Profile.Costume.JawIndex,
                            Profile.Costume.Color,
                            Profile.Costume.ClosesClone,
                            Profile.Data.FacebookId,
                            Profile.Data.ShowFbAvatar,
                            Profile.Level.ExpInfo.ExpValue,
                            Profile.Data.Username);
                        Players.Add(player);

                        continue;
                    }

                    // Members who are not in the friends list get a new PlayFabFriend whose data
                    // is loaded before it is added.
                    var friend = GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.GetFriend(result.Members[i]);
                    if (friend == null)
                    {
                        friend = new PlayFabFriend(result.Members[i]);
                        await friend.InitAsync();
                    }
                    Players.Add(friend);
                    friend.ConnectedFromLobbyAction();

                    OnOtherUserConnected?.Invoke(friend);
                }

                // After the adding loop, every current member is in Players, so a larger Players
                // count means someone left. For example, members [A,B,D] and Players [A,B,C]
                // become [A,B,C,D]; 4 > 3, so C is removed.
                if (result.Members.Count < Players.Count)
                {
                    for (int i = 0; i < Players.Count; i++)
                    {
                        if (!result.Members.Contains(Players[i].PlayFabId))
                        {
                            var player = Players[i];

                            Players.Remove(player);
                            player.DisconnectedFromLobbyAction();

                            OnOtherUserDisconnected?.Invoke(player);

                            // Remove shifts later items down, so the index steps back to avoid
                            // skipping one.
                            i--;
                        }
                    }
                }

                // The local player is missing from the group. If it was connected, it has been
                // kicked. If it never connected and the group has more than 3 members, the lobby
                // is full (4 members, for example). Otherwise the poll just returns false, and
                // Connected stays false, which ends Listen's loop.
                if (result.Members.Find(x => x == GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId) == null)
                {
                    tcs.SetResult(false);

                    if (Connected)
                    {
                        Disconect(DisconectReason.Kick);
                        return;
                    }

                    if (result.Members.Count > 3)
                    {
                        Disconect(DisconectReason.LobbyFull);
                        return;
                    }

                    return;
                }
                else
                {
                    Connected = true;

                    OnLobbyUpdated?.Invoke();
                }

                tcs.SetResult(true);
            }, error =>
            {
                // Any request failure disconnects with ServerError and resolves the task as false.
                Debug.LogError($"Taking data from Shared Group failed! {error.ErrorMessage}");

                Disconect(DisconectReason.ServerError);

                tcs.SetResult(false);
            });

            return await tcs.Task;
        }

        public enum DisconectReason
        {
            LobbyFull,
            Kick,
            ConnectionTimeOut,
            Self,
            ServerError,
            RaceStart,
            Other
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The loop only runs if the first
        /// UpdateData sets Connected. Each pass checks the flags again after the delay, so a
        /// disconnect during the wait skips the next request.
        /// </summary>
        protected async void Listen(bool startWait)
        {
            Debug.Log("Starting listening lobby data!");
            if (startWait)
                await TaskEx.Delay(2000);

            await UpdateData();

            while (Connected && IsActive)
            {
                await TaskEx.Delay(2000);
                if (Connected && IsActive)
                    await UpdateData();
            }

            Debug.Log($"Stop listening lobby data!");
        }

        /// <summary>
        /// Resolves to null on failure instead of throwing, so callers must check the result.
        /// </summary>
        private Task<RemoveSharedGroupMembersResult> KickPlayersAsync(List<string> membersToKick)
        {
            var tcs = new TaskCompletionSource<RemoveSharedGroupMembersResult>();

            RemoveSharedGroupMembersRequest request = new()
            {
                SharedGroupId = this.SharedGroupId,
                PlayFabIds = membersToKick,
            };

            PlayFabClientAPI.RemoveSharedGroupMembers(request, result =>
            {
                Debug.Log($"Remove Players from Shared Group success!");

                tcs.SetResult(result);
            }, error =>
            {
                Debug.LogError($"Remove Players from Shared Group failed! {error.ErrorMessage}");

                tcs.SetResult(null);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Fire and forget: the outcome is only logged.
        /// </summary>
        protected void KickPlayers(List<string> membersToKick)
        {
            RemoveSharedGroupMembersRequest request = new()
            {
                SharedGroupId = this.SharedGroupId,
                PlayFabIds = membersToKick,
            };

            PlayFabClientAPI.RemoveSharedGroupMembers(request, result =>
            {
                Debug.Log($"Remove Players from Shared Group success!");
            }, error =>
            {
                Debug.LogError($"Remove Players from Shared Group failed! {error.ErrorMessage}");
            });
        }

        /// <summary>
        /// Listeners are told about each removal before the server request is sent, so they see it
        /// even if the request fails. Players is not changed here; the next poll that finds these
        /// members missing removes them.
        /// </summary>
        protected void KickPlayers(List<PlayFabFriend> membersToKick)
        {
            membersToKick.ForEach(x =>
            {
                x.DisconnectedFromLobbyAction();
                OnOtherUserDisconnected?.Invoke(x);
            });

            KickPlayers(membersToKick.Select(x => x.PlayFabId).ToList());
        }

        /// <summary>
        /// Unlike the synchronous overload, this one does not call DisconnectedFromLobbyAction on
        /// the kicked friends.
        /// </summary>
        protected async Task KickPlayersAsync(List<PlayFabFriend> membersToKick)
        {
            membersToKick.ForEach(x =>
            {
                OnOtherUserDisconnected?.Invoke(x);
            });

            await KickPlayersAsync(membersToKick.Select(x => x.PlayFabId).ToList());
        }

        /// <summary>
        /// Only marks the lobby active. Connected becomes true later, when a poll finds the local
        /// player in the group.
        /// </summary>
        public virtual void Connect()
        {
            if (IsActive)
                return;

            Debug.Log($"Connect to share group {SharedGroupId}");

            IsActive = true;
        }

        /// <summary>
        /// The guard turns repeated calls into no-ops, so the first reason given wins.
        /// OnDisconnected runs while IsActive is still true. Connected is then cleared without an
        /// event, and clearing IsActive makes any pending poll resolve to false.
        /// </summary>
        public virtual void Disconect(DisconectReason disconectReason)
        {
            if (!IsActive)
                return;

            Debug.Log($"Disconect from share group {SharedGroupId}");

            OnDisconnected?.Invoke(disconectReason);

            GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.Friends.ForEach(x => x.DisconnectedFromLobbyAction());
            Connected = false;

            IsActive = false;
        }
    }
}
