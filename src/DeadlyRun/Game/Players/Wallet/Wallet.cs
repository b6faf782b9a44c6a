/*
 * Holds the player's two currencies locally and mirrors every change to PlayFab virtual currency,
 * reporting each gain or spend to analytics. AddCurrency and TryBuy update the local amount first,
 * raise CurrencyAmountChanged with the new total, and then send the delta to the server. The
 * server calls are fire-and-forget and only log their outcome. The Buy methods pick a currency and
 * price and give TryBuy a callback that grants the goods only after payment. Teeth bought in-app
 * are not sent to the server here; they are remembered so the next teeth spend can be tagged as
 * in-app money.
 */
#define ANALYTICS

using System;
using System.Threading.Tasks;
using Analytics;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using PlayerProfile = DeadlyRun.Core.Players.Profile;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Data;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using CurrencyType = DeadlyRun.Game.Players.Wallet.CurrencyType;

namespace DeadlyRun.Game.Players.Wallet
{
    public class Wallet
    {
        private int Coinz = 0;
        private int Teeth = 0;

        public event Action<CurrencyType, int> CurrencyAmountChanged = delegate { };

        public Wallet(int coinz, int teeth)
        {
            Teeth = teeth;
            Coinz = coinz;
        }

        /// <summary>
        /// Compares only CoinZ against the fixed ticket cost, while BuyArenaTicket takes its own
        /// cost argument.
        /// </summary>
        public bool CanBuyArenaTicket => GetAmount(CurrencyType.CoinZ) >= GameValues.ArenaTicketCost;  

        public int GetAmount(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.CoinZ:
                    return Coinz;
                case CurrencyType.Teeth:
                    return Teeth;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Set by an in-app teeth gain and cleared by the next teeth spend in TryBuy, which reports
        /// recentIapValue once.
        /// </summary>
        private bool madeAnIapRecently = false;
        private float recentIapValue = 0;

        public void AddCurrency(CurrencyType type, int amount, CurrencyItemType source, string itemId = "_")
        {
            switch (type)
            {
                case CurrencyType.CoinZ:
                    // The compound assignment hands listeners the new total, not the amount added.
                    CurrencyAmountChanged.Invoke(type, Coinz += amount);
                    ChangeCoinzAmountOnServer(amount);
                    An.GetCoinZ(amount, source, itemId);
                    break;
                case CurrencyType.Teeth:
                    CurrencyAmountChanged.Invoke(type, Teeth += amount);
                    // In-app teeth skip the server update and instead mark the purchase for spend
                    // analytics.
                    if (source != CurrencyItemType.InApp)
                    {
                        ChangeTeethAmountOnServer(amount);
                    }
                    else
                    {
                        madeAnIapRecently = true;
                        recentIapValue = amount;
                    }
                    
                    An.GetGoldenTeeth(amount, source, itemId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private void ChangeTeethAmountOnServer(int amount)
        {
            ChangeCurrencyAmountOnServer(CurrencyType.Teeth, amount);
        }

        public void ChangeCoinzAmountOnServer(int amount)
        {
            ChangeCurrencyAmountOnServer(CurrencyType.CoinZ, amount);
        }

        /// <summary>
        /// Maps the currency to the CZ or GT code. A positive delta uses an add request; anything
        /// else uses a subtract request with the negated value, so zero is sent as a subtract of 0.
        /// Results are only logged, and local amounts are never rolled back.
        /// </summary>
        private static void ChangeCurrencyAmountOnServer(CurrencyType type, int amount)
        {
            VirtualCurrency currency;
            
            switch (type)
            {
                case CurrencyType.CoinZ:
                    currency = VirtualCurrency.CZ;
                    break;
                case CurrencyType.Teeth:
                    currency = VirtualCurrency.GT;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            if (amount > 0)
            {
                var request = new AddUserVirtualCurrencyRequest
                {
                    VirtualCurrency = currency.ToString(),
                    Amount = amount
                };
                
                PlayFabClientAPI.AddUserVirtualCurrency(request,
                    result => Debug.Log($"Adding {currency} success"),
                    error => Debug.LogError($"Adding {currency} not success: {error.ErrorMessage}"));
            }
            else
            {
                var request = new SubtractUserVirtualCurrencyRequest
                {
                    VirtualCurrency = currency.ToString(),
                    Amount = -amount
                };

                PlayFabClientAPI.SubtractUserVirtualCurrency(request,
                    result => Debug.Log($"Subtracting {currency} success"),
                    error => Debug.LogError($"Subtracting {currency} not success: {error.ErrorMessage}"));
            }
        }
        
        /// <summary>
        /// Adds the difference between the saved amount and the local one, so the local amount
        /// equals the save afterwards. For example, local 100 and saved 250 adds 150, while local
        /// 300 and saved 250 adds -50. That delta also goes to the server and to analytics with
        /// source FromOldSave.
        /// </summary>
        public async Task LoadOldData()
        {            
            var cloudSave = await SaveController.Load<WalletSave>(SaveType.Wallet);
            
            AddCurrency(CurrencyType.CoinZ, cloudSave.Currencies[CurrencyType.CoinZ] - Coinz, CurrencyItemType.FromOldSave);
            AddCurrency(CurrencyType.Teeth, cloudSave.Currencies[CurrencyType.Teeth] - Teeth, CurrencyItemType.FromOldSave);
        }
        
        public BuyResult SkipQuest()
        {
            // Costs a fixed 2 teeth and grants nothing through the callback.
            return TryBuy(CurrencyType.Teeth, 2, ()=>{}, CurrencyItemType.Quest);
        }

        public BuyResult BuyBooster(BoosterType boosterType)
        {
            var price = GameValues.PerkCost();
            return TryBuy(CurrencyType.CoinZ, price, () =>
            {
                PlayerProfile.Inventory.Chest.AddBooster(boosterType, 1, CurrencyItemType.BuyBoosters);
            }, CurrencyItemType.BuyBoosters, boosterType.ToString());
        }

        public BuyResult BuyCloth(int clothId)
        {
            var wardrobe = PlayerProfile.Inventory;

            var cloth = wardrobe.GetClothById(clothId);
            // Premium clothes are paid in teeth and all others in CoinZ.
            var currencyType = cloth.IsPremium ? CurrencyType.Teeth : CurrencyType.CoinZ;

            return TryBuy(currencyType, cloth.Price, () => wardrobe.PurchaseCloth(cloth), CurrencyItemType.BuyClothes, clothId.ToString());
        }

        public BuyResult BuyReroll()
        {
            return TryBuy(CurrencyType.CoinZ, GameValues.RerollCost(PlayerProfile.Level.Level), ()=>{}, CurrencyItemType.Reroll);
        }

        public BuyResult BuyWeaponSlot()
        {
            return TryBuy(CurrencyType.Teeth, GameValues.OpenWeaponSlotCost(), ()=>{}, CurrencyItemType.BuyWeaponSlot);
        }

        public BuyResult BuyKeys()
        {
            return TryBuy(CurrencyType.Teeth, GameValues.KeysCost(), ()=> PlayerProfile.Inventory.AddKeys(3, CurrencyItemType.BuyKeys), CurrencyItemType.BuyKeys);
        }
        
        /// <summary>
        /// When funds are short, nothing is deducted, the bank menu opens on the missing currency,
        /// and ifEnoughMoney does not run. Otherwise the order is deduct and notify, send the
        /// server delta, report analytics, then grant.
        /// </summary>
        private BuyResult TryBuy(CurrencyType type, int price, Action ifEnoughMoney, CurrencyItemType spendingOn, string itemId = "_")
        {
            if (!IsEnough(type, price))
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnBankClicked(type);
                return BuyResult.NotEnoughMoney;
            }

            switch (type)
            {
                case CurrencyType.CoinZ:
                    CurrencyAmountChanged.Invoke(type, Coinz -= price);
                    ChangeCoinzAmountOnServer(-price);
                    An.SpendCoinZ(price, spendingOn, itemId);
                    break;
                case CurrencyType.Teeth:
                    CurrencyAmountChanged.Invoke(type, Teeth -= price);
                    ChangeTeethAmountOnServer(-price);
                    An.SpendGoldenTeeth(price, spendingOn, itemId);
                    // Only the first teeth spend after an in-app gain carries that gain's value.
                    if (madeAnIapRecently)
                    {
                        An.SpendIapMoney(spendingOn, itemId, recentIapValue);
                        madeAnIapRecently = false;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Runs after the deduction, so a grant that changes the wallet itself, as BuyCoinsPack
            // does, sees the reduced balance.
            ifEnoughMoney?.Invoke();
            return BuyResult.Successfull;
        }

        private bool IsEnough(CurrencyType type, int price)
        {
            return GetAmount(type) >= price;
        }

        public BuyResult BuyArenaTicket(int count, int cost)
        {
            return TryBuy(CurrencyType.CoinZ, cost, () => PlayerProfile.Inventory.AddTickets(count, CurrencyItemType.BuyTickets, $"tickets{count}"), 
                CurrencyItemType.BuyTickets, $"tickets{count}");
        }

        public BuyResult BuyCoinsPack(int priceInTeeth, int amountOfSoft)
        {
            // Spends teeth and then adds CoinZ with source InApp. The CoinZ branch of AddCurrency
            // updates the server whatever the source.
            return TryBuy(CurrencyType.Teeth, priceInTeeth, () => AddCurrency(CurrencyType.CoinZ, amountOfSoft, 
                CurrencyItemType.InApp, $"exchange{priceInTeeth}"), CurrencyItemType.InApp, $"exchange{priceInTeeth}");
        }
    }
}
