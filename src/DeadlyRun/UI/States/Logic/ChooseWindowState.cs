/*
 * On entering this state, the PlayFab listener is allowed to show pop-ups again.
 */
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Utils;

namespace DeadlyRun.UI.States.Logic
{
    public class ChooseWindowState : ScreenState
    {
        protected override void StartState()
        {
            GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.CanShowPopUps = true;
        }
    }
}
