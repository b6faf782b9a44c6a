/*
 * Shows the settings as a modal window, with resetTriggers turned off for this screen.
 */
namespace DeadlyRun.UI.States
{
    public class SettingsPopUpState : ModalWindowScreen
    {
        protected override bool resetTriggers => false;

        protected override Window InitWindow()
        {
            return MenuFlowController.ShowSettings();
        }
    }
}
