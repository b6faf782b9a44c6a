/*
 * Entering the state only shows the Next button through MenuFlowController.
 */
namespace DeadlyRun.UI.States.Logic
{
    public class ShowNextButtonState : ScreenState
    {
        protected override void StartState()
        {
            MenuFlowController.ShowNextButton();
        }
    }
}
