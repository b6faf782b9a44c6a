/*
 * Leaves friends mode. It removes the fade and hides the next and back buttons at once. Then,
 * behind a short black transition, it clears the friends state and restores the standard screen
 * layout.
 */
using DeadlyRun.Game;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Shop;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States
{
    public class LobbyExitState : ScreenState
    {
        protected override void StartState()
        {

            MenuFlowController.RemoveFade();
            MenuFlowController.HideNextButton();
            MenuFlowController.HideBackButton();

            TransitionBlackBg.Show(0.1f, ()=>
             {
                 MenuFlowController.MenuStateMachine.ClosePlayWithFriendsState();
                 ScreenModeSwitcher.ShowStandartMode();
             });
        }

    }
}
