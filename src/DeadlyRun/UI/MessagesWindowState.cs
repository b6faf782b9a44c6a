/*
 * Screen state whose window is the messages window, opened through the menu flow controller.
 */
using DeadlyRun.UI.States;
using JetBrains.Annotations;

namespace DeadlyRun.UI
{
    [UsedImplicitly]
    public class MessagesWindowState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            return MenuFlowController.ShowMessagesWindow();
        }
    }
}
