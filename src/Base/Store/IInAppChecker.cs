using System;
using DeadlyRun.Game.Players.Store;
using PlayFab;
using UnityEngine.Purchasing;

namespace Base.Store
{
    /// <summary>
    /// Checks a purchase and calls continuation with the same product and item, and a null error
    /// when the purchase may be granted.
    /// </summary>
    interface IInAppChecker
    {
        void Check(Product product, ShopItem item, Action<Product, ShopItem, PlayFabError> continuation);
    }
}
