/*
 * Opens the create-zombie menu after calling HideHud with false. On exit it closes the window
 * through the base class, clears the race flag and shows the HUD again.
 */
using JetBrains.Annotations;

namespace DeadlyRun.UI.States.Startup
{
    public class CreateZombieState : WindowScreen
    {
        protected override Window InitWindow()
        {
            MenuFlowController.HideHud(false);
            return MenuFlowController.ShowCreateZombieMenu();
        }

        [UsedImplicitly]
        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            MenuFlowController.MenuStateMachine.SetIsRace(false);
            MenuFlowController.ShowHud();
        }
    }
}
