/*
 * Opens the weaponry window together with the fade, Next, Back and object buttons. On exit, the
 * window is closed through the base class and the HUD is unblocked.
 */
namespace DeadlyRun.UI.States
{
    public class WeaponryState : WindowScreen
    {
        protected override Window InitWindow()
        {
            MenuFlowController.ShowFade();
            MenuFlowController.ShowNextButton();
            MenuFlowController.ShowBackButton();
            MenuFlowController.ShowObjectButtons();
            return MenuFlowController.ShowWeaponry();
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            MenuFlowController.MenuStateMachine.UnblockHud();
        }
    }
}
