/*
 * Keeps the player's PlayFab inventory list and consumes items from it through the PlayFab client
 * API. Each callback-based PlayFab call is wrapped in a TaskCompletionSource so callers can await
 * it, and PlayFab errors become exceptions. LoadAndOpenBundles has to run first to fill the list
 * that GetStartItemsPack searches for an existing start pack.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration {
    public class PlayFabInventory : GameGlobalMonoBehaviour<PlayFabInventory>{
        /// <summary>
        /// Filled by LoadAndOpenBundles, which stores the caller's list object itself, so later
        /// removals also change that list.
        /// </summary>
        private List<ItemInstance> inventoryList = new List<ItemInstance>();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
        public async Task<bool> GetStartItemsPack() {
            var tcs = new TaskCompletionSource<bool>();

            // Reads the list of the shared Instance rather than this object's own field. A pack
            // the player already owns is consumed instead of buying another.
            var startsPack = Instance.inventoryList.Find(instance => instance.ItemId == "StartPack");
            if (startsPack != null) {
                tcs.SetResult(await RemoveItem(startsPack.ItemInstanceId));
            } else {
                async void Result(PurchaseItemResult result) {
                    Debug.Log("Start items container recives succes.");
                    // The try sends any failure into tcs, including an empty Items array, because
                    // an exception thrown from an async void callback would not reach the awaiting
                    // caller.
                    try { tcs.SetResult(await RemoveItem(result.Items[0].ItemInstanceId)); }
                    catch (Exception exception) { tcs.SetException(exception); }
                }
                void Error(PlayFabError error) {
                    tcs.SetException(new Exception(error.ErrorMessage));
                    Debug.LogError("Start items container not recives succes. " + error.ErrorMessage);
                }

                // A price of zero makes the purchase free, and Result then consumes the purchased
                // instance.
                PurchaseItemRequest purchaseRequest = new PurchaseItemRequest {
                    ItemId = "StartPack",
                    VirtualCurrency = VirtualCurrency.CZ.ToString(),
                    Price = 0
                };

                PlayFabClientAPI.PurchaseItem(purchaseRequest, Result, Error);
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Consumes one unit of the given instance. The task completes true on success and faults
        /// with the PlayFab error message otherwise, so it never completes false.
        /// </summary>
        private async Task<bool> RemoveItem(string itemInstanceID) {
            var tcs = new TaskCompletionSource<bool>();

            void Result(ConsumeItemResult result) {
                Debug.Log($"{result} consumed succes.");
                tcs.SetResult(true);
            }
            void Error(PlayFabError error) {
                Debug.LogError("Item not consumed succes! " + error.ErrorMessage);
                tcs.SetException(new Exception(error.ErrorMessage));
            }

            ConsumeItemRequest consumeRequest = new ConsumeItemRequest {
                ItemInstanceId = itemInstanceID,
                ConsumeCount = 1
            };

            PlayFabClientAPI.ConsumeItem(consumeRequest, Result, Error);
            
            return await tcs.Task;
        }

        public async Task LoadAndOpenBundles(List<ItemInstance> inventory) {
            inventoryList = inventory;
            var openedBundles = new List<ItemInstance>();
            foreach (var instance  in inventoryList) {
                if (instance.BundleContents != null) {
                    Debug.Log("Opening bundle: " + instance.DisplayName);
                    // Bundles are consumed one at a time. If a consume fails, the exception ends
                    // the loop and no bundle is removed from the list.
                    await RemoveItem(instance.ItemInstanceId);
                    openedBundles.Add(instance);
                }
                
            }
            // Removal waits until after the loop because changing inventoryList while enumerating
            // it would throw.
            openedBundles.ForEach(x => inventoryList.Remove(x));
           

        }
    }
}
