/*
 * Game-mode settings for races with friends: unlocked from level 3, no race price, free rerolls,
 * no quest tracking, no infinite boosters and ads at the finish. The match maker is multiplayer
 * over all race levels. TryLoadLevel schedules the level load one second later.
 */
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;

namespace DeadlyRun.UI.Game
{
    public class FriendsMode : IGameMode
    {
        public static int OpenLevel => 3;

        /// <summary>
        /// The number of weapon slots follows the player's current level.
        /// </summary>
        public int WeaponSlots => Profile.Weaponry.GetAvailableSlosts(Profile.Level.Level);
        public Analytics.RaceType RaceType => Analytics.RaceType.Friends;
        public Price? RacePrice => null;
        public bool ShouldTrackQuests => false;
        public bool RerollsAreFree => true;
        public bool InfinteBoosters => false;
        public bool AreAllWeaponsAvailable => false;
        public bool AutoLevelSelectEnabled => false;
        public bool CanLoadGame => true;

        public List<Reward> CreateRewards(int level, int place)
        {
            return RewardHelper.CreateRewardForRaceComplete(level, place);
        }

        /// <summary>
        /// Each read builds a new MatchMaker from all race levels and the level name currently held
        /// by the LevelLoader. singleMode is false.
        /// </summary>
        public MatchMaker MatchMaker
        {
            get
            {
                return new MatchMaker(LevelLoader.AllRaceLevels,
                    RaceType,
                    GameGlobalMonoBehaviour<LevelLoader>.Instance.levelName,
                    singleMode: false);
            }
        }

        public bool ShouldShowAdsAtTheFinish => true;

        public bool TryLoadLevel(LevelLoader levelLoader)
        {
            // TryLoadLevel returns true at once, before the delayed load has actually run.
            DOVirtual.DelayedCall(1f, levelLoader.LoadLevel);
            return true;
        }

        /// <summary>
        /// Left empty because this mode has no race price.
        /// </summary>
        public void SpendPrice()
        {
        }

        public bool IsLocal { get; set; }
    }
}
