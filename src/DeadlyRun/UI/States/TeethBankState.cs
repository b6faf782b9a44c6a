/*
 * Opens the bank for the Teeth currency. The predicate keeps only shop items that implement
 * ICurrencyPack, so only currency packs are listed.
 */
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.UI.States
{
    public class TeethBankState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            var bank = MenuFlowController.ShowBank();
            bank.Init(AppConfig.ShopItems, CurrencyType.Teeth, true, item => item is ICurrencyPack);
            return bank;
        }
    }
}
