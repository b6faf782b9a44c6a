/*
 * A shop item paid for with a rewarded video. Buy shows the ad, and only a Finished result leads
 * to GiveToPlayer, which adds coinZ sized by the player's level and the pack size.
 */
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Tools.Ads;
using UnityEngine.Advertisements;

namespace DeadlyRun.Game.Players.Store
{
    /// <summary>
    /// CoinZ for a rewarded video watched to the end.
    /// </summary>
    public class AdCoinsPackShopItem : ShopItem
    {
        public override ShopItemType Type => ShopItemType.CoinsPackForAd;

        public override void Buy()
        {
            AdController.Video.Show(result =>
            {
                // Skipped or failed videos give nothing.
                if (result == ShowResult.Finished)
                    GiveToPlayer();
            }, "adFromShop");
        }

        public override Task GiveToPlayer()
        {
            var amount = GameValues.AmountOfCurrencyPackForLevel(Profile.Level.Level, Size, Type);
            Profile.Wallet.AddCurrency(CurrencyType.CoinZ, amount, CurrencyItemType.WatchAd);
            return Task.CompletedTask;
        }
    }
}
