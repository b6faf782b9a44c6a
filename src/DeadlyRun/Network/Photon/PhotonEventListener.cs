/*
 * Relays each PUN callback it overrides as a C# event with the same arguments, so plain classes
 * such as the network application and provider can react without being components. Every override
 * invokes its event through a null-conditional call, so a callback with no subscribers does
 * nothing. Subscribers attach and detach at run time, and the component itself is found, added or
 * destroyed by the application.
 */
using System;
using ExitGames.Client.Photon;
using JetBrains.Annotations;
using Photon;
using UnityEngine;

namespace DeadlyRun.Network.Photon
{
    /// <summary>
    /// Being a PunBehaviour component, it has to sit on a game object to receive callbacks; the
    /// application keeps one on the AppController object.
    /// </summary>
    public sealed class PhotonEventListener : PunBehaviour
    {

        public event Action ConnectedToPhoton;
        public event Action LeftRoom;
        public event Action<PhotonPlayer> MasterClientSwitched;
        /// <summary>
        /// The code-and-message array is passed on untyped and unchanged, so each subscriber has to
        /// cast its elements.
        /// </summary>
        public event Action<object[]> PhotonCreateRoomFailed;
        public event Action<object[]> PhotonJoinRoomFailed;
        public event Action CreatedRoom;
        public event Action JoinedLobby;
        public event Action LeftLobby;
        /// <summary>
        /// Fires when a connection attempt fails; the provider reports only the ExceptionOnConnect
        /// cause.
        /// </summary>
        public event Action<DisconnectCause> FailedToConnectToPhoton;
        public event Action DisconnectedFromPhoton;
        /// <summary>
        /// Fires when an established connection fails; the provider reports every cause except
        /// MaxCcuReached.
        /// </summary>
        public event Action<DisconnectCause> ConnectionFail;
        public event Action<PhotonMessageInfo> PhotonInstantiate;
        public event Action ReceivedRoomListUpdate;
        public event Action JoinedRoom;

        public event Action<PhotonPlayer> PhotonPlayerConnected;
        public event Action<PhotonPlayer> PhotonPlayerDisconnected;
        public event Action<object[]> PhotonRandomJoinFailed;
        public event Action ConnectedToMaster;
        public event Action PhotonMaxCccuReached;
        /// <summary>
        /// This Hashtable is the ExitGames.Client.Photon type named in the using directives, not
        /// System.Collections.Hashtable.
        /// </summary>
        public event Action<Hashtable> PhotonCustomRoomPropertiesChanged;
        /// <summary>
        /// The player and the changed properties come packed in one object array, which subscribers
        /// have to unpack.
        /// </summary>
        public event Action<object[]> PhotonPlayerPropertiesChanged;
        public event Action UpdatedFriendList;
        public event Action<string> CustomAuthenticationFailed;
        public event Action<OperationResponse> WebRpcResponse;
        /// <summary>
        /// The view and player come packed in one array; the provider treats any such request as a
        /// connect failure.
        /// </summary>
        public event Action<object[]> OwnershipRequest;
        public event Action CustomPropertiesCasFailed;

        public override void OnConnectedToPhoton()
        {
            ConnectedToPhoton?.Invoke();
        }

        public override void OnLeftRoom()
        {
            LeftRoom?.Invoke();
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            MasterClientSwitched?.Invoke(newMasterClient);
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            PhotonCreateRoomFailed?.Invoke(codeAndMsg);
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            PhotonJoinRoomFailed?.Invoke(codeAndMsg);
        }

        public override void OnCreatedRoom()
        {
            CreatedRoom?.Invoke();
        }

        public override void OnJoinedLobby()
        {
            JoinedLobby?.Invoke();
        }

        public override void OnLeftLobby()
        {
            LeftLobby?.Invoke();
        }

        /// <summary>
        /// The provider acts here only when the cause is ExceptionOnConnect.
        /// </summary>
        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            FailedToConnectToPhoton?.Invoke(cause);
        }

        /// <summary>
        /// The provider's handler detaches its handlers and has the application destroy this
        /// component, so later callbacks reach no one.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            DisconnectedFromPhoton?.Invoke();
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            ConnectionFail?.Invoke(cause);
        }

        /// <summary>
        /// The provider only logs on this callback.
        /// </summary>
        public override void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            PhotonInstantiate?.Invoke(info);
        }

        public override void OnReceivedRoomListUpdate()
        {
            ReceivedRoomListUpdate?.Invoke();
        }

        /// <summary>
        /// The application raises this again as its own JoinedRoom event.
        /// </summary>
        public override void OnJoinedRoom()
        {
            JoinedRoom?.Invoke();
        }
        
        /// <summary>
        /// The application uses this to close and hide a full room when it is the master client.
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            PhotonPlayerConnected?.Invoke(newPlayer);
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            PhotonPlayerDisconnected?.Invoke(otherPlayer);
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            PhotonRandomJoinFailed?.Invoke(codeAndMsg);
        }

        /// <summary>
        /// The provider turns this into its OnConnectionEstablished event.
        /// </summary>
        public override void OnConnectedToMaster()
        {
            ConnectedToMaster?.Invoke();
        }

        /// <summary>
        /// Both the application and the provider subscribe; each only logs.
        /// </summary>
        public override void OnPhotonMaxCccuReached()
        {
            PhotonMaxCccuReached?.Invoke();
        }

        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            PhotonCustomRoomPropertiesChanged?.Invoke(propertiesThatChanged);
        }

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            PhotonPlayerPropertiesChanged?.Invoke(playerAndUpdatedProps);
        }

        public override void OnUpdatedFriendList()
        {
            UpdatedFriendList?.Invoke();
        }

        /// <summary>
        /// The provider discards the debug message and reports fixed credentials text.
        /// </summary>
        public override void OnCustomAuthenticationFailed(string debugMessage)
        {
            CustomAuthenticationFailed?.Invoke(debugMessage);
        }

        public override void OnWebRpcResponse(OperationResponse response)
        {
            WebRpcResponse?.Invoke(response);
        }

        /// <summary>
        /// The array is forwarded unchanged; what it holds is decided by the provider's handler.
        /// </summary>
        public override void OnOwnershipRequest(object[] viewAndPlayer)
        {
            OwnershipRequest?.Invoke(viewAndPlayer);
        }

        public override void OnCustomPropertiesCasFailed()
        {
            CustomPropertiesCasFailed?.Invoke();
        }
    }
}
