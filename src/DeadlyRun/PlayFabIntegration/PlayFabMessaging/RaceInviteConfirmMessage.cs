/*
 * Handles the reply that arrives when an invited player accepts a race invite, adding the sender
 * to the local player's own lobby only if that lobby is active. Only the sender ID is used, so no
 * full user data is loaded.
 */
using System.Threading.Tasks;
using DeadlyRun.PlayFabIntegration.Lobby;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    internal class RaceInviteConfirmMessage : PlayFabMessage, IActionMessage
    {
        public override MessageType Type => MessageType.RaceInviteConfirm;

        protected override bool needFullUserData => false;
        
        public async Task Action()
        {
            if (PlayFabLobbyController.Instance.Own.IsActive)
                await PlayFabLobbyController.Instance.Own.TryToAddPlayer(SenderID);
        }

        public RaceInviteConfirmMessage(string senderPlayFabId) : base(senderPlayFabId)
        {
        }
    }
}
