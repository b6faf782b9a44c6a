/*
 * Help popup for connecting an account. It forwards success and restore to the parent
 * FacebookWindow given in Init, which must be called first. Restore and outside clicks both
 * restore the parent and close the popup. A loaded old account goes straight to the menu state
 * machine.
 */
using DeadlyRun.Controllers;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class ConnectFacebookHelpWindow : FacebookWindow
    {
        private FacebookWindow parentWindow;

        public void Init(FacebookWindow parentWindow)
        {
            this.parentWindow = parentWindow;
        }

        public override void OnOldFBAccountConected()
        {
            Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OldFbAccountLoaded();
        }

        public override void OnSuccess()
        {
            parentWindow.OnSuccess();
        }

        public override void Restore()
        {
            parentWindow.Restore();

            Close();
        }

        public override void OnOutsideClick()
        {
            parentWindow.Restore();
            Close();
        }
    }
}
