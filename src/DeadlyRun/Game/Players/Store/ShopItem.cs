using System.Threading.Tasks;

namespace DeadlyRun.Game.Players.Store
{
    public enum ShopItemType
    {
        CoinsPackSoft,
        CoinsPackHard,
        CoinsPackForAd,
        TicketsPack
    }

    /// <summary>
    /// Marks the packs that a bank sells as a currency amount.
    /// </summary>
    public interface ICurrencyPack
    {
    }

    /// <summary>
    /// One cell of the banks: a pack of a given size (1-based, the index into its amounts and
    /// prices plus one). Buy pays for it; GiveToPlayer hands its contents over.
    /// </summary>
    public abstract class ShopItem
    {
        public abstract ShopItemType Type { get; }
        public int Size { get; protected set; } = 1;

        /// <summary>
        /// Real-money price in whole dollars; zero for packs paid with game currency.
        /// </summary>
        public virtual int DollarPrice => 0;

        public abstract void Buy();

        public abstract Task GiveToPlayer();
    }
}
