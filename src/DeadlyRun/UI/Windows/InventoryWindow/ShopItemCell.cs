/*
 * Displays one bank pack and buys it on click. Init picks a setup by the item's runtime type. Soft
 * and ticket packs are priced in in-game currency, and their button is disabled when the wallet
 * can't pay. Hard packs show the store product's localized text and price. Every setup turns on
 * one icon chosen by pack size.
 */
using System;
using System.Collections.Generic;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Data;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.InventoryWindow
{
    public class ShopItemCell : MonoBehaviour
    {
        [SerializeField, EditorAssigned] protected Text amount;

        [SerializeField, EditorAssigned] protected Text label;

        [SerializeField, EditorAssigned] protected Text price;

        [SerializeField, EditorAssigned] protected Button buyButton;

        /// <summary>
        /// Shown only on hard-currency packs, for players who are not donaters.
        /// </summary>
        [SerializeField, EditorAssigned] protected GameObject noAds;

        protected ShopItem shopItem;

        [SerializeField, EditorAssigned] protected List<Image> ticketIcons;

        [SerializeField, EditorAssigned] protected List<Image> softIcons;

        [SerializeField, EditorAssigned] protected List<Image> hardIcons;

        protected BankWindow window;

        private int iconIndex;

        public virtual void Init(BankWindow window, ShopItem shopItem)
        {
            try
            {
                this.window = window;

                this.shopItem = shopItem;

                // Size is 1-based, so a size-3 pack uses index 2 both here and in the static name,
                // amount and price arrays.
                iconIndex = shopItem.Size - 1;
                // Any other item type leaves the texts and icons untouched.
                switch (shopItem)
                {
                    case SoftCoinsPackShopItem softCoinsItem:
                        SetUp(softCoinsItem);
                        break;
                    case HardCoinsPackShopItem hardCoinsItem:
                        SetUp(hardCoinsItem);
                        noAds.SetActive(!Core.Players.Profile.Data.IsDonater);
                        break;
                    case TicketsPackShopItem ticketsPackItem:
                        SetUp(ticketsPackItem);
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void SetUp(TicketsPackShopItem ticketsPackItem)
        {
            label.text = TicketsPackShopItem.ticketNames[ticketsPackItem.Size - 1].Localize();

            amount.text = TicketsPackShopItem.amountsOfTickets[ticketsPackItem.Size - 1].ToString();

            var cost = TicketsPackShopItem.pricesInSoft[ticketsPackItem.Size - 1];
            price.text = "{0} [0|Coin|CoinZ]".LocalizeFormat(cost);
            // Ticket packs cost CoinZ. The button is only ever disabled here, never re-enabled.
            if (cost > Core.Players.Profile.Wallet.GetAmount(CurrencyType.CoinZ))
                buyButton.interactable = false;

            ticketIcons[iconIndex].gameObject.SetActive(true);
        }

        private void SetUp(SoftCoinsPackShopItem softCoinsItem)
        {
            label.text = SoftCoinsPackShopItem.softNames[softCoinsItem.Size - 1].Localize();

            amount.text = SoftCoinsPackShopItem.amountsOfSoft[softCoinsItem.Size - 1].ToString();

            var cost = SoftCoinsPackShopItem.pricesInTeeth[softCoinsItem.Size - 1];
            price.text = "{0} [0|Tooth|Teeth]".LocalizeFormat(cost);
            // Soft packs cost Teeth, checked against the current balance.
            if (cost > Core.Players.Profile.Wallet.GetAmount(CurrencyType.Teeth))
                buyButton.interactable = false;

            softIcons[iconIndex].gameObject.SetActive(true);
        }

        private void SetUp(HardCoinsPackShopItem hardCoinsItem)
        {
            // Null-conditionals let a missing product or metadata leave the label empty and the
            // price a bare space.
            var metadata = hardCoinsItem?.Product?.metadata;
            label.text = metadata?.localizedDescription;
            amount.text = GameValues.AmountOfCurrencyPackForLevel(Level.Level, shopItem.Size, shopItem.Type)
                .ToString();

            price.text = $"{metadata?.isoCurrencyCode} {metadata?.localizedPrice}";

            hardIcons[iconIndex].gameObject.SetActive(true);
        }

        [UsedImplicitly]
        public virtual void OnClick()
        {
            shopItem.Buy();
            // Buying always navigates back, whatever the purchase outcome.
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.OnBackClicked();
        }
    }
}
