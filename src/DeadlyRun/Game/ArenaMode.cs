/*
 * Defines the arena game mode, where a race costs one ticket and matchmaking always uses the
 * single arena level. Loading only checks the ticket count. SpendPrice takes the ticket in a
 * separate call.
 */
using System.Collections.Generic;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Utils;

namespace DeadlyRun.Game
{
    public class ArenaMode : IGameMode
    {
        public bool CanLoadGame => Core.Players.Profile.Wallet.CanBuyArenaTicket;

        public bool TryLoadLevel(LevelLoader levelLoader)
        {
            // With zero tickets the level is not loaded. The ticket bank opens instead, and false
            // tells the caller nothing started.
            if (Inventory.Tickets > 0)
            {
                levelLoader.LoadLevel();
                return true;
            }
            else
            {
	            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnBankClicked(CurrencyType.Tickets);
                return false;
            }
        }

        public void SpendPrice()
        {
            // With no tickets this call does nothing.
            if (Inventory.Tickets > 0)
            {
                Inventory.SpendTicket(Analytics.CurrencyItemType.Arena, "_");
            }
        }

        public List<Reward> CreateRewards(int level, int place)
        {
            return RewardHelper.CreateRewardForArena(level, place);
        }

        public static int OpenLevel => 5;
        public int WeaponSlots => 4;
        public Analytics.RaceType RaceType => Analytics.RaceType.Arena;
        public Price? RacePrice => new Price(CurrencyType.Tickets, 1);
        public bool ShouldTrackQuests => true;
        public bool RerollsAreFree => true;
        public bool InfinteBoosters => false;
        public bool AreAllWeaponsAvailable => false;
        public bool AutoLevelSelectEnabled => true;

        public MatchMaker MatchMaker
        {
            get
            {
                // Each read builds a new matchmaker over the one arena level and passes the
                // current IsLocal value.
                var arenaLevels = new List<string>();
                arenaLevels.Add("LevelArena1");
                return new MatchMaker(arenaLevels, RaceType, null, IsLocal);
            }
        }

        public bool ShouldShowAdsAtTheFinish => false;

        public bool IsLocal { get; set; }
    }
}
