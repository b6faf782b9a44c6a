/*
 * Screen state that shows the advertising reward window and grants the listed rewards when the
 * state is left. InitWindow copies the profile's pending reward stack, adds one extra key reward
 * and passes the list to the window. OnStateExit grants every listed reward through Get, but only
 * if RewardForAdvertisingWindow.showed is set; otherwise the list is dropped.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Tools;
using DeadlyRun.UI.States;
using DeadlyRun.UI.Windows;
using DeadlyRun.Utils;
using System.Collections.Generic;
using Utils;
using UnityEngine;

namespace DeadlyRun.UI
{
    public class RewardForAdvertisingState : WindowScreen
    {
        private List<Reward> rewards;

        protected override Window InitWindow()
        {
            // Copy of the profile's RewardsStack, so the key added below never lands in the
            // profile's own stack.
            rewards = new List<Reward>(Core.Players.Profile.Data.RewardsStack);

            rewards.Add(new KeyReward(1, Analytics.CurrencyItemType.WatchAd));

            Debug.Log($"Rewards For Advertising: {rewards.AsString()}" );
            
            return SingletonMonoBehaviour<WindowPrefabs>.Instance.ShowRewardForAdvertisingWindow(rewards);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Debug.Log($"exiting Rewards For Advertising state");
            Debug.Log($"Rewards For Advertising to get: {rewards.AsString()}");
            // Rewards are granted only if the window reports it was shown; otherwise they are
            // skipped.
            if (RewardForAdvertisingWindow.showed)
            {
                rewards.ForEach(reward => reward.Get());
            }
            
            base.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
