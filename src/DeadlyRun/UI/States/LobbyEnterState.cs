/*
 * Switches the menu into play-with-friends mode behind a short black transition. It sets the
 * friends state, selects friends mode and shows the friends screen layout. It then fills the
 * zombie view from the player's own lobby when hosting, or from the other lobby otherwise.
 */
using DeadlyRun.Menu.Controllers;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Shop;
using DeadlyRun.UI.Game;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States
{
    public class LobbyEnterState : ScreenState
    {
        protected override void StartState()
        {
            TransitionBlackBg.Show(0.1f, ()=>
             {
                MenuFlowController.MenuStateMachine.SetPlayWithFriendsState();

                FriendsMode friendMode = new FriendsMode();
                MenuSceneController.SelectGameMode(friendMode);
                ScreenModeSwitcher.ShowFriendMode();


                // OnFriendsClicked sets the host flag and ForceToLobby clears it, so a player
                // pulled into another lobby takes the guest branch.
                if (MenuFlowController.MenuStateMachine.IsPlayWithFriendsHost)
                {
                    PlayFabFriendsZombiesView.Instance.Init(PlayFabLobbyController.Instance.Own);
                }
                else
                {
                    PlayFabFriendsZombiesView.Instance.Init(PlayFabLobbyController.Instance.Foreign);
                    MenuFlowController.MenuStateMachine.BlockHud();
                }
             });
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Clears the flag that ForceToLobby set, which DefaultModalWindowState reads.
            MenuFlowController.MenuStateMachine.ResetForceToLobby();
        }
    }
}
