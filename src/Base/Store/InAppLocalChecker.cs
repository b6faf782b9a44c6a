/*
 * Accepts every purchase: it calls the continuation at once, synchronously, with the same product
 * and item and a null error.
 */
using DeadlyRun.Game.Players.Store;
using UnityEngine.Purchasing;
using System;

namespace Base.Store
{
    class InAppLocalChecker : IInAppChecker
    {
        public void Check(Product product, ShopItem item, Action<Product, ShopItem, PlayFab.PlayFabError> continuation)
        {
            continuation(product, item, null);
        }
    }
}
