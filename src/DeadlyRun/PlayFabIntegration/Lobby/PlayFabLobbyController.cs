/*
 * Keeps one lazily created lobby controller per process, owning the player's own lobby and at most
 * one foreign lobby. Reset drops it so the next Instance read builds a fresh controller and own
 * lobby.
 */
namespace DeadlyRun.PlayFabIntegration.Lobby
{
    class PlayFabLobbyController
    {
        private static PlayFabLobbyController instance;
        private PlayFabLobbyController()
        {
            Own = new PlayFabOwnLobby();
        }

        public static void Reset()
        {
            instance = null;
        }

        public static PlayFabLobbyController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayFabLobbyController();
                }
                return instance;
            }
        }

        public PlayFabOwnLobby Own { get; private set; }

        public PlayFabForeignLobby Foreign { get; set; }

        public void CreateForeignLobby(string secondPersonePlayFabId)
        {
            // Both the own lobby and any earlier foreign lobby are left before joining, so only
            // the new foreign lobby stays connected.
            Own.Disconect(PlayFabLobby.DisconectReason.Self);
            if (Foreign != null)
            {
                Foreign.Disconect(PlayFabLobby.DisconectReason.Self);
            }
            // The foreign lobby is named by the friend's username, found in the friends list by
            // the given id.
            Foreign = new PlayFabForeignLobby(Utils.GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.GetFriend(secondPersonePlayFabId).Username);
            Foreign.Connect();
        }
    }
}
