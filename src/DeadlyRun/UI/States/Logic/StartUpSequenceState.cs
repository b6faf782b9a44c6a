/*
 * On entering the start-up sequence, the race flag is cleared and so is the
 * return-to-level-selection flag.
 */
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States.Logic
{
    public class StartUpSequenceState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.MenuStateMachine.SetIsRace(false);
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ResetReturnToLevelSelection();
        }
    }
}
