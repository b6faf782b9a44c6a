/*
 * Opens the customize window on a tab and weapon type that callers choose through two static
 * fields, and highlights the Customize label. On exit it closes the window, clears the highlight
 * and resets both fields to their defaults.
 */
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.UI.Windows.Abstract;
using static DeadlyRun.UI.Windows.Abstract.ObjectsPanel;

namespace DeadlyRun.UI.States
{
    public class CustomizeWindowState : ModalWindowScreen
    {
        /// <summary>
        /// Like StartCustomizeTab, it is read once at entry and reset on exit, so a value set for
        /// one opening does not carry over to the next.
        /// </summary>
        public static PlayerItemType FocusToWeapon { get; set; }
        public static CustomizeWindow.CustomizeTab StartCustomizeTab;

        protected override Window InitWindow()
        {
            MenuFlowController.Highlight(LabelHighlightType.Customize);
            return MenuFlowController.ShowCustomizeWindow(StartCustomizeTab, FocusToWeapon);
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            MenuFlowController.Unhighlight(LabelHighlightType.Customize);
            StartCustomizeTab = CustomizeWindow.CustomizeTab.Clothes;
            FocusToWeapon = PlayerItemType.None;
        }
    }

}
