// Stand-in for the Game of Whales SDK (GameOfWhales): Init logs the store's products and reports Initialized on a later frame.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GameOfWhales
{
    public static class Gow
    {
        public static event Action Initialized;
        public static event Action<InitializationFailureReason> InitializeFailed;

        static Gow() => EngineLoop.Resetting += () => { Initialized = null; InitializeFailed = null; };

        public static void Init(ConfigurationBuilder builder, IStoreListener listener)
        {
            Debug.Log($"[GameOfWhales] Init with {builder?.products.Count() ?? 0} products");
            EngineLoop.Post(() =>
            {
                if (builder == null) InitializeFailed?.Invoke(InitializationFailureReason.PurchasingUnavailable);
                else Initialized?.Invoke();
            });
        }
    }
}
