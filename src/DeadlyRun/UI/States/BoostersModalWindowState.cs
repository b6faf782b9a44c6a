/*
 * Shows the booster shop as a modal window with the Boosters label highlighted, and clears that
 * highlight once the state is left.
 */
using static DeadlyRun.UI.Windows.Abstract.ObjectsPanel;

namespace DeadlyRun.UI.States
{
    public class BoostersModalWindowState : ModalWindowScreen
    {
        /// <summary>
        /// False keeps triggers already set on the animator when this state is entered.
        /// </summary>
        protected override bool resetTriggers => false;

        protected override Window InitWindow()
        {
            MenuFlowController.Highlight(LabelHighlightType.Boosters);
            return MenuFlowController.ShowBoosterShop();
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // Runs after the base exit has closed the window.
            MenuFlowController.Unhighlight(LabelHighlightType.Boosters);
        }
    }
}
