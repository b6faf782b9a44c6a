/*
 * In Init, creates and starts a StoreInternal and passes its configuration builder and the
 * instance itself to Gow.Init. BuyItem routes purchases to it by store name.
 */
using UnityEngine;
using DeadlyRun.Game.Players.Store;
using GameOfWhales;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Base.Store;
using DeadlyRun.Utils;
using PlayFab;
using UnityEngine.Purchasing;

namespace Base.Store
{
    public class Store : GameGlobalMonoBehaviour<Store>
    {
        StoreInternal storeInternal;
        protected override void Init()
        {
            storeInternal = new StoreInternal();
            storeInternal.Start();
            Gow.Initialized += () => gowInitComplete = true;
            Gow.InitializeFailed += (InitializationFailureReason failRaceReason)=> { Debug.LogError(failRaceReason); gowInitComplete  =true; };
            Gow.Init(storeInternal.configurationBuilder, storeInternal);
        }

        
        /// <summary>
        /// Set by the Gow success handler and the failure handler alike, so it marks only that
        /// initialization has finished.
        /// </summary>
        bool gowInitComplete = false;

        public void BuyItem(AppStoreProduct item)
        {
            storeInternal.BuyProductID(item.StoreName);
        }
    }
}
