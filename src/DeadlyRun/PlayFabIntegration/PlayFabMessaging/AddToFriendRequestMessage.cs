/*
 * Represents a friend request the player can accept or refuse, and it can be stored. Accept and
 * Denial each queue the message for removal from incoming messages and raise their event. Each
 * then sends a confirm or denial reply to the other user. Accept also adds that user as a friend.
 */
#define ANALYTICS

using System;
using System.Threading.Tasks;


namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    internal class AddToFriendRequestMessage : PlayFabMessage, IVerifyMessage
    {
        public event Action OnAccept;

        public event Action OnDiscard;

        public override MessageType Type => MessageType.AddToFriend;
        
        public override bool Storable => true;

        /// <summary>
        /// Fills each {DisplayName} placeholder in the request template with the other user's
        /// display name, which is why full user data is needed.
        /// </summary>
        public override string Text => PlayFabManager.Instance.AddToFriendIncommingText.Replace("{DisplayName}", secondUser.DisplayName);

        protected override bool needFullUserData => true;

        public async Task Accept()
        {
            // The removal is queued before the reply is awaited, so the request is dropped even if
            // sending fails.
            PlayFabListeningController.Incoming.MessagesToRemove.Add(this);
            PlayFabFriendsList.Instance.AddFriend(secondUser.PlayFabId);
            Analytics.An.FriendAdded();
            OnAccept?.Invoke();
            await Send(MessageType.AddToFriendConfirm, secondUser.PlayFabId);
        }
        
        public async Task Denial()
        {
            PlayFabListeningController.Incoming.MessagesToRemove.Add(this);
            OnDiscard?.Invoke();
            await Send(MessageType.AddToFriendDenial, secondUser.PlayFabId);
        }

        public AddToFriendRequestMessage(string senderPlayFabId) : base(senderPlayFabId) { }
    }
}
