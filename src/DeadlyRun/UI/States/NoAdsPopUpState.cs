/*
 * Shows the no-ads popup while the state is active.
 */
namespace DeadlyRun.UI.States
{
    public class NoAdsPopUpState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            return MenuFlowController.ShowNoAdsPopUp();
        }
    }
}
