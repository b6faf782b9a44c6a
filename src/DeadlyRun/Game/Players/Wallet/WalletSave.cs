/*
 * A serializable snapshot of both currency amounts, stored under SaveType.Wallet and sent to the
 * cloud as itself. The parameterless constructor seeds CoinZ and Teeth at zero, so
 * Wallet.LoadOldData finds both keys.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players.Saves;

namespace DeadlyRun.Game.Players.Wallet
{
    [Serializable]
    public class WalletSave : ISaveable<WalletSave>
    {
        public SaveType Type => SaveType.Wallet;

        public IDictionary<CurrencyType, int> Currencies;

        public ISaveable ForCloud()
        {
            return this;
        }

        public WalletSave(IDictionary<CurrencyType, int> currencies)
        {
            Currencies = currencies;
        }

        public WalletSave()
        {
            Currencies = new Dictionary<CurrencyType, int>()
            {
                {CurrencyType.CoinZ, 0},
                {CurrencyType.Teeth, 0},
            };
        }
    }
}
