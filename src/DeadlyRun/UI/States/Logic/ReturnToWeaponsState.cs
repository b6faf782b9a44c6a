/*
 * Jumps the menu back to the customise screen on its weapons tab. It then re-enables modal
 * windows, clears the return-to-level-selection and weapon-tutorial flags, and shows the object
 * buttons again.
 */
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States.Logic
{
    public class ReturnToWeaponsState : ScreenState
    {
        protected override void StartState()
        {
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnCustomizeClicked();
            // StartCustomizeTab is static, so the chosen tab stays set after this state ends until
            // something changes it.
            CustomizeWindowState.StartCustomizeTab = CustomizeWindow.CustomizeTab.Weapons;

            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetModalWindowsEnabled(true);
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ResetReturnToLevelSelection();
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ResetWeaponTutorial();
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.ShowObjectButtons();
        }
    }
}
