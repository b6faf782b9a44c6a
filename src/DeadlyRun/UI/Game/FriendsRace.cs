/*
 * A Photon race for a friends lobby: four seats, a 30-second wait for players and a 3-second ready
 * delay. Prepare switches Photon online, listens for connections and counts the local player as
 * the first friend. On the master client, each connecting lobby member is counted too. The room is
 * hidden from public listing once the free seats equal the friends still expected.
 */
using DeadlyRun.Game;
using DeadlyRun.Network.NetworkApplications;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Queue;
using DeadlyRun.Utils;
using System.Linq;
using DeadlyRun.PlayFabIntegration;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Game
{
    public class FriendsRace : Race
    {
        protected override float DelayToMakeEveryonReady => 3f;
        protected override float WaitForPlayersTime => 30f;
        protected override int PlayersCount => 4;

        public override void Prepare(PhotonNetworkApplication application)
        {
            Debug.Log("Prepare Friends Race");
            PhotonNetwork.offlineMode = false;
            application.EventListener.PhotonPlayerConnected += OnPlayerConnected;
            // The local player counts as the first connected friend, before any remote player
            // joins.
            friendsConnected++;
            base.Prepare(application);
        }

        protected int friendsConnected = 0;
        
        private async void OnPlayerConnected(PhotonPlayer player)
        {
            // Only the master client tracks friends and changes room visibility.
            if (PhotonNetwork.isMasterClient)
            {
                Debug.Log("Connected new Player!");
                Debug.Log("Player PlayFabId = " + player.name);

                // Example: PlayersCount 4 and PlayersConnected 2 give 2 remaining seats. With 3
                // lobby members and friendsConnected 1, friendsRemain is 2, so the room is hidden.
                var playersRemain = PlayersCount - PlayersConnected;

                // The Photon player's name is compared with the lobby's PlayFab ids. A joiner who
                // is not in the lobby is not counted as a friend.
                if (PlayFabLobbyController.Instance.Own.Players.Find(x => x.PlayFabId == player.name) != null)
                {
                    friendsConnected++;
                }

                int friendsRemain = PlayFabLobbyController.Instance.Own.Players.Count - friendsConnected;

                if (friendsRemain == playersRemain)
                {
                    PhotonNetwork.room.visible = false;
                }
            }
        }

        protected override void OpenRoom()
        {

            PhotonNetwork.room.open = true;

            // The room is always open to joining, but it is listed only while the lobby leaves
            // seats free. A lobby of 4 hides it, and a lobby of 2 lists it.
            PhotonNetwork.room.visible = PlayFabLobbyController.Instance.Own.Players.Count < PlayersCount;
        }
    }
}
