/*
 * Joins a lobby hosted by another player, whose username serves as the shared group id. Connect
 * polls the lobby data every two seconds until the base class reports a connection, then starts
 * listening, or gives up after about ten seconds. When the room-started event fires, the room name
 * is kept, the lobby is left and a friends match begins.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.Lobby {
    public class PlayFabForeignLobby : PlayFabLobby {
        public const float CONNECTION_REQUEST_INTERVAL = 2;
        public const float CONNECT_TIME_OUT = 10;

        public string roomName { get; private set; }

        float timeFromStartConnection = 0;

        public PlayFabForeignLobby(string username) {
            SharedGroupId = username;
            OnRoomStarted += OnRoomCreated;
        }

        void OnRoomCreated(string roomName) {
            Debug.Log("Start Conection to room " + roomName);
            this.roomName = roomName;
            Disconect(DisconectReason.RaceStart);
            PlayFabManager.Instance.StartMatchWithFriends();
        }

        public override void Connect() {
            base.Connect();
            WaitConnection();
        }

        public async void WaitConnection() {
            float startTime = Time.time;
            while (true) {
                await UpdateData();
                if (Connected) {
                    Listen(true);
                    break;
                }
                // Time is added before the delay, so each wait is counted on the next pass; the
                // timeout check after the delay compares the total so far, e.g. 2 s per pass.
                timeFromStartConnection += Time.time - startTime;
                startTime = Time.time;
                await TaskEx.Delay((int) (1000 * CONNECTION_REQUEST_INTERVAL));
                if (timeFromStartConnection >= CONNECT_TIME_OUT) {
                    Disconect(DisconectReason.ConnectionTimeOut);
                    break;
                }
            }
        }
        public override void Disconect(DisconectReason disconectReason) {
            if (!IsActive) {return;}
            // Unsubscribing first keeps a later room-started event from re-running OnRoomCreated.
            OnRoomStarted -= OnRoomCreated;
            base.Disconect(disconectReason);
            switch (disconectReason) {
                case DisconectReason.Kick:
                case DisconectReason.RaceStart:
                case DisconectReason.ConnectionTimeOut:
                    break;
                // For any other reason, the local player's id is removed from the lobby via
                // KickPlayers.
                default:
                    List<string> idsToRemove = new List<string>();
                    idsToRemove.Add(PlayFabManager.Instance.PlayFabId);
                    KickPlayers(idsToRemove);
                    break;
            }
        }
    }
}
