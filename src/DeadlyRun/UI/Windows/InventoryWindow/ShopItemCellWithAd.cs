/*
 * Ad-reward variant of the bank cell: it grants its pack after a completed video instead of
 * charging a price.
 */
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Tools.Ads;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using UnityEngine.Advertisements;

namespace DeadlyRun.UI.Windows.InventoryWindow
{
    class ShopItemCellWithAd : ShopItemCell
    {
        private BankWindow bank;

        /// <summary>
        /// Does not call the base Init; it stores the window and item and sets only the amount
        /// text.
        /// </summary>
        public override void Init(BankWindow window, ShopItem shopItem)
        {
            bank = window;
            this.shopItem = shopItem;

            amount.text = GameValues.AmountOfCurrencyPackForLevel(Core.Players.Profile.Level.Level, shopItem.Size, shopItem.Type)
                .ToString();
        }

        public override void OnClick()
        {
            // With no video available, the bank closes and the no-ads popup is queued for when it
            // finishes closing.
            if (!AdController.Video.IsAvailable)
            {
                bank.OnOutsideClick();
                bank.Closed += () => GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowNoAdsPopUp();
                return;
            }

            AdController.Video.Show(GetReward, "adFromShop");
        }

        private void GetReward(ShowResult result)
        {
            // Skipped videos grant nothing, and only failures disable the button.
            if (result == ShowResult.Finished)
                shopItem.GiveToPlayer();

            if (result == ShowResult.Failed)
                buyButton.interactable = false;
        }
    }
}
