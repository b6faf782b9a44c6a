/*
 * Manages the lobby the local player hosts, backed by a PlayFab shared group whose ID is the
 * username kept in local storage. Cloud commands create or reset the group, and PlayFab client
 * calls add members and write the level and room names into the group data. Connect publishes the
 * level name and starts listening. Disconect acts only while the lobby is active: it disconnects
 * through the base class, then kicks everyone but the local player and empties the player list.
 * Callback-based PlayFab calls are wrapped in a TaskCompletionSource, so async callers get a
 * result value instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using DeadlyRun.PlayFabIntegration.CloudCommands;
using DeadlyRun.Utils;

namespace DeadlyRun.PlayFabIntegration.Lobby
{
    public class PlayFabOwnLobby : PlayFabLobby
    {
        public PlayFabOwnLobby()
        {
            // Sets the group ID before Create runs, so calls that use SharedGroupId target the
            // username-named group even if Create is never called.
            SharedGroupId = PlayFabDataTools.GetPlayFabUserNameFromLocalStorage();
        }

        public async Task Create()
        {
            var username = PlayFabDataTools.GetPlayFabUserNameFromLocalStorage();
            var playFabId = PlayFabManager.Instance.PlayFabId;

            // The group is created on the server first, and SharedGroupId is reassigned to the
            // same username only after the command's task completes.
            await new CreateSharedGroupCommand(playFabId, username).Execute();

            SharedGroupId = username;
        }
        
        private async Task ClearAsync()
        {
            // A single entry leaves no one else to kick, so the kick request is skipped, and the
            // list is emptied either way.
            if (Players.Count > 1)
            {
                var otherPlayers = Players.Where(x => x.PlayFabId != PlayFabManager.Instance.PlayFabId).ToList();
                await KickPlayersAsync(otherPlayers);
            }

            Players.Clear();
        }
        
        private void Clear()
        {
            if (Players.Count > 1)
            {
                var otherPlayers = Players.Where(x => x.PlayFabId != PlayFabManager.Instance.PlayFabId).ToList();
                // KickPlayers is not awaited here, so Players.Clear runs as soon as the call
                // returns.
                KickPlayers(otherPlayers);
            }
        
            Players.Clear();
        }

        public async Task Reinit()
        {
            var username = PlayFabDataTools.GetPlayFabUserNameFromLocalStorage();
            var playFabId = PlayFabManager.Instance.PlayFabId;

            await new InitSharedGroupCommand(playFabId, username).Execute();

            // Disconect does nothing unless the lobby is active, so reinitialising an inactive
            // lobby only resets the server group.
            Disconect(DisconectReason.Self);
        }

        public async Task<AddSharedGroupMembersResult> TryToAddPlayer(string userPlayFabId)
        {
            var tcs = new TaskCompletionSource<AddSharedGroupMembersResult>();

            // Refusals and PlayFab errors both return null instead of throwing, so callers must
            // check for null. The cap refuses once four or more players are listed: with 3 the add
            // is attempted, with 4 it is not.
            if (!IsActive)
            {
                return null;
            }
            
            if (Players.Count > 3)
            {
                return null;
            }
        
            var request = new AddSharedGroupMembersRequest
            {
                SharedGroupId = SharedGroupId,
                PlayFabIds = new List<string>
                {
                    userPlayFabId
                }
            };
            PlayFabClientAPI.AddSharedGroupMembers(request,
                result =>
                {
                    Debug.Log("Adding Players to Shared Group success!");
                    tcs.SetResult(result);
                },
                error =>
                {
                    Debug.LogError("Adding Players to Shared Group failed! " + error.ErrorMessage);
                    tcs.SetResult(null);
                });
            
            return await tcs.Task;
        }

        public void Kick(PlayFabFriend friend)
        {
            var friendsToKick = new List<PlayFabFriend>();
            friendsToKick.Add(friend);

            KickPlayers(friendsToKick);
        }

        public override void Disconect(PlayFabLobby.DisconectReason disconectReason)
        {
            if (!IsActive)
            {
                return;
            }
            
            // The base disconnect runs before Clear, so the kicks and the list reset happen only
            // after the base class has handled the disconnect.
            base.Disconect(disconectReason);
            
            Clear();
        }

        public override void Connect()
        {
            base.Connect();
            
            // A null or empty level name from the menu is published as "Random map".
            UpdateLevelName(string.IsNullOrEmpty(MenuFlowController.LevelName) ? "Random map" : MenuFlowController.LevelName);
            Listen(false);
        }

        /// <summary>
        /// Because this is async void, the caller cannot await the room-name write or see its
        /// success flag, which is discarded.
        /// </summary>
        public async void RaceStart(string name)
        {
            await UpdateRoomNameAsync(name);
        }

        private void UpdateRoomName(string name)
        {
            var data = new Dictionary<string, string>
            {
                { PlayFabLobby.ROOM, name }
            };
        
            PlayFabClientAPI.UpdateSharedGroupData(new UpdateSharedGroupDataRequest
                {
                    SharedGroupId = SharedGroupId,
                    Data = data
                },
                result =>
                {
                    Debug.Log("Updating Shared Group room name success");
                },
                error =>
                {
                    Debug.LogError("Updating Shared Group room name failed! " + error.ErrorMessage);
                });
        }

        private async Task<bool> UpdateRoomNameAsync(string name)
        {
            return await UpdateLevelNameAndRoomNameAsync(null, name);
        }

        private async Task<bool> UpdateLevelNameAndRoomNameAsync(string levelName, string roomName)
        {
            var tcs = new TaskCompletionSource<bool>();
            var data = new Dictionary<string, string>();
            // A null argument leaves its key out of the request, so only the non-null keys are
            // written, and passing both as null sends an empty Data dictionary.
            if (levelName != null)
            {
                data.Add(PlayFabLobby.LEVELNAME, levelName);
            }
            if (roomName != null)
            {
                data.Add(PlayFabLobby.ROOM, roomName);
            }

            PlayFabClientAPI.UpdateSharedGroupData(new UpdateSharedGroupDataRequest
                {
                    SharedGroupId = SharedGroupId,
                    Data = data
                },
                result =>
                {
                    Debug.Log("Updating Shared Group data success");
                    tcs.SetResult(true);
                },
                error =>
                {
                    Debug.LogError("Updating Shared Group data failed! " + error.ErrorMessage);
                    tcs.SetResult(false);
                });

            return await tcs.Task;
        }

        /// <summary>
        /// This returns before PlayFab answers, and a failure is only logged, with nothing reported
        /// back to the caller.
        /// </summary>
        public void UpdateLevelName(string name)
        {
            var data = new Dictionary<string, string>
            {
                { PlayFabLobby.LEVELNAME, name }
            };

            PlayFabClientAPI.UpdateSharedGroupData(new UpdateSharedGroupDataRequest
                {
                    SharedGroupId = SharedGroupId,
                    Data = data
                },
                result =>
                {
                    Debug.Log("Updating Shared Group level name success");
                },
                error =>
                {
                    Debug.LogError("Updating Shared Group level name failed! " + error.ErrorMessage);
                });
        }

        private async Task<bool> UpdateLevelNameAsync(string name)
        {
            return await UpdateLevelNameAndRoomNameAsync(name, null);
        }

    }
}
