using DeadlyRun.Game.Players.Wallet;

namespace DeadlyRun.Game
{
    /// <summary>
    /// An amount of one currency, e.g. one ticket for an arena race.
    /// </summary>
    public struct Price
    {
        public int Amount { get; }

        public Price(CurrencyType currency, int amount)
        {
            Amount = amount;
        }
    }
}
