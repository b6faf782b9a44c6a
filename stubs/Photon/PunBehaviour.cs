// Stand-in for PUN classic's Photon.MonoBehaviour (cached photonView) and Photon.PunBehaviour (every PUN callback, virtual and empty),
// and for PUN's utility script InRoomTime (a room clock started by the master client).
using ExitGames.Client.Photon;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView cachedPhotonView;

        public PhotonView photonView
        {
            get
            {
                if (cachedPhotonView == null) cachedPhotonView = GetComponent<PhotonView>();
                return cachedPhotonView;
            }
        }
    }

    // PhotonNetwork sends these by name to every active MonoBehaviour, so overriding one is enough to receive it.
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnUpdatedFriendList() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnWebRpcResponse(OperationResponse response) { }
        public virtual void OnOwnershipRequest(object[] viewAndPlayer) { }
        public virtual void OnCustomPropertiesCasFailed() { }
    }
}

// The master client stores the room's start as the room property "#rt"; RoomTime is the time since then, the same for everyone in the room.
public class InRoomTime : Photon.MonoBehaviour
{
    private const string StartKey = "#rt";

    public double RoomTime
    {
        get
        {
            var start = PhotonNetwork.inRoom ? PhotonNetwork.room.customProperties[StartKey] : null;
            return start == null ? 0 : PhotonNetwork.time - (double)start;
        }
    }

    public void SetRoomTimestamp()
    {
        if (!PhotonNetwork.inRoom || !PhotonNetwork.isMasterClient || PhotonNetwork.room.customProperties[StartKey] != null) return;
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { StartKey, PhotonNetwork.time } });
    }
}
