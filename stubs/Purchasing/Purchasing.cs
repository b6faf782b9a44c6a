// Stand-in for Unity IAP (UnityEngine.Purchasing), acting as the Google Play store: it initialises with the builder's
// products and answers every purchase unpaid (PaymentDeclined). Only StandInBilling.CompleteNextPurchaseForTest()
// lets the next purchase through, with a Google Play receipt that the PlayFab stand-in is told to accept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IStoreExtension { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        internal string For(string store) => byStore.TryGetValue(store, out var id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private readonly GooglePlayConfig googlePlay = new GooglePlayConfig();
        private class GooglePlayConfig : IGooglePlayConfiguration { public string PublicKey; public void SetPublicKey(string key) => PublicKey = key; }

        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// <summary>
        /// Always hands back the Google Play configuration, so asking for any other store's
        /// configuration throws an InvalidCastException, unlike Unity IAP.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration => (T)(object)googlePlay;

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            // Only the Google Play id is kept; ids given for other stores are dropped.
            products.Add(new ProductDefinition(id, storeIDs?.For(GooglePlay.Name) ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public ProductMetadata(decimal price, string description, string currency) { localizedPrice = price; localizedDescription = description; isoCurrencyCode = currency; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Every product is always purchasable, where Unity IAP reports what the store says.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;
        internal ProductCollection(List<Product> all) => this.all = all;
        /// <summary>
        /// Falls back to matching the store-specific id, where Unity IAP's WithID matches only the
        /// product id and WithStoreSpecificID covers the other.
        /// </summary>
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id) ?? all.FirstOrDefault(p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) => purchasedProduct = product;
    }

    public static class UnityPurchasing
    {
        // Store price tiers, picked by the number in a product id ("coins3" costs the third); other ids cost the first.
        private static readonly decimal[] PriceTiers = { 0.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d =>
            {
                var digits = new string(d.id.Where(char.IsDigit).ToArray());
                int tier = int.TryParse(digits, out var n) && n >= 1 ? Math.Min(n, PriceTiers.Length) - 1 : 0;
                return new Product(d, new ProductMetadata(PriceTiers[tier], d.id, "USD"));
            }).ToList();
            var controller = new StoreController(listener, new ProductCollection(products));
            Debug.Log($"[Purchasing] initializing {products.Count} products");
            EngineLoop.Post(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }

        private class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;
            private readonly List<Product> pending = new List<Product>();
            public ProductCollection products { get; }
            public StoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            /// <summary>
            /// Any extension type other than IAppleExtensions fails the cast here with an
            /// InvalidCastException.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Restoring always reports false on a later frame and restores nothing, where Unity
            /// IAP reports the result of the store's restore.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => EngineLoop.Post(() => callback?.Invoke(false));

            public void InitiatePurchase(Product product)
            {
                if (!StandInBilling.TakeGrant())
                {
                    Debug.Log($"[Purchasing] {product.definition.storeSpecificId}: payment declined");
                    EngineLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                string json = JsonConvert.SerializeObject(new
                {
                    orderId = "GPA." + token.Substring(0, 20), packageName = "com.quaravoinc.deadlyrun", productId = product.definition.storeSpecificId,
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = token
                });
                // The signature is a plain SHA-256 hash of the JSON, not a Google Play RSA
                // signature, so real receipt validation would reject it.
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                product.receipt = JsonConvert.SerializeObject(new
                {
                    Store = GooglePlay.Name, TransactionID = token, Payload = JsonConvert.SerializeObject(new { json, signature })
                });
                PlayFab.PlayFabTitle.AcceptReceipt(json);
                Debug.Log($"[Purchasing] {product.definition.storeSpecificId}: paid (test grant)");
                EngineLoop.Post(() =>
                {
                    pending.Add(product);
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (pending.Remove(product)) StandInBilling.Record(product);
            }
        }
    }

    // Stand-in's own: a test lets the next purchase through, and reads the products whose purchase completed.
    public static class StandInBilling
    {
        private static bool grantNext;
        private static readonly List<string> confirmed = new List<string>();
        public static IReadOnlyList<string> CompletedPurchases => confirmed;

        static StandInBilling() => EngineLoop.Resetting += () => { grantNext = false; confirmed.Clear(); };

        public static void CompleteNextPurchaseForTest() => grantNext = true;

        internal static bool TakeGrant() { bool g = grantNext; grantNext = false; return g; }

        internal static void Record(Product product)
        {
            confirmed.Add(product.definition.storeSpecificId);
            Debug.Log($"[Purchasing] {product.definition.storeSpecificId}: purchase completed");
        }
    }
}
