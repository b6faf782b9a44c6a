/*
 * Binds lobby players to the FriendZombie figures found in the scene. Init first frees any earlier
 * binding, collects the figures again and, if the lobby is connected, fills them at once;
 * otherwise it shows a spinner and waits for OnConnected. After that, join events claim a figure
 * and leave events release one. Free releases every figure and removes all three lobby handlers.
 * Because it runs on each Init and on OnDisable, the handlers are never added twice.
 */
using System.Collections.Generic;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Players;
using JetBrains.Annotations;
using System.Linq;
using UnityEngine;

namespace DeadlyRun.UI
{
    public class PlayFabFriendsZombiesView : MonoBehaviour
    {
        public static PlayFabFriendsZombiesView Instance { get; private set; }
        
        [SerializeField]
        private List<FriendZombie> friends;
        [SerializeField]
        private GameObject mainSpiner;

        private PlayFabLobby lobby;

        public void Init(PlayFabLobby lobby)
        {
            // Free runs before the lookup, so the figures released are the ones from the previous
            // Init.
            Free();

            this.lobby = lobby;

            FindPlayersSkeletons();

            // When no spinner was set in the inspector, it is looked up by name.
            if(mainSpiner == null)
                mainSpiner = GameObject.Find("FrindsMainSpinner");

            if(lobby.Connected)
                InitZombies();
            else
            {
                mainSpiner.SetActive(true);

                lobby.OnConnected += InitZombies;
            }

            // Later joins and leaves are tracked whether or not the lobby was already connected.
            lobby.OnOtherUserConnected += OnNewPlayerConnected;
            lobby.OnOtherUserDisconnected += OnOtherPlayerDisconnected;
        }

        private void OnNewPlayerConnected(PlayFabFriend player)
        {
            // Joins that arrive before the lobby connects are ignored; InitZombies later replays
            // every player in lobby.Players.
            if(lobby.Connected)
            {
                // Only the first four figures are searched. A player takes the first free figure
                // whose ForLocalPlayer flag matches IsMe, so the local player never takes a figure
                // meant for others.
                for (int i = 0; i < 4; i++)
                {
                    if(friends[i].IsFree && player.IsMe == friends[i].ForLocalPlayer)
                    {
                        friends[i].Init(player);
                        break;
                    }
                }
            }
        }
        
        private void OnOtherPlayerDisconnected(PlayFabFriend player)
        {
            for (int i = 0; i < 4; i++)
            {
                // The figure bound to the leaving player is found with == and freed; other figures
                // keep their players.
                if(friends[i].friend == player)
                {
                    friends[i].Free();

                    break;
                }
            }
        }

        private void InitZombies()
        {
            // Hides the spinner, then binds every current lobby player through the join handler.
            mainSpiner?.SetActive(false);
            
            foreach (var player in lobby.Players)
            {
                OnNewPlayerConnected(player);
            }
        }

        private void FindPlayersSkeletons()
        {
            friends = FindObjectsOfType<FriendZombie>().ToList();
        }

        [UsedImplicitly]
        void Awake()
        {
            Instance = this;
        }
        
        [UsedImplicitly]
        void OnDisable()
        {
            Free();
        }

        private void Free()
        {
            // Free needs friends to be non-null, since it reads friends.Count before any check.
            for (int i = 0; i < friends.Count; i++)
            {
                friends[i].Free();
            }

            if(lobby != null)
            {
                lobby.OnConnected -= InitZombies;
                lobby.OnOtherUserConnected -= OnNewPlayerConnected;
                lobby.OnOtherUserDisconnected -= OnOtherPlayerDisconnected;
            }
        }
    }
}
