/*
 * Fills a bank screen with currency-pack cells, then slides the row so the pack for the requested
 * currency lines up at the left edge. Cells appear in creation order: ticket packs (only when the
 * profile's tutorial flag enables the ticket shop), then an optional ad-reward cell, then the
 * other currency packs.
 */
using System;
using System.Linq;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.InventoryWindow;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
	public class BankWindow : Window
	{
		/// <summary>
		/// Prefab for the single ad-reward cell. Its LayoutElement minWidth also serves as the
		/// width of one cell when the row is scrolled.
		/// </summary>
		[SerializeField, EditorAssigned] private ShopItemCell adItemPrefab;
		[SerializeField, EditorAssigned] private Transform cellsParent;
		[EditorAssigned, SerializeField] private ShopItemCell itemPrefab;

		public void Init(ShopItem[] shopItems, CurrencyType currency, bool withWatchAd, Func<ShopItem, bool> filterPredicate)
		{
		    if (Core.Players.Profile.Tutorial.IsTicketShopEnabled)
		    {
		        var ticketItems = shopItems.Where(item => item is TicketsPackShopItem);
		        foreach (var ticketsItem in ticketItems)
		        {
		            var clone = Instantiate(itemPrefab);
		            clone.transform.SetParent(cellsParent, false);
		            clone.transform.localScale = Vector3.one;
		            clone.Init(this, ticketsItem);
		        }
		    }

		    if (withWatchAd)
			{
                var clone = Instantiate(adItemPrefab);
                clone.transform.SetParent(cellsParent, false);
			    clone.transform.localScale = Vector3.one;
                // Passes the first CoinsPackForAd item to the ad cell, or null if the array holds
                // none.
                clone.Init(this, shopItems.FirstOrDefault(item => item.Type == ShopItemType.CoinsPackForAd));
		    }

		    // Ticket packs are excluded here because they were already added above when enabled.
		    var coinItems = shopItems
		        .Where(item => item is ICurrencyPack && !(item is TicketsPackShopItem));
            foreach (var coinsItem in coinItems)
		    {
		        var clone = Instantiate(itemPrefab);
		        clone.transform.SetParent(cellsParent, false);
		        clone.transform.localScale = Vector3.one;
		        clone.Init(this, coinsItem);
		    }

		    ShopItemType shopItemType;
		    switch (currency)
		    {
		        case CurrencyType.CoinZ:
		            shopItemType = ShopItemType.CoinsPackSoft;
		            break;
		        case CurrencyType.Teeth:
		            shopItemType = ShopItemType.CoinsPackHard;
		            break;
		        case CurrencyType.Tickets:
		            shopItemType = ShopItemType.TicketsPack;
		            break;
		        default:
		            throw new ArgumentOutOfRangeException("currency", currency, null);
		    }
		    // Finds the target pack's position among the listed items. Ticket items count only
		    // when the ticket shop is on; the single | evaluates both sides. IndexOf then locates
		    // the first currency pack of the chosen type.
		    var i = shopItems.Where(item => !(item is TicketsPackShopItem) | Core.Players.Profile.Tutorial.IsTicketShopEnabled).ToList().IndexOf(shopItems.Where(item => item is ICurrencyPack && item.Type == shopItemType).FirstOrDefault());
		    // The ad cell adds one slot before the packs, but it is counted only when the target
		    // is the hard currency.
		    if (withWatchAd) {
			    if (shopItemType == ShopItemType.CoinsPackHard)
				    i++;
		    }

		    var layoutElementWidth = adItemPrefab.GetComponent<LayoutElement>().minWidth;
		    // Example: a width of 200 and i = 2 give x = -400. The two-argument Vector3 keeps y
		    // and sets z to 0.
		    cellsParent.transform.localPosition =
		        new Vector3(-layoutElementWidth * i, cellsParent.transform.localPosition.y);
		}
	}
}
