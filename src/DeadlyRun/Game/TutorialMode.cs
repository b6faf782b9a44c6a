/*
 * Defines the tutorial mode, which has no rewards, no quest tracking, no price and unlimited
 * boosters. Its matchmaking receives the global loader's current level name.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;
using DG.Tweening;
using DeadlyRun.Utils;

namespace DeadlyRun.Game
{
    public class TutorialMode : IGameMode
    {
        public List<Reward> CreateRewards(int level, int place)
        {
            return new List<Reward>();
        }

        public int WeaponSlots => 4;
        public Analytics.RaceType RaceType => Analytics.RaceType.Tutorial;
        public Price? RacePrice => null;
        public bool ShouldTrackQuests => false;
        public bool RerollsAreFree => true;
        public bool InfinteBoosters => true;
        public bool AreAllWeaponsAvailable => false;
        public bool AutoLevelSelectEnabled => false;
        public bool CanLoadGame => true;

        /// <summary>
        /// Always passes true as the last argument, whatever IsLocal holds, together with the
        /// global loader's level name.
        /// </summary>
        public MatchMaker MatchMaker => new MatchMaker(LevelLoader.AllRaceLevels, RaceType, GameGlobalMonoBehaviour<LevelLoader>.Instance.levelName, true);

        public bool ShouldShowAdsAtTheFinish => false;
        public bool IsLocal { get; set; }

        public bool TryLoadLevel(LevelLoader levelLoader)
        {
            // Loads at once, with no ticket check or delay.
            levelLoader.LoadLevel();
            return true;
        }

        public void SpendPrice()
        {}
    }
}
