/*
 * Shows the disconnected-from-lobby popup on entry; ModalWindowScreen closes it on exit.
 */
using JetBrains.Annotations;

namespace DeadlyRun.UI.States
{
    public class DisconectedFromLobbyPopUpState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            return MenuFlowController.ShowDisconectedFromLobbyPopUp();
        }
    }
}
