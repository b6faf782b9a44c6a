/*
 * Shows the message popup filled with the static Message, which the caller sets before triggering;
 * pending triggers are kept on entry.
 */
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.UI.States
{
    public class MessagePopUpState : ModalWindowScreen
    {
        protected override bool resetTriggers => false;

        public static PlayFabMessage Message { get; set; }

        protected override Window InitWindow()
        {
            var window = MenuFlowController.ShowMessagePopUp();
            window.Init(Message);
            return window;
        }
    }
}
