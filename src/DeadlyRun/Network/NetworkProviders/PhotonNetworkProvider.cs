/*
 * Turns PhotonEventListener callbacks into three events: connection established, disconnected, and
 * connect failure with a message string. Connect subscribes eight handlers to the application's
 * listener and starts connecting, but only when not already connected or connecting. The
 * disconnect callback detaches those same eight handlers, has the application tear down its
 * listener, and then raises OnDisconnect. The events start out holding empty delegates, so they
 * can be raised without a null check.
 */
using System;
using DeadlyRun.Network.NetworkApplications;

namespace DeadlyRun.Network.NetworkProviders
{
    public sealed class PhotonNetworkProvider
    {
        private static readonly string BAD_PHOTON_REGION = "Wrong region in multiplayer connection settings";
        private static readonly string PHOTON_OWNERSHIP_REQUEST = "Ownership needed!";
        private static readonly string BAD_INTERNET_CONNECTION_ERROR_MESSAGE = "Please check connection!";
        private static readonly string AUTHENTICATION_ERROR_MESSAGE = "Wrong credentials!";

	    /// <summary>
	    /// Passed as the game version to ConnectUsingSettings in Connect.
	    /// </summary>
	    private const string ProtocolVersion = "0.2.5";

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers is safe.
        /// </summary>
        public event Action OnConnectionEstablished = () => { };
        public event Action OnDisconnect = () => { };
        public event Action<string> OnConnectFail = (a) => { };

        private PhotonNetworkApplication _networkApplication;

        #region Constructor

        public PhotonNetworkProvider(PhotonNetworkApplication networkApplication)
        {
            _networkApplication = networkApplication;
        }

        #endregion

        #region Private methods

        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            // Only ExceptionOnConnect is reported, with the connection-check text; other causes
            // for this callback raise nothing here.
            if(cause == DisconnectCause.ExceptionOnConnect)
            {
                OnConnectionFailed(BAD_INTERNET_CONNECTION_ERROR_MESSAGE);            
            }
        }

        private void OnConnectionFail(DisconnectCause cause)
        {
            // Every cause except MaxCcuReached is reported with the region text; MaxCcuReached is
            // left to OnPhotonMaxCccuReached, which only logs.
            if(cause != DisconnectCause.MaxCcuReached)
            {
                OnConnectionFailed(BAD_PHOTON_REGION);
            }
        }

        private void OnDisconnectedFromPhoton()
        {
            _networkApplication.EventListener.FailedToConnectToPhoton -= OnFailedToConnectToPhoton;
            _networkApplication.EventListener.ConnectionFail -= OnConnectionFail;
            _networkApplication.EventListener.DisconnectedFromPhoton -= OnDisconnectedFromPhoton;
            _networkApplication.EventListener.PhotonInstantiate -= OnPhotonInstantiate;
            _networkApplication.EventListener.ConnectedToMaster -= OnConnnected;
            _networkApplication.EventListener.PhotonMaxCccuReached -= OnPhotonMaxCccuReached;
            _networkApplication.EventListener.CustomAuthenticationFailed -= OnCustomAuthenticationFailed;
            _networkApplication.EventListener.OwnershipRequest -= OnOwnershipRequest;

            // Handlers are detached first, then the application destroys the listener, and only
            // then do subscribers hear of the disconnect.
            _networkApplication.OnDisconnect();
            OnDisconnected();
        }

        private void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            UnityEngine.Debug.Log("PUN object created");
        }

        private void OnPhotonMaxCccuReached()
        {
            UnityEngine.Debug.LogWarning("MAX CCCU REACHED!!");
        }

        private void OnCustomAuthenticationFailed(string debugMessage)
        {
            // The debug text from Photon is dropped and a fixed credentials message is reported
            // instead.
            OnConnectionFailed(AUTHENTICATION_ERROR_MESSAGE);
        }

        private void OnOwnershipRequest(object[] viewAndPlayer)
        {
            // An ownership request is surfaced as a connect failure carrying the ownership text.
            OnConnectionFailed(PHOTON_OWNERSHIP_REQUEST);
        }

        private void OnConnnected()
        {
            OnConnectionEstablished();
        }

        private void OnDisconnected()
        {
            OnDisconnect();
        }

        private void OnConnectionFailed(string error)
        {
            OnConnectFail(error);
        }

        #endregion

        #region Public methods

        public bool IsConnected => PhotonNetwork.connected;
        public bool Connecting => PhotonNetwork.connecting;

        public void Connect()
        {
            // This guard keeps handlers from being added twice while connecting. After a
            // disconnect has removed them, the next Connect adds each of them once again.
            if (!this.IsConnected && !Connecting)
            {
                _networkApplication.EventListener.FailedToConnectToPhoton += OnFailedToConnectToPhoton;
                _networkApplication.EventListener.ConnectionFail += OnConnectionFail;
                _networkApplication.EventListener.DisconnectedFromPhoton += OnDisconnectedFromPhoton;
                _networkApplication.EventListener.PhotonInstantiate += OnPhotonInstantiate;
                _networkApplication.EventListener.ConnectedToMaster += OnConnnected;
                _networkApplication.EventListener.PhotonMaxCccuReached += OnPhotonMaxCccuReached;
                _networkApplication.EventListener.CustomAuthenticationFailed += OnCustomAuthenticationFailed;
                _networkApplication.EventListener.OwnershipRequest += OnOwnershipRequest;

                // Set before connecting, so the client enters the lobby after reaching the master
                // server.
                PhotonNetwork.autoJoinLobby = true;             
                PhotonNetwork.ConnectUsingSettings(ProtocolVersion);
            }
        }

        public void Reconnect(float retryDelay)
        {

        }

        public void Disconnect()
        {
            // When neither connected nor connecting, the call does nothing.
            if (this.IsConnected || this.Connecting)
            {
                PhotonNetwork.Disconnect();
            }
        }
        #endregion
    }
}
