using System;
using System.Linq;
using UnityEngine;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Models;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.UI;

namespace DeadlyRun.Data
{
	public class GameValues
	{
		public static int ExpRewardPerPlace(int level, int place)
		{
			var balance = AppConfig.GameConfig.Balance;
			// rc grows with level. For example, SRC 1, ERC 13, level 2 gives (1+2)*12/12 = 3.
			var rc = (balance.SRC + level)*(balance.ERC - balance.SRC)/12;
			// place is 1-based and indexes PlacesCoefficients, so place 0 or a place past the
			// array end throws.
			return (int)Mathf.Round(balance.PlacesCoefficients[place - 1]/4* (ExpToNextLevel(level) / rc));
		}

		public static int TotalExpForLevel(int level)
		{
			int totalExp = 0;
			// Sums the levels below level. For example, level 3 gives 250 + 500 = 750.
			for (var i = 1; i < level; i++)
			{
				totalExp += ExpToNextLevel(i);
			}

			return totalExp;
		}

		public static int PickUpPrize()
		{
			return 10;
		}

		private static int ExpToNextLevel(int level)
		{
			// Linear: level 4 needs 1000 exp.
			return level * 250;
		}

		private static float SLBank(float level)
		{
			var balance = AppConfig.GameConfig.Balance;
			var x = level + balance.SRC;
			return balance.SBase*(Mathf.Pow(x, balance.SCLFactor) + x* balance.SFactor);
		}

		private static int RacesToCompleteLevel(int level, int place)
		{
			// Rounds up. For example, 1000 exp at 300 per race needs 4 races.
			return Mathf.CeilToInt((float)ExpToNextLevel(level) / ExpRewardPerPlace(level, place));
		}

		private static float ACR(int level)
		{
			var result = 0f;
			for(var i = 1; i <= 4; i++)
			{
				result += RacesToCompleteLevel(level, i);
			}

			// Average race count over places 1 to 4.
			return result/4;
		}

		public static int MoneyForPlace(int level, int place)
		{
			// Rounded down to a multiple of 5. BankCoefficients is indexed by 1-based place.
			return MFloorN(CBR(level)/ACR(level)/AppConfig.GameConfig.Balance.BankCoefficients[place-1],5);
		}

		public static float RespinCap(int level)
		{
			return SLBank(level)*AppConfig.GameConfig.Balance.RespinCap/100f;
		}

		public static int RerollCost(int level)
		{
			return 0;
		}

		public static int KeysCost()
		{
			return 0;
		}

		public static int OpenWeaponSlotCost()
		{
			return 1;
		}

		public static int PremPLev()
		{
			return 10;
		}

        /// <summary>
        /// Method that returns amount of clothes reward from 1 chest
        /// </summary>
        /// <param name="level">Current level of player</param>
        /// <returns></returns>
        public static int ChestV(int level)
		{
			// SLBank is truncated first, then multiplied by ChestPercent/200, which is half of
			// ChestPercent percent.
			return (int)((int)SLBank(level) * AppConfig.GameConfig.Balance.ChestPercent/200f);
		}

        /// <summary>
        /// Method that returns amount of teeth reward from 1 chest
        /// </summary>
        /// <param name="level">Current level of player</param>
        /// <returns></returns>
        public static int TeethInChest(int level)
		{
			return (int)(PremPLev() * 0.5f);
		}

        /// <summary>
        /// Method that returns average coins amount that player should receive during race
        /// </summary>
        /// <param name="level">Current level of player</param>
        /// <returns></returns>
        public static int CBR(int level)
		{
			// The bank left after the chest share and all three quest tiers.
			return (int)(SLBank(level) - ChestV(level) - (CFQ(0, level) + CFQ(1, level) + CFQ(2, level)));
		}

		public static int AmountOfCurrencyPackForLevel(int level, int size, ShopItemType type)
		{
			var balance = AppConfig.GameConfig.Balance;
			switch (type)
			{
				case ShopItemType.CoinsPackSoft:
					// Packs scale from race income at level 8 and round down to multiples of 100.
					// size is 1-based.
					return MFloorN(balance.PackSoftCoefs[size-1]* CBR(8), 100);
				case ShopItemType.CoinsPackHard:
					return MFloorN(balance.PackHardCoefs[size - 1] * PremPLev(), 1);
                case ShopItemType.CoinsPackForAd:
                    return MFloorN(0.04f * CBR(8), 10); // 4% of cbr(8)
				default:
				throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// Get max clothes reward per game
		/// </summary>
		/// <returns></returns>
		public static int ClothesCap()
		{
			return (int) (AppConfig.GameConfig.Balance.ClothesPercent * SLBank(8f) / 100);
		}

		private static int MFloorN(float m, int n)
		{
			// For example, MFloorN(347, 10) = 340.
			return Mathf.FloorToInt(m/n)*n;
		}
		private static int MCeilN(float m, int n)
		{
			return Mathf.CeilToInt(m/n)*n;
		}
        /// <summary>
        /// Method that calculates reward per quest completing
        /// </summary>
        /// <param name="tier">Tier of quest</param>
        /// <param name="level">Level of the current player</param>
        /// <returns></returns>
        public static int CFQ(int tier, int level)
		{
			var balance = AppConfig.GameConfig.Balance;
			var tiers = new[] {balance.QuestTier1, balance.QuestTier2, balance.QuestTier3};
			var total = tiers.Sum();
			var slBank = SLBank(level);

			// This tier's share of the quest part of the bank. tier must be 0 to 2.
			return MFloorN(slBank * balance.QuestPercent * tiers[tier] / total, 10);
		}

		public static int RewardForQuestTier(int tier)
		{
			return CFQ(tier, 8);
		}

		private static int SICap()
		{
			return (int)(SLBank(8f) - RespinCap(8) - ClothesCap());
		}

		public static int PerkCost()
		{
			return MFloorN(AppConfig.GameConfig.Balance.PFactor*SICap()/ACR(8), 10);
		}

        public static int ArenaTicketCost
        {
            get { return 1000; }
        }

        /// <summary>
        /// It returns count of teeth that player could receive
        /// at current place which depends on place in race
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static int GetRewardForArenaPlace(int i)
		{
            var list = new float[] {1.75F, 1.25F, 0.7F, 0.1F};
            // i is 1-based. For example, place 2 gives 1.25 * 1000 = 1250.
            return (int) (list[i - 1] * ArenaTicketCost);
        }

        public static int CoinsRewardInArena(int place)
        {
            switch (place)
            {
                case 1:
                    return 1750;
                case 2:
                    return 1250;
                case 3:
                    return 700;
                default:
                    // Any place other than 1 to 3, including 4, gets 100.
                    return 100;
            }
        }
    }
}
