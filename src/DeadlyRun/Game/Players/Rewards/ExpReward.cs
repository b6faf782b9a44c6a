/*
 * An experience reward: Get adds Amount to the player's level progress with the given analytics
 * source, and no text is shown under its icon.
 */
using DeadlyRun.Core.Players;

namespace DeadlyRun.Game.Players.Rewards
{
	public class ExpReward : Reward
	{
		public override RewardType Type { get { return RewardType.Exp; } }
		public override int Amount { get; protected set; }
		public override bool HasAmount { get { return true; } }
		public override string bottomText { get { return ""; } }

		public ExpReward(int amount, Analytics.CurrencyItemType source) : base(source)
		{
			Amount = amount;
		}

		public override void Get()
		{
			Profile.Level.AddExp(Amount, rewardSource);
		}
	}
}
