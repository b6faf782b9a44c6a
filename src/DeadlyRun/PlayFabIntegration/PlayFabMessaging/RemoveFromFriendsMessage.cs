/*
 * Applies a friend removal sent by another player by dropping that sender from the local friends
 * list. If the sender is not in the list, the null-conditional call makes Action do nothing.
 */
using System.Threading.Tasks;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    internal class RemoveFromFriendsMessage : PlayFabMessage, IActionMessage
    {
        public override MessageType Type => MessageType.RemoveFriend;
        protected override bool needFullUserData => false;
        
        public async Task Action()
        {
            GameGlobalMonoBehaviour<PlayFabFriendsList>.Instance.GetFriend(SenderID)?.RemoveLocal();
        }

        public RemoveFromFriendsMessage(string senderPlayFabId) : base(senderPlayFabId)
        {
        }
    }
}
