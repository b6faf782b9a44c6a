/*
 * Runs a Photon session. The constructor creates the provider, finds or adds a PhotonEventListener
 * on the AppController's object, subscribes to its events and then connects. JoinedRoom from the
 * listener is raised again as this class's event. When the master client sees a room fill up, it
 * closes and hides the room. OnDisconnect destroys the listener and detaches the handlers. Online,
 * it is reached through the provider's disconnect callback; offline or when idle, Disconnect calls
 * it directly.
 */
using System;
using DeadlyRun.Network.NetworkProviders;
using DeadlyRun.Network.Photon;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.Network.NetworkApplications
{
    public sealed class PhotonNetworkApplication
    {
        public PhotonNetworkProvider NetworkProvider;
        public PhotonEventListener EventListener;

        #region Events

        public event Action JoinedRoom;

        #endregion

        #region Constructors

        public PhotonNetworkApplication()
        {
            NetworkProvider = new PhotonNetworkProvider(this);
            // Reuses an existing listener on the AppController object, so repeated construction
            // does not stack several components.
            EventListener = GameGlobalMonoBehaviour<AppController>.Instance.gameObject.GetComponent<PhotonEventListener>();
            if (EventListener == null)
            {
                EventListener = GameGlobalMonoBehaviour<AppController>.Instance.gameObject.AddComponent<PhotonEventListener>();
            }

            AddListeners();

            // Connect subscribes to EventListener through this instance, so it has to come after
            // the listener is assigned.
            NetworkProvider.Connect();     
        }
        #endregion

        #region Public Methods

        public void Disconnect()
        {
            // Captured before PhotonNetwork.Disconnect, so it records the state from before the
            // request.
            bool online = !PhotonNetwork.offlineMode && (NetworkProvider.IsConnected || NetworkProvider.Connecting);
            PhotonNetwork.Disconnect();
            // Online, OnDisconnect runs from the provider's disconnect callback, which needs the
            // listener until it arrives.
            if (!online)
                OnDisconnect();
        }

        private void AddListeners()
        {
            EventListener.PhotonPlayerConnected += OnPhotonPlayerConnected;
            EventListener.PhotonMaxCccuReached += EventListenerOnPhotonMaxCccuReached;
            EventListener.JoinedRoom += OnJoinedRoom;
            EventListener.PhotonPlayerDisconnected += OnPhotonPlayerDisconnected;
        }

        private void EventListenerOnPhotonMaxCccuReached()
        {
            UnityEngine.Debug.LogError("Max Photon CCU reached!");
        }

        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        private void RemoveListeners()
        {
            EventListener.PhotonPlayerConnected -= OnPhotonPlayerConnected;
            EventListener.JoinedRoom -= OnJoinedRoom;           
        }

        public void OpenRoom()
        {
            PhotonNetwork.room.open = true;
            PhotonNetwork.room.visible = true;
        }

        public void CloseRoom()
        {
            PhotonNetwork.room.open = false;
            PhotonNetwork.room.visible = false;
        }

        private void OnJoinedRoom()
        {
            // Checked because the event has no subscribers until some caller adds one.
            if (JoinedRoom != null)
                JoinedRoom();
        }

        public void OnDisconnect()
        {
            {
                // Destroying the listener ends the relay of Photon callbacks to both this class
                // and the provider.
                UnityEngine.Object.Destroy(  GameGlobalMonoBehaviour<AppController>.Instance.gameObject.GetComponent<PhotonEventListener>());
                RemoveListeners();
            }
        }

        private void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
        {
            // Only the master client changes room settings, so other clients ignore the arrival.
            if (PhotonNetwork.isMasterClient)
            {

                // For example, with maxPlayers 4 the fourth arrival makes playerCount 4, so the
                // room is closed and hidden from matchmaking.
                if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
                {
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.room.visible = false;
                }
            }
        }
        
        public void JoinRandomRoom()
        {
            PhotonNetwork.JoinRandomRoom();         
        }
        #endregion
    }
}
