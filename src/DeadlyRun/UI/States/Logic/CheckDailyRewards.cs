/*
 * Decides on entering the screen whether the daily reward window should open, and tells the menu
 * state machine by firing either a skip trigger or the get trigger. It skips when the tutorial has
 * not unlocked daily rewards, or when today's PlayFab date string already matches the saved date.
 * Otherwise it saves today's date before firing, so entering again on the same day skips. If the
 * tutorial daily reward is still available, it also marks the reward as the first one.
 */
using System;
using System.Globalization;
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.UI.States.Logic
{
    public class CheckDailyRewards : ScreenState
    {
        protected override async void StartState()
        {
            Debug.Log("check daily rewards...");
            if (!Profile.Tutorial.IsDaylyRewardUnlocked)
            {
                Skip();
                return;
            }

            // .Date drops the time of day, so every check within one day yields the same value.
            var todayDate = PlayFabTime.Date.Date;
            // Invariant culture keeps the stored and compared strings in one format, whatever the
            // device locale.
            if (todayDate.ToString(CultureInfo.InvariantCulture).Equals(Inventory.LastDailyRewardDate))
            {
                Skip();
                return;
            }

            // Saving happens before the trigger so that a repeat entry on the same day takes the
            // skip path.
            Inventory.UpdateLastDailyRewardDate(todayDate.ToString(CultureInfo.InvariantCulture));
            if (Profile.Tutorial.IsTutorialDaylyRewardAvailavble)
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.Trigger(UiTrigger.GetDailyRewards);
                // This call comes after the trigger, in the same frame.
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.DeailyRewardIsFirst(true);
            }
            else
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.Trigger(UiTrigger.GetDailyRewards);
            }
        }

        /// <summary>
        /// Shared by both early-exit cases; it fires SkipDailyRewards on the menu state machine.
        /// </summary>
        private static void Skip()
        {
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.Trigger(UiTrigger.SkipDailyRewards);
        }
    }
}
