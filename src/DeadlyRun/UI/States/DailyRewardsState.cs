/*
 * Shows the daily reward window over a fade with a "Claim" next button, creating the day's rewards
 * on entry and granting them on exit.
 */
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Game.Players.Rewards;
using System.Collections.Generic;

namespace DeadlyRun.UI.States
{
    public class DailyRewardsState : WindowScreen
    {
        List<Reward> rewards;
        protected override Window InitWindow()
        {
            MenuFlowController.ShowFade();
            MenuFlowController.ShowNextButton();
            MenuFlowController.RestoreNextButton();
            MenuFlowController.UpdateNextButton("Claim");

            Analytics.An.NewDay();
            // Kept in a field so OnStateExit grants exactly the rewards that were displayed.
            rewards = RewardHelper.CreateDailyReward();
            return global::Utils.SingletonMonoBehaviour<WindowPrefabs>.Instance.ShowDailyRewardWindow(rewards);
        }

        public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Every reward is granted, however the state is left, before the base exit runs.
            rewards.ForEach(reward => reward.Get());
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
