/*
 * Opens the bank for the Tickets currency. The predicate keeps only shop items that implement
 * ICurrencyPack, so only currency packs are listed.
 */
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.UI.States
{
    public class TicketsBankState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            var bank = MenuFlowController.ShowBank();
            bank.Init(AppConfig.ShopItems, CurrencyType.Tickets, true, item => item is ICurrencyPack);
            return bank;
        }
    }
}
