/*
 * A reward of some count of one booster kind: its label and icon come from the booster type, and
 * Get adds Amount of that booster to the inventory chest under the reward's analytics source.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using UnityEngine;

namespace DeadlyRun.Game.Players.Rewards
{
	/// <summary>
	/// Boosters of one type, put into the inventory chest.
	/// </summary>
	public class BoosterReward : Reward
	{
		private readonly BoosterType booster;

		public override RewardType Type { get { return RewardType.Boosters; } }
		public override int Amount { get; protected set; }
		public override bool HasAmount { get { return true; } }
		/// <summary>
		/// The label shown under the icon is the booster's name from Profile.Boostery.
		/// </summary>
		public override string bottomText { get { return Profile.Boostery.GetBoosterName(booster); } }
		public override GameObject View { get { return Icons.GetBoosterView(booster).gameObject; } }

		public BoosterReward(BoosterType booster, int amount, Analytics.CurrencyItemType source) : base(source)
		{
			this.booster = booster;
			Amount = amount;
		}

		public override void Get()
		{
			Profile.Inventory.Chest.AddBooster(booster, Amount, rewardSource);
		}
	}
}
