/*
 * Shows the level selection screen, first making sure the Next button is visible and restored and
 * the object buttons are shown.
 */
namespace DeadlyRun.UI.States
{
    public class SelectLevelState : WindowScreen
    {
        protected override Window InitWindow()
        {
            MenuFlowController.ShowNextButton();
            MenuFlowController.RestoreNextButton();
            MenuFlowController.ShowObjectButtons();
            return MenuFlowController.ShowLevelSelection();
        }
    }
}
