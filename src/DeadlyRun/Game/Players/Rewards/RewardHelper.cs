using System.Collections.Generic;
using System.Linq;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Tools;

namespace DeadlyRun.Game.Players.Rewards
{
	/// <summary>
	/// Builds the rewards of races, daily visits, level-ups, Facebook and chests; the amounts come
	/// from GameValues and the balance config.
	/// </summary>
	public static class RewardHelper
	{
		private const int ChestsInRoom = 9;

		public static List<Reward> CreateRewardForRaceComplete(int level, int place)
		{
			return new List<Reward>
			{
				new CurrencyReward(CurrencyType.CoinZ, GameValues.MoneyForPlace(level, place), CurrencyItemType.Race),
				new ExpReward(GameValues.ExpRewardPerPlace(level, place), CurrencyItemType.Race)
			};
		}

		public static List<Reward> CreateRewardForArena(int level, int place)
		{
			return new List<Reward>
			{
				new CurrencyReward(CurrencyType.CoinZ, GameValues.CoinsRewardInArena(place), CurrencyItemType.Arena),
				new ExpReward(GameValues.ExpRewardPerPlace(level, place), CurrencyItemType.Arena)
			};
		}

		/// <summary>
		/// The tutorial's daily reward is the first key; later days add a first place's coinZ.
		/// </summary>
		public static List<Reward> CreateDailyReward()
		{
			if (Profile.Tutorial.IsTutorialDaylyRewardAvailavble)
				return new List<Reward> { new KeyReward(1, CurrencyItemType.Tutorial) };

			return new List<Reward>
			{
				new KeyReward(1, CurrencyItemType.Event),
				new CurrencyReward(CurrencyType.CoinZ, GameValues.MoneyForPlace(Profile.Level.Level, 1), CurrencyItemType.Event)
			};
		}

		/// <summary>
		/// Teeth for the level, and the weapons that chests offer from this level on.
		/// </summary>
		public static IEnumerable<Reward> CreateRewardsForGettingTo(int level)
		{
			yield return new CurrencyReward(CurrencyType.Teeth, GameValues.PremPLev(), CurrencyItemType.Event);
			foreach (var weapon in WeaponsInfo.Instance.Weapons.Where(info => info.OpenedLevel == level))
				yield return new WeaponReward(weapon.ItemType, RewardType.UnlockWeapon, CurrencyItemType.Event);
		}

		public static Reward CreateRewardForFacebookConnect()
		{
			return new CurrencyReward(CurrencyType.Teeth, GameValues.PremPLev(), CurrencyItemType.Event);
		}

		/// <summary>
		/// One set per chest of the room, in random order: teeth, a weapon not owned yet, a closed
		/// cloth and a closed premium cloth, two boosters, and coinZ for the rest (and for a weapon
		/// or cloth that is no longer there). Until the chests tutorial is done the first chest holds
		/// the next weapon, whatever its level.
		/// </summary>
		public static List<List<Reward>> GenerateChestsRewards()
		{
			var level = Profile.Level.Level;
			var inventory = Profile.Inventory;
			var tutorial = !Profile.Tutorial.IsChestsTutorialComplete;
			System.Func<Reward> coins = () => new CurrencyReward(CurrencyType.CoinZ, GameValues.ChestV(level), CurrencyItemType.Chest);

			var weapons = WeaponsInfo.Instance.Weapons
				.Where(info => !inventory.Weapons.Contains(info.ItemType) && (tutorial || info.OpenedLevel <= level))
				.OrderBy(info => info.OpenedLevel).ToList();

			var sets = new List<Reward>
			{
				new CurrencyReward(CurrencyType.Teeth, GameValues.TeethInChest(level), CurrencyItemType.Chest),
				new BoosterReward(Profile.Boostery.randomBooster, 1, CurrencyItemType.Chest),
				new BoosterReward(Profile.Boostery.randomBooster, 1, CurrencyItemType.Chest)
			};
			foreach (var premium in new[] { false, true })
			{
				var cloth = inventory.GetRandomClosedClothes(1, premium).FirstOrDefault();
				sets.Add(cloth != null ? new ClothReward(cloth, CurrencyItemType.Chest) : coins());
			}
			while (sets.Count < ChestsInRoom - 1)
				sets.Add(coins());

			var rewards = sets.OrderBy(reward => UnityEngine.Random.value).ToList();
			var weaponReward = weapons.Count == 0 ? coins()
				: new WeaponReward((tutorial ? weapons[0] : weapons.RandomElement()).ItemType, RewardType.Weapon, CurrencyItemType.Chest);
			rewards.Insert(tutorial ? 0 : UnityEngine.Random.Range(0, ChestsInRoom), weaponReward);

			return rewards.Select(reward => new List<Reward> { reward }).ToList();
		}
	}
}
