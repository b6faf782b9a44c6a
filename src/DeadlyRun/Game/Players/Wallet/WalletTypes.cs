/*
 * The currencies the wallet tracks, and whether a purchase went through.
 */
namespace DeadlyRun.Game.Players.Wallet
{
    public enum CurrencyType
    {
        CoinZ,
        Teeth,
        Tickets
    }

    public enum BuyResult
    {
        Successfull,
        NotEnoughMoney
    }
}
