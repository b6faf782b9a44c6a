/*
 * On entry, turns off modal windows and marks the menu as being in a race. On exit, a friends-game
 * host reinitialises its own PlayFab lobby.
 */
using DeadlyRun.PlayFabIntegration.Lobby;
using JetBrains.Annotations;

namespace DeadlyRun.UI.States.Logic
{
    public class PrepareRaceState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetModalWindowsEnabled(false);
            MenuFlowController.MenuStateMachine.SetIsRace(true);
        }

        [UsedImplicitly]
        public override async void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Reinit runs only when both are true: the menu is in play-with-friends mode and this
            // player is the host.
            if (!MenuFlowController.MenuStateMachine.IsPlayWithFriendsState || !MenuFlowController.MenuStateMachine.IsPlayWithFriendsHost) { return; }

            await PlayFabLobbyController.Instance.Own.Reinit();
        }
    }
}
