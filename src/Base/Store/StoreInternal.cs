#define ANALYTICS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Analytics;
using DeadlyRun;
using DeadlyRun.Game.Players.Store;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = System.Object;

namespace Base.Store
{
    /// <summary>
    /// Bridges Unity IAP to the game's shop items; a purchase is granted only after the remote
    /// checker accepts its receipt.
    /// </summary>
    public class StoreInternal : IStoreListener
    {
        private const string Prefix = "com.quaravoinc.deadlyrun.";
        private const string GooglePostfix = ".google";
        private const string ApplePostfix = ".apple";

        private IStoreController storeController;
        private IExtensionProvider storeExtensionProvider;
        private string googlePlayKey;
        public ConfigurationBuilder configurationBuilder;
        
        /// <summary>
        /// Keyed by the Product instances from the controller, so ProcessPurchase must receive the
        /// same instances that OnInitialized stored.
        /// </summary>
        private IDictionary<Product, ShopItem> shopItems = new Dictionary<Product, ShopItem>(); 
        private IInAppChecker checker = new InAppRemoteChecker();

        #region IStoreListener

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("OnInitializeFailed InitializationFailureReason: " + error);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            storeController = controller;
            storeExtensionProvider = extensions;

            // Only products that the store recognises by their StoreName are mapped; any others
            // stay unmapped and cannot be granted.
            foreach (var item in AppConfig.ShopItems.OfType<AppStoreProduct>())
            {
                item.Product = storeController.products.WithID(item.StoreName);

                if (item.Product != null)
                {
                    shopItems[item.Product] = item;
                }
            }
        }

        /// <summary>
        /// Initialises only once; a second call after success does nothing because storeController
        /// is already set.
        /// </summary>
        public void Start()
        {
            if (storeController == null)
            {
                InitializePurchasing();
            }
        }

        public void InitializePurchasing()
        {
            Debug.Log("InitializePurchasing...");

            if (IsInitialized())
            {
                return;
            }

            // The builder is kept in a public field, so each initialisation attempt replaces the
            // previous one.
            configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


            googlePlayKey = "GOOGLE_PLAY_PUBLIC_KEY";
            configurationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(googlePlayKey);

            // Only hard-currency coin packs are registered, all as consumables, so the store will
            // not restore them.
            var consumableProducts = AppConfig.ShopItems.OfType<AppStoreProduct>().Where(item => item.Type == ShopItemType.CoinsPackHard);

            foreach (var item in consumableProducts)
            {
                // The store-specific id is the prefix, the StoreName and a platform postfix, e.g.
                // "coins1" becomes "com.quaravoinc.deadlyrun.coins1.google" on Google Play.
                configurationBuilder.AddProduct(item.StoreName, ProductType.Consumable, new IDs()
                {
                    { Prefix + item.StoreName + ApplePostfix, AppleAppStore.Name },
                    { Prefix + item.StoreName + GooglePostfix, GooglePlay.Name },
                });
            }

            // The result arrives asynchronously through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, configurationBuilder);
        }

        private bool IsInitialized()
        {
            // Both must be set; OnInitialized assigns them together.
            return storeController != null && storeExtensionProvider != null;
        }


        public void BuyProductID(string productId)
        {
            // Ads are suspended before any check, so they are suspended even when the purchase is
            // not started.
            AdSuspendController.IngameSuspend();

            try
            {
                if (IsInitialized())
                {
                    Product product = storeController.products.WithID(productId);

                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                        storeController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("BuyProductID: FAIL. Exception during purchase. " + ex);
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on Apple's Mac OS platform then ...
            if (Application.platform == RuntimePlatform.IPhonePlayer || 
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
                // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }


        /// <summary>
        /// Runs as a callback from the checker. The pending purchase is confirmed only on success
        /// or when the receipt is already used; any other error leaves it pending, so the store
        /// delivers it again later.
        /// </summary>
        private async void OnPurchaseVerified(UnityEngine.Purchasing.Product product, ShopItem shopItem, PlayFabError error)
        {
            if (error != null)
            {
                Debug.LogWarning("Purchase wasn't successful");

                if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
                {
                    Debug.LogWarning("Confirm used pending purchase...");

                    // The receipt was already redeemed, so the transaction is closed without
                    // granting the item a second time.
                    storeController.ConfirmPendingPurchase(product);
                }

                return;
            }

            // The item is granted before the confirmation, so a failure here leaves the purchase
            // pending instead of consuming it unpaid.
            await shopItem.GiveToPlayer();

            An.PurchaseInApp(product, shopItem);

            storeController.ConfirmPendingPurchase(product);

            Debug.LogWarning("Purchase verfied. Confirmed pending");
        }

        public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
        {
            Debugger.Log($"OnPurchaseFailed: FAIL. Product: '{product.definition.storeSpecificId}', PurchaseFailureReason: {failureReason}");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("Processing purchase...");

            // The indexer throws if the product was not mapped in OnInitialized, and the purchase
            // then stays unprocessed.
            ShopItem shopItem = shopItems[args.purchasedProduct];

            // Verify the purchase before giving it
            checker.Check(args.purchasedProduct, shopItem, OnPurchaseVerified);

            // Pending keeps the transaction open until OnPurchaseVerified confirms it.
            return PurchaseProcessingResult.Pending;
        }

        #endregion
    }
}
