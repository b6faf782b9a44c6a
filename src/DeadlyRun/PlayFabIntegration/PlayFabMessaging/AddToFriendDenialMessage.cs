/*
 * Handles the sender's refusal of a friend invite. Action passes the sender id to the friends
 * list's denial handling, and only that id is needed, not full user data.
 */
using System.Threading.Tasks;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    internal class AddToFriendDenialMessage : PlayFabMessage, IActionMessage
    {
        public override MessageType Type => MessageType.AddToFriendDenial;

        protected override bool needFullUserData => false;
        
        public async Task Action()
        {
            PlayFabFriendsList.Instance.FriendInviteDenial(SenderID);
        }

        public AddToFriendDenialMessage(string senderPlayFabId) : base(senderPlayFabId) { }
    }
}
