/*
 * Tracks the player's experience and level, capped at 50, and syncs the experience total and a
 * level-up reward flag to PlayFab user data. Constructors fill a cumulative experience table from
 * GameValues.TotalExpForLevel and derive the level from it. AddExp raises experience locally,
 * sends the new total to the server with a callback that undoes it, and handles any threshold
 * crossing. On a crossing it fires LevelUp, clears the reward flag and logs analytics, then fires
 * ExpChanged. LoadOldData carries experience and the reward flag from a local ExpSave into this
 * object and the server.
 */
#define ANALYTICS

using DeadlyRun.Data;
using DeadlyRun.PlayFabIntegration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

using DeadlyRun.Utils;

using DeadlyRun.Core.Players.Saves;

namespace DeadlyRun.Core.Players
{
    public class UserLevel
    {
        const string LEVEL_REWARD = "rewardedForLevelUp";
        /// <summary>
        /// PlayFab
        /// </summary>
        public const string EXP = "experience";

        private const int MaxLevel = 50;

        /// <summary>
        /// Index i-1 holds the total experience needed to reach level i, for i from 1 to 50; the
        /// last slot is never filled and stays 0.
        /// </summary>
        private readonly int[] expForLevels = new int[MaxLevel + 1];

        private int exp;
        private int level;
        private int playsOnCurrentStage;

        public ExpInfo PreviousInfo { get; private set; }
        /// <summary>
        /// Below the cap, the bounds are the totals for the current and next level; for example,
        /// level 3 uses expForLevels[2] and expForLevels[3]. At level 50 the upper bound is
        /// Int32.MaxValue, so no next threshold is reachable.
        /// </summary>
        public ExpInfo ExpInfo => (level < MaxLevel) ? new ExpInfo(
            exp,
            expForLevels[level - 1],
            expForLevels[level],
            level
            ) : new ExpInfo(exp, expForLevels[level - 1], Int32.MaxValue, level);

        public int Level { get { return level; } }

        /// <summary>
        /// Both events start with empty handlers, so they can be invoked with no subscribers.
        /// </summary>
        public event Action<ExpInfo> ExpChanged = (a) => { };
        public event Action<int> LevelUp = (a) => { };

        private bool rewardedForLevelUp { get; set; }
        public bool RewardedForLevelUp { get { return rewardedForLevelUp; } }
        /// <summary>
        /// This only acts when the value changes. It sets the flag locally first, then sends it
        /// with a callback that inverts it again. Nothing is awaited, so the call completes
        /// synchronously.
        /// </summary>
        public async Task SetRewardedForLevelUp(bool value)
        {
            if (rewardedForLevelUp != value)
            {
                rewardedForLevelUp = value;
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(LEVEL_REWARD, rewardedForLevelUp.ToString(), () => { rewardedForLevelUp = !rewardedForLevelUp; });
            };
        }
        public bool NotYetRewardedForLevelUp => !RewardedForLevelUp;

        public UserLevel(int exp, bool rewardedForLevel)
        {
            this.exp = exp;
            this.rewardedForLevelUp = rewardedForLevel;

            for (int i = 1; i < expForLevels.Length; i++) expForLevels[i - 1] = GameValues.TotalExpForLevel(i);

            level = ExpToLevel(exp);
        }

        public UserLevel(string exp, string rewardedForLevel)
        {
            int expOut = 0;
            // If the text does not parse, experience becomes 0. bool.TryParse writes false on
            // failure, so an unparsable flag ends up false despite the initial true.
            Int32.TryParse(exp, out expOut);
            bool rewardedOut = true;
            bool.TryParse(rewardedForLevel, out rewardedOut);

            this.exp = expOut;
            rewardedForLevelUp = rewardedOut;

            for (int i = 1; i < expForLevels.Length; i++) expForLevels[i - 1] = GameValues.TotalExpForLevel(i);

            level = ExpToLevel(this.exp);
        }

        /// <summary>
        /// Reads experience and the reward flag from PlayFab user data, falling back to 0 and true.
        /// </summary>
        public UserLevel(Dictionary<string, PlayFab.ClientModels.UserDataRecord> userData)
            : this(PlayFabDataTools.GetValue(userData, EXP, 0), PlayFabDataTools.GetValue(userData, LEVEL_REWARD, true))
        {
        }

        /// <summary>
        /// PlayFab
        /// </summary>
        public async Task LoadOldData()
        {
            var localSaves = await SaveController.Load<ExpSave>(SaveType.Exp);

            int localExp = localSaves.Exp;
            bool localRewardedForLevel = localSaves.RewardedForLevel;
            // The local experience is added to the current total rather than replacing it, and
            // each step is sent to the server.
            AddExpOnServer(localExp);
            await this.SetRewardedForLevelUp(localRewardedForLevel);

            // Rebuilds the table and recomputes the level so they match the merged total.
            for (int i = 1; i < expForLevels.Length; i++) expForLevels[i - 1] = GameValues.TotalExpForLevel(i);
            level = ExpToLevel(exp);
        }


        public async void AddExp(int value, Analytics.CurrencyItemType rewardSource)
        {
            Debug.Log("adding exp...");
            // Captured before adding, so listeners can compare the state before and after this
            // gain.
            PreviousInfo = ExpInfo;
            AddExpOnServer(value);

            // The level changes only once experience reaches the next threshold. Several levels
            // can be passed at once, but LevelUp still fires once with the final level.
            if (level < MaxLevel && exp >= expForLevels[level])
            {
                level = ExpToLevel(exp);
                Debug.Log("Firing level up!");
                LevelUp(level);
                // The new level is marked as not yet rewarded.
                await SetRewardedForLevelUp(false);
                Analytics.An.LevelUpProfile(Profile.Wallet.GetAmount(Game.Players.Wallet.CurrencyType.Teeth), Profile.Wallet.GetAmount(Game.Players.Wallet.CurrencyType.CoinZ), level);
            }

            // Sends the new total to the experience statistics with no callback.
            GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateExperienceStatistics(exp, null);

            ExpChanged(ExpInfo);
            Analytics.An.GetXp(value, rewardSource);

        }

        private async void AddExpOnServer(int exp)
        {
            // The local total rises before the upload; the callback subtracts the same amount.
            this.exp += exp;
            GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(EXP, this.exp.ToString(), () => { this.exp -= exp; });
        }

        /// <summary>
        /// Returns the i for which total(i) ≤ exp &lt; total(i+1). For example, with a table of 0,
        /// 100, 250 and exp 180, it returns 2. It returns MaxLevel when no bracket matches, as for
        /// experience at or above the level-50 total.
        /// </summary>
        private int ExpToLevel(int exp)
        {
            for (int i = 1; i < expForLevels.Length; i++)
                if (expForLevels[i - 1] <= exp && expForLevels[i] > exp)
                    return i;

            return MaxLevel;
        }
    }
}
