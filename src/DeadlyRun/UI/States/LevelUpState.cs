/*
 * Shows the level-up window with the rewards for reaching the player's current level and a preview
 * of the rewards for the next level.
 */
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.UI.Windows.Abstract;
using System.Collections.Generic;
using System.Linq;

namespace DeadlyRun.UI.States
{
    public class LevelUpState : WindowScreen
    {
        List<Reward> rewards;
        /// <summary>
        /// Public field, so Unity serializes it per state asset; it is passed straight to
        /// ShowLevelUpWindow.
        /// </summary>
        public bool showBG;
        protected override Window InitWindow()
        {
            MenuFlowController.ShowNextButton();
			MenuFlowController.RestoreNextButton();

            rewards = RewardHelper.CreateRewardsForGettingTo(Level.Level).ToList();
            // With Level.Level at 5, rewards is built for level 5 and nextRewards for level 6.
            var nextRewards = RewardHelper.CreateRewardsForGettingTo(Level.Level + 1).ToList();

            return global::Utils.SingletonMonoBehaviour<WindowPrefabs>.Instance.ShowLevelUpWindow(rewards, nextRewards, showBG);
        }
    }
}
