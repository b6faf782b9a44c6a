/*
 * Represents an incoming race invite that the player must accept or decline within ten seconds.
 * Accepting forces the menu to the lobby, joins the sender's lobby and replies with
 * RaceInviteConfirm. Declining or timing out only queues the message for removal and raises
 * OnDiscard.
 */
using System;
using System.Threading.Tasks;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.PlayFabMessaging
{
    internal class RaceInviteRequestMessage : PlayFabMessage, IVerifyMessage
    {
        public override MessageType Type => MessageType.RaceInvite;
        public override string Text => GameGlobalMonoBehaviour<PlayFabManager>.Instance.RaceInviteIncommingText.Replace("{DisplayName}", secondUser.DisplayName);
        /// <summary>
        /// Full data is loaded because Text shows the sender's display name.
        /// </summary>
        protected override bool needFullUserData => true;
        public override float NotificationDuration => 10f;
        public override bool CanShow => true;
        
        public RaceInviteRequestMessage(string senderPlayFabId) : base(senderPlayFabId)
        {
            // The timeout declines the invite unless Accept or Denial has already set closed.
            DOVirtual.DelayedCall(NotificationDuration, async () =>
            {
                if (!closed)
                {
                    Debug.Log("Race invite message time out");
                    await Denial();
                }
            });
        }

        private bool closed = false;
        
        public event Action OnAccept;
        
        public async Task Accept()
        {
            PlayFabListeningController.Incoming.MessagesToRemove.Add(this);
            
            OnAccept?.Invoke();
            
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ForceToLobby();
            // If a race is running, it is exited and completed before the foreign lobby is
            // created.
            if (GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsRace)
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnExitClicked();
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnRaceComplete();
            }

            // The lobby is keyed by the sender's ID, the same user the confirmation below is sent
            // to.
            PlayFabLobbyController.Instance.CreateForeignLobby(SenderID);
            
            await Send(MessageType.RaceInviteConfirm, secondUser.PlayFabId);

            closed = true;
        }

        public event Action OnDiscard;
        
        public async Task Denial()
        {
            PlayFabListeningController.Incoming.MessagesToRemove.Add(this);
            
            OnDiscard?.Invoke();
            
            closed = true;
        }
    }
}
