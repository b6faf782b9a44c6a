/*
 * Wraps an amount of one CurrencyType as a reward. Type maps the currency to a RewardType for
 * display, and Get pays the amount out along with the reward's analytics source.
 */
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Wallet;

namespace DeadlyRun.Game.Players.Rewards
{
	/// <summary>
	/// CoinZ and teeth go to the wallet, tickets to the inventory.
	/// </summary>
	public class CurrencyReward : Reward
	{
		private readonly CurrencyType currency;

		public override RewardType Type
		{
			get
			{
				switch (currency)
				{
					case CurrencyType.CoinZ: return RewardType.Coins;
					case CurrencyType.Teeth: return RewardType.Teeth;
					// Of the three CurrencyType members, the only one that reaches this branch is
					// Tickets.
					default: return RewardType.Ticket;
				}
			}
		}
		public override int Amount { get; protected set; }
		public override bool HasAmount { get { return true; } }
		/// <summary>
		/// The label is the enum member's name, for example "CoinZ" or "Tickets".
		/// </summary>
		public override string bottomText { get { return currency.ToString(); } }

		public CurrencyReward(CurrencyType currency, int amount, Analytics.CurrencyItemType source) : base(source)
		{
			this.currency = currency;
			Amount = amount;
		}

		public override void Get()
		{
			if (currency == CurrencyType.Tickets)
				Profile.Inventory.AddTickets(Amount, rewardSource);
			else
				Profile.Wallet.AddCurrency(currency, Amount, rewardSource);
		}
	}
}
