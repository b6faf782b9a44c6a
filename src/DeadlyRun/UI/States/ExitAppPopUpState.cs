/*
 * Shows the exit-app popup, fetching the menu flow controller directly, and closes it on exit.
 */
using DeadlyRun.Utils;
using JetBrains.Annotations;

namespace DeadlyRun.UI.States
{
    public class ExitAppPopUpState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            return GameGlobalMonoBehaviour<MenuFlowController>.Instance.ShowExtAppPopUp();
        }
    }
}
