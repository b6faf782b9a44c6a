/*
 * A coinZ pack bought with teeth, in sizes numbered 1 to 3. Amounts and prices are computed fresh
 * from the player's level on every read, through GameValues for the soft and hard pack types. Buy
 * hands the price and the amount to the wallet, while GiveToPlayer adds the coinZ directly and
 * labels the event with the teeth price.
 */
using System.Linq;
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Wallet;

namespace DeadlyRun.Game.Players.Store
{
    /// <summary>
    /// CoinZ bought with teeth: each size costs the teeth of the hard pack of that size.
    /// </summary>
    public class SoftCoinsPackShopItem : ShopItem, ICurrencyPack
    {
        public static readonly string[] softNames = { "Handful of coinZ", "Bag of coinZ", "Chest of coinZ" };

        public static int[] amountsOfSoft => Sizes(ShopItemType.CoinsPackSoft);
        public static int[] pricesInTeeth => Sizes(ShopItemType.CoinsPackHard);

        public override ShopItemType Type => ShopItemType.CoinsPackSoft;

        public SoftCoinsPackShopItem(int size)
        {
            Size = size;
        }

        /// <summary>
        /// Produces one value for each size from 1 to softNames.Length, which is why callers index
        /// with Size - 1. A Size outside 1..3 throws.
        /// </summary>
        private static int[] Sizes(ShopItemType type) => Enumerable.Range(1, softNames.Length)
            .Select(size => GameValues.AmountOfCurrencyPackForLevel(Profile.Level.Level, size, type)).ToArray();

        public override void Buy()
        {
            Profile.Wallet.BuyCoinsPack(pricesInTeeth[Size - 1], amountsOfSoft[Size - 1]);
        }

        public override Task GiveToPlayer()
        {
            Profile.Wallet.AddCurrency(CurrencyType.CoinZ, amountsOfSoft[Size - 1], CurrencyItemType.InApp, $"exchange{pricesInTeeth[Size - 1]}");
            return Task.CompletedTask;
        }
    }
}
