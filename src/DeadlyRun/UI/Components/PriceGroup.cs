/*
 * Init writes the price as text and turns on exactly one of the three currency icons, the one
 * matching the currency.
 */
using DeadlyRun.Game.Players.Wallet;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Components
{
    /// <summary>
    /// A price: the amount and the icon of its currency.
    /// </summary>
    public class PriceGroup : MonoBehaviour
    {
        [SerializeField] private Text amount;
        [SerializeField] private GameObject coinZIcon;
        [SerializeField] private GameObject teethIcon;
        [SerializeField] private GameObject ticketsIcon;

        public void Init(CurrencyType currency, int price)
        {
            amount.text = price.ToString();
            // Every icon is set on or off on each call, so reusing the group for another currency
            // leaves no stale icon.
            coinZIcon.SetActive(currency == CurrencyType.CoinZ);
            teethIcon.SetActive(currency == CurrencyType.Teeth);
            ticketsIcon.SetActive(currency == CurrencyType.Tickets);
        }
    }
}
