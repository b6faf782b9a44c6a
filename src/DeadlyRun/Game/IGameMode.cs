using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;

namespace DeadlyRun.Game
{
    /// <summary>
    /// The rules of one way to race: its price, rewards, weapon slots, how the level is loaded and
    /// how the match is found.
    /// </summary>
    public interface IGameMode
    {
        bool AreAllWeaponsAvailable { get; }
        bool AutoLevelSelectEnabled { get; }
        bool CanLoadGame { get; }
        bool InfinteBoosters { get; }
        bool IsLocal { get; set; }
        MatchMaker MatchMaker { get; }
        Price? RacePrice { get; }
        Analytics.RaceType RaceType { get; }
        bool RerollsAreFree { get; }
        bool ShouldShowAdsAtTheFinish { get; }
        bool ShouldTrackQuests { get; }
        int WeaponSlots { get; }

        List<Reward> CreateRewards(int level, int place);
        void SpendPrice();
        bool TryLoadLevel(LevelLoader levelLoader);
    }
}
