/*
 * Tickets bought with coinZ in packs of 1, 3 or 5, chosen by Size 1 to 3. Buy passes the count and
 * the price to the wallet, and GiveToPlayer adds the tickets with a label such as tickets3.
 */
using System.Linq;
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;

namespace DeadlyRun.Game.Players.Store
{
    /// <summary>
    /// Arena tickets bought with coinZ at the arena ticket cost each.
    /// </summary>
    public class TicketsPackShopItem : ShopItem, ICurrencyPack
    {
        public static readonly string[] ticketNames = { "Ticket", "Bunch of tickets", "Pile of tickets" };
        public static readonly int[] amountsOfTickets = { 1, 3, 5 };

        /// <summary>
        /// The price is count times ArenaTicketCost, recomputed on each read: a cost of 100 makes
        /// the packs 100, 300 and 500.
        /// </summary>
        public static int[] pricesInSoft => amountsOfTickets.Select(count => count * GameValues.ArenaTicketCost).ToArray();

        public override ShopItemType Type => ShopItemType.TicketsPack;

        public TicketsPackShopItem(int size)
        {
            Size = size;
        }

        public override void Buy()
        {
            Profile.Wallet.BuyArenaTicket(amountsOfTickets[Size - 1], pricesInSoft[Size - 1]);
        }

        public override Task GiveToPlayer()
        {
            var count = amountsOfTickets[Size - 1];
            Profile.Inventory.AddTickets(count, CurrencyItemType.BuyTickets, $"tickets{count}");
            return Task.CompletedTask;
        }
    }
}
