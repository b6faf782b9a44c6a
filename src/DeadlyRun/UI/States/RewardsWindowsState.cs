/*
 * Shows the end-of-race rewards window from the profile's rewards stack. It also decides whether
 * an extra ad-based reward is offered, using place-based odds. When the state is left, every
 * reward in the list is granted, the stack is cleared, and the window is closed through the base
 * class.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Tools;
using DeadlyRun.Tools.Ads;
using DeadlyRun.UI.Game;
using UnityEngine;
using Utils;

namespace DeadlyRun.UI.States
{
    public class RewardsWindowsState : WindowScreen
    {
        /// <summary>
        /// Set in InitWindow and used again in OnStateExit, so exit depends on the window having
        /// been initialised.
        /// </summary>
        private System.Collections.Generic.List<Reward> rewards;

        protected override Window InitWindow()
        {
            rewards = Profile.Data.RewardsStack;
            Debug.Log(string.Format("Rewards: {0}", rewards.AsString()));
            MenuFlowController.MenuStateMachine.SetRewardForAdvertising(IsShowAdvertisingReward());
            return SingletonMonoBehaviour<WindowPrefabs>.Instance.ShowRewardWindow(rewards);
        }

        private bool IsShowAdvertisingReward()
        {
            // No ad reward is offered when no video ad is available, or when MultiPlayed equals
            // exactly 1.
            if (!AdController.Video.IsAvailable || Profile.Tutorial.MultiPlayed == 1) { return false; }

            var probability = 0f;

            switch (SingletonMonoBehaviour<GameSceneController>.Instance.Race.UserFinishPlace)
            {
                case 1:
                    probability = AppConfig.GameConfig.Balance.AdditionRewardAtFirstPlacePossibility;
                    break;
                case 2:
                    probability = AppConfig.GameConfig.Balance.AdditionRewardAtSecondPlacePossibility;
                    break;
                // Places other than 1 and 2 keep probability 0, and Random.value is never below 0,
                // so they never get the offer.
                default:
                    break;
            }

            // Example: with a first-place chance of 0.3, the offer appears when Random.value falls
            // below 0.3, about 30% of the time, and only if the game mode allows finish ads.
            return MenuSceneController.GameMode.ShouldShowAdsAtTheFinish && probability > Random.value;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Debug.Log("exiting reward state");
            Debug.Log(string.Format("Rewards to get: {0}", rewards.AsString()));

            // Rewards are granted before the stack is cleared; the reverse order would drop them.
            rewards.ForEach(reward => reward.Get());

            Profile.Data.CleanUpRewardsStack();
            // The base call closes the window.
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
