/*
 * Turns a received text of the form sender ID, dash, message type name into a typed message object
 * and resolves the sending user for it. Parse splits the text, Get picks the subclass by type, and
 * InitSecondUser then fills secondUser, so subclasses can rely on secondUser only once Get has
 * finished. ToString writes the same sender-dash-type form back, and Send asks a cloud command to
 * deliver a message type to a receiver.
 */
using System;
using System.Threading.Tasks;
using DeadlyRun.Utils;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    public abstract class PlayFabMessage
    {
        public abstract MessageType Type { get; }
        protected readonly string SenderID;
        public virtual bool CanShow => true;
        public virtual string Text { get; }

        /// <summary>
        /// When true and the sender is not in the friends list, InitSecondUser awaits a full load
        /// of the new PlayFabFriend; when false, only its ID is set.
        /// </summary>
        protected abstract bool needFullUserData { get; }
        protected PlayFabFriend secondUser { get; private set; }
        public bool IsSecondUserLoaded => secondUser.Loaded;

        public virtual bool Storable { get; } = false;

        public virtual bool HasLifeTime { get; } = false;
        public virtual  float NotificationDuration { get; } = 3f;
        
        private static async Task<PlayFabMessage> Get(string senderPlayFabId, string message)
        {
            PlayFabMessage resultMessage;

            // Enum.Parse throws on a name that is not a MessageType member, and a member with no
            // case below, such as Null, reaches the ArgumentException.
            MessageType type = (MessageType) Enum.Parse(typeof(MessageType), message);
            switch (type)
            {
                case MessageType.AddToFriend:
                    resultMessage = new AddToFriendRequestMessage(senderPlayFabId);
                    break;
                case MessageType.AddToFriendDenial:
                    resultMessage = new AddToFriendDenialMessage(senderPlayFabId);
                    break;
                case MessageType.AddToFriendConfirm:
                    resultMessage = new AddToFriendConfirmMessage(senderPlayFabId);
                    break;
                case MessageType.RaceInvite:
                    resultMessage = new RaceInviteRequestMessage(senderPlayFabId);
                    break;
                case MessageType.RaceInviteConfirm:
                    resultMessage = new RaceInviteConfirmMessage(senderPlayFabId);
                    break;
                case MessageType.RemoveFriend:
                    resultMessage = new RemoveFromFriendsMessage(senderPlayFabId);
                    break;
                default:
                    throw new ArgumentException();
            }

            // This runs after the constructor, so a subclass constructor still sees secondUser as
            // null.
            await resultMessage.InitSecondUser(senderPlayFabId);

            return resultMessage;
        }
        
        public static async Task<PlayFabMessage> Parse(string str)
        {
            // For example, "A1B2-RaceInvite" gives sender "A1B2" and type RaceInvite; text with no
            // dash makes parts[1] throw IndexOutOfRangeException.
            string[] parts = str.Split('-');
            return await Get(parts[0], parts[1]);
        }
        
        public PlayFabMessage(string senderPlayFabId)
        {
            SenderID = senderPlayFabId;
        }

        private async Task InitSecondUser(string playFabID)
        {
            // A sender already in the friends list is reused as it is, with no further loading.
            secondUser = GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.GetFriend(playFabID);
            if (secondUser == null)
            {
                secondUser = new PlayFabFriend(playFabID);
                if (needFullUserData)
                    await secondUser.InitAsync();
            }
        }
        
        public bool Equals(PlayFabMessage p)
        {
            if (p == null)
            {
                return false;
            }

            // Two messages match only when sender and type agree and neither type is Null.
            return SenderID == p.SenderID && Type != MessageType.Null && p.Type != MessageType.Null && Type == p.Type;
        }
        
        public override string ToString()
        {
            return SenderID + "-" + Type;
        }

        public static async Task Send(MessageType messageType, string reciverId)
        {
            new PlayFabIntegration.CloudCommands.SendMessageCommand(reciverId, messageType).Execute();
        }
    }
}
