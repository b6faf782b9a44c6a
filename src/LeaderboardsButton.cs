/*
 * Forwards a leaderboards click to the menu state machine unless the HUD is blocked.
 */
using DeadlyRun.Utils;

public class LeaderboardsButton : UnityEngine.MonoBehaviour
{
    public void OnClick()
    {
        if (DeadlyRun.Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsHudBlocked) 
            return;

        GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnLeaderboardsClicked();
    }
}
