/*
 * Validates a Google Play purchase through PlayFab. The Unity IAP receipt is unpacked through
 * three nested JSON layers, and the inner purchase JSON and its signature are sent to
 * ValidateGooglePlayPurchase. The continuation runs later from a PlayFab callback, with a null
 * error on success or with the PlayFabError on failure. Check returns before either outcome is
 * known.
 */
using DeadlyRun.Game.Players.Store;
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

namespace Base.Store
{
    class InAppRemoteChecker : IInAppChecker
    {
        public void Check(Product product, ShopItem item, Action<Product, ShopItem, PlayFabError> continuation)
        {
            Debug.Log(String.Format("Purchase json: {0}, 123", product?.receipt));

            {
                var definition = new
                {
                    Store = "",
                    TransactionID = "",
                    Payload = ""
                };
                var payloadDefinition = new
                {
                    signature = "",
                    json = "",
                };
                var jsonDefinition = new
                {
                    orderId = "",
                    packageName = "",
                    productId = "",
                    purchaseTime = (long)0,
                    purchaseState = 0,
                    purchaseToken = "",
                };
                // The receipt's Payload field is itself a JSON string, and that payload's json
                // field is another one, so each layer is deserialized separately. Each anonymous
                // template's field values only fix the types.
                var donationReceipt = JsonConvert.DeserializeAnonymousType(product.receipt, definition);
                Debug.Log(String.Format("Receipt: {0}", donationReceipt));

                var donationPayload = JsonConvert.DeserializeAnonymousType(donationReceipt.Payload, payloadDefinition);
                Debug.Log(String.Format("Payload: {0}", donationPayload));

                var donationJson = JsonConvert.DeserializeAnonymousType(donationPayload.json, jsonDefinition);
                Debug.Log(String.Format("Json: {0}", donationJson));

                // The request carries the inner json string unchanged, together with its
                // signature.
                ValidateGooglePlayPurchaseRequest lt = new  ValidateGooglePlayPurchaseRequest()
                {
                    ReceiptJson = donationPayload.json,
                    Signature = donationPayload.signature,
                };

                PlayFabClientAPI.ValidateGooglePlayPurchase(lt,
                    result => OnResultReceived(result, product, item, continuation),
                    error => OnError(error, product, item, continuation));
            }
            Debug.Log("Sent validation request");
        }

        /// <summary>
        /// Logs the message and forwards the PlayFab error unchanged to the continuation.
        /// </summary>
        private void OnError(PlayFabError error, Product product, ShopItem item, Action<Product, ShopItem, PlayFabError> continuation)
        {
            Debug.LogWarning(String.Format("Error verifying purchase: {0}", error.ErrorMessage));
            continuation(product, item, error);
        }

        private void OnResultReceived(ValidateGooglePlayPurchaseResult result, Product product, ShopItem item, Action<Product, ShopItem, PlayFabError> continuation)
        {
            Debug.Log("Validation successfull");
            continuation(product, item, null);
        }
    }
}
