/*
 * Entering this state marks the next level as random and selects arena mode in the menu scene.
 */
using DeadlyRun.Game;

namespace DeadlyRun.UI.States
{
    public class ArenaClickedState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetRandomLevel(true);
            MenuSceneController.SelectGameMode(new ArenaMode());
        }
    }
}
