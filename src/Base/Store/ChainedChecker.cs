/*
 * Runs the local check first and the remote check only when the local one reports a null error; a
 * local error goes straight to the caller's continuation and the remote check is skipped.
 */
using DeadlyRun.Game.Players.Store;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using System;

namespace Base.Store
{
    class ChainedChecker: IInAppChecker
    {
        IInAppChecker localCheker = new InAppLocalChecker();
        IInAppChecker remoteChecker = new InAppRemoteChecker();

        public void Check(Product product, ShopItem item, Action<Product, ShopItem, PlayFabError> continuation)
        {
            localCheker.Check(product, item, (product1, item1, error)  => { 
                if (error == null)
                {
                    // Passes the original product and item, not the callback's copies.
                    remoteChecker.Check(product, item, continuation);
                }
                else
                {
                    continuation(product, item, error);
                }
            });
        }
    }
}
