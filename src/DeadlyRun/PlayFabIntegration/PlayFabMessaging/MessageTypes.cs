using System;
using System.Threading.Tasks;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    /// <summary>
    /// Message names as they are stored in "senderId-Type" entries.
    /// </summary>
    public enum MessageType
    {
        Null,
        AddToFriend,
        AddToFriendConfirm,
        AddToFriendDenial,
        RaceInvite,
        RaceInviteConfirm,
        RemoveFriend
    }

    /// <summary>
    /// A message that acts as soon as it arrives.
    /// </summary>
    public interface IActionMessage
    {
        Task Action();
    }

    /// <summary>
    /// A message that waits for the player to accept or deny it.
    /// </summary>
    public interface IVerifyMessage
    {
        event Action OnAccept;
        event Action OnDiscard;
        Task Accept();
        Task Denial();
    }
}
