using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Wallet;

namespace DeadlyRun.Game.Players.Store
{
    /// <summary>
    /// Teeth for real money, sold through the app store as product "coins{size}".
    /// </summary>
    public class HardCoinsPackShopItem : AppStoreProduct, ICurrencyPack
    {
        private static readonly int[] dollarPrices = { 1, 5, 10, 20, 50, 100 };

        public override ShopItemType Type => ShopItemType.CoinsPackHard;
        public override int DollarPrice => dollarPrices[Size - 1];

        public HardCoinsPackShopItem(int size)
        {
            Size = size;
            StoreName = "coins" + size;
        }

        /// <summary>
        /// Runs only once the store's receipt is verified; as an in-app source the teeth are not
        /// added on the server by the wallet.
        /// </summary>
        public override Task GiveToPlayer()
        {
            var amount = GameValues.AmountOfCurrencyPackForLevel(Profile.Level.Level, Size, Type);
            Profile.Wallet.AddCurrency(CurrencyType.Teeth, amount, CurrencyItemType.InApp, StoreName);
            return Task.CompletedTask;
        }
    }
}
