/*
 * Entering this state marks the next level as random and selects race mode in the menu scene.
 */
using DeadlyRun.Game;

namespace DeadlyRun.UI.States
{
    public class RaceClickedState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetRandomLevel(true);
            MenuSceneController.SelectGameMode(new RaceMode());
        }
    }
}
