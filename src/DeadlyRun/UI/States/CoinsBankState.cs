/*
 * Opens the bank in CoinZ currency, listing only shop items that are currency packs, and closes it
 * on state exit.
 */
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Windows.Abstract;

namespace DeadlyRun.UI.States
{
    public class CoinsBankState : ModalWindowScreen
    {
        protected override Window InitWindow()
        {
            BankWindow bank = MenuFlowController.ShowBank();
            // The predicate keeps items implementing ICurrencyPack and drops all others.
            bank.Init(AppConfig.ShopItems, CurrencyType.CoinZ, true, item => item is ICurrencyPack);
            return bank;
        }
    }
}
