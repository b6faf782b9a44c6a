/*
 * Handles the sender's confirmation of a friend invite. Action adds the sender to the friends
 * list, then marks the invite to that friend as accepted. Only the sender id is needed, not full
 * user data.
 */
using System.Threading.Tasks;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    
    internal class AddToFriendConfirmMessage : PlayFabMessage, IActionMessage
    {
        public override MessageType Type => MessageType.AddToFriendConfirm;

        protected override bool needFullUserData => false;
        
        public async Task Action()
        {
            PlayFabFriendsList.Instance.AddFriend(SenderID);

            PlayFabFriendsList.Instance.GetFriend(SenderID).OnInviteToFriendUpdated(true);
        }

        public AddToFriendConfirmMessage(string senderPlayFabId) : base(senderPlayFabId) { }
    }
}
