/*
 * Adds a fade, restores the next button and opens the leaderboard window, which ModalWindowScreen
 * closes on exit.
 */
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace DeadlyRun.UI.States
{
    public class LeaderboardModalWindowState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            MenuFlowController.ShowFade();
            MenuFlowController.RestoreNextButton();
            // StartState assigns the returned value to Window as well, so the same window is
            // stored twice.
            Window = MenuFlowController.ShowLeaderboardWindow();
            return Window;
        }
    }
}
