/*
 * Defines the standard multiplayer race mode. It is free to enter, takes rewards from the
 * race-complete table and matches over every race level.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;
using DG.Tweening;

namespace DeadlyRun.Game
{
    public class RaceMode : IGameMode
    {
        public void SpendPrice()
        {}

        public List<Reward> CreateRewards(int level, int place)
        {
            return RewardHelper.CreateRewardForRaceComplete(level, place);
        }

        /// <summary>
        /// The slot count follows the player's profile level.
        /// </summary>
        public int WeaponSlots => Core.Players.Profile.Weaponry.GetAvailableSlosts(Core.Players.Profile.Level.Level);
        public virtual Analytics.RaceType RaceType => Analytics.RaceType.Multi;
        public Price? RacePrice => null;
        public bool ShouldTrackQuests => true;
        public bool RerollsAreFree => true;
        public bool InfinteBoosters => false;
        public bool AreAllWeaponsAvailable => false;
        public bool AutoLevelSelectEnabled => true;
        /// <summary>
        /// Builds a new matchmaker on each read and passes the current IsLocal value.
        /// </summary>
        public MatchMaker MatchMaker => new MatchMaker(LevelLoader.AllRaceLevels, RaceType, null, IsLocal);

        public bool ShouldShowAdsAtTheFinish => true;
        public bool IsLocal { get; set; }

        public bool CanLoadGame { get; }

        public bool TryLoadLevel(LevelLoader levelLoader)
        {
            // Returns true at once, and the level itself loads one second later through a DOTween
            // delayed call.
            DOVirtual.DelayedCall(1F, ()=>levelLoader.LoadLevel());
            return true;
        }
    }
}
