/*
 * A reward that grants keys: the amount is fixed when it is built, and Get adds it to the
 * inventory with the source.
 */
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Utils;

namespace DeadlyRun.Game.Players.Rewards
{
	public class KeyReward : Reward
	{
		public override RewardType Type { get { return RewardType.Key; } }
		public override int Amount { get; protected set; }
        /// <summary>
        /// False only for exactly one key; for example, 0 or 2 both report true.
        /// </summary>
        public override bool HasAmount { get { return Amount != 1; } }
        public override string bottomText { get { return ""; } }

        public KeyReward(int amount, Analytics.CurrencyItemType source) : base(source)
		{
			Amount = amount;
		}

		public override void Get()
		{
			Inventory.AddKeys(Amount, rewardSource);
		}
	}
}
