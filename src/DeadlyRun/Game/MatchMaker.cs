using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.Lobby;
using ExitGames.Client.Photon;
using UnityEngine;

namespace DeadlyRun.Game
{
    /// <summary>
    /// Finds the Photon room of a race and its level. A single-player race gets a local offline
    /// room; otherwise a race joins an open room of its type (and fixed level) or makes one, and a
    /// friends race makes the host's room, which the guests find through the lobby.
    /// </summary>
    public class MatchMaker
    {
        private const string LevelKey = "level";
        private const string TypeKey = "type";
        private const byte MaxPlayers = 4;
        private const string Disconnected = "Disconected from server.";

        private readonly List<string> levels;
        private readonly Analytics.RaceType raceType;
        private readonly string levelName;
        private readonly bool singleMode;
        private PhotonNetworkApplication application;
        private Action<PhotonNetworkApplication, string> onMatch;
        private Action<string> onFail;

        public MatchMaker(IEnumerable<string> levels, Analytics.RaceType raceType, string levelName, bool singleMode)
        {
            this.levels = levels.ToList();
            this.raceType = raceType;
            this.levelName = levelName;
            this.singleMode = singleMode;
        }

        /// <summary>
        /// Calls onMatch with the network application and the level name once this client is in
        /// the room (the room is made closed: the race opens it when it is ready), or onFail with
        /// the reason.
        /// </summary>
        public void Make(Action<PhotonNetworkApplication, string> onMatch, Action<string> onFail)
        {
            this.onMatch = onMatch;
            this.onFail = onFail;
            // Offline mode is set before the application connects, so a single-player race never
            // reaches for the server.
            PhotonNetwork.offlineMode = singleMode;
            // Other clients know this player by its PlayFab id.
            PhotonNetwork.playerName = PlayFabManager.Instance.PlayFabId;
            application = new PhotonNetworkApplication();
            var listener = application.EventListener;
            listener.JoinedRoom += OnJoinedRoom;
            listener.PhotonRandomJoinFailed += OnRandomJoinFailed;
            listener.PhotonJoinRoomFailed += OnFailed;
            listener.PhotonCreateRoomFailed += OnFailed;
            application.NetworkProvider.OnConnectFail += Fail;
            // A connection lost before the room is joined fails the match as the race does later.
            application.NetworkProvider.OnDisconnect += OnDisconnected;
            if (singleMode)
            {
                CreateRoom();
            }
            else
            {
                listener.JoinedLobby += FindRoom;
            }
        }

        private string ChosenLevel => string.IsNullOrEmpty(levelName) ? levels[UnityEngine.Random.Range(0, levels.Count)] : levelName;

        private void FindRoom()
        {
            application.EventListener.JoinedLobby -= FindRoom;
            if (raceType == Analytics.RaceType.Friends)
            {
                var foreign = PlayFabLobbyController.Instance.Foreign;
                if (foreign != null && !string.IsNullOrEmpty(foreign.roomName))
                {
                    PhotonNetwork.JoinRoom(foreign.roomName);
                }
                else
                {
                    CreateRoom();
                }
                return;
            }
            var expected = new Hashtable { { TypeKey, raceType.ToString() } };
            if (!string.IsNullOrEmpty(levelName))
            {
                expected.Add(LevelKey, levelName);
            }
            PhotonNetwork.JoinRandomRoom(expected, MaxPlayers);
        }

        private void CreateRoom()
        {
            PhotonNetwork.CreateRoom(null, new RoomOptions
            {
                maxPlayers = MaxPlayers,
                isOpen = false,
                isVisible = false,
                customRoomProperties = new Hashtable { { TypeKey, raceType.ToString() }, { LevelKey, ChosenLevel } }
            }, TypedLobby.Default);
        }

        private void OnRandomJoinFailed(object[] codeAndMessage)
        {
            CreateRoom();
        }

        private void OnJoinedRoom()
        {
            Unsubscribe();
            if (raceType == Analytics.RaceType.Friends && PhotonNetwork.isMasterClient && !singleMode)
            {
                // The lobby's Room key sends the guests to this room.
                PlayFabLobbyController.Instance.Own.RaceStart(PhotonNetwork.room.name);
            }
            var level = PhotonNetwork.room.customProperties[LevelKey] as string ?? ChosenLevel;
            Debug.Log($"Match made: room {PhotonNetwork.room.name}, level {level}");
            onMatch(application, level);
        }

        private void OnFailed(object[] codeAndMessage)
        {
            Fail(codeAndMessage[1] as string);
        }

        private void OnDisconnected()
        {
            Fail(Disconnected);
        }

        private void Fail(string message)
        {
            Unsubscribe();
            onFail(message);
        }

        private void Unsubscribe()
        {
            var listener = application.EventListener;
            listener.JoinedRoom -= OnJoinedRoom;
            listener.PhotonRandomJoinFailed -= OnRandomJoinFailed;
            listener.PhotonJoinRoomFailed -= OnFailed;
            listener.PhotonCreateRoomFailed -= OnFailed;
            listener.JoinedLobby -= FindRoom;
            application.NetworkProvider.OnConnectFail -= Fail;
            application.NetworkProvider.OnDisconnect -= OnDisconnected;
        }
    }
}
