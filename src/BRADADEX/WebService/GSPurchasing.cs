/*
 * Handles purchases through GameSparks: store receipt verification and buying virtual goods with
 * in-game currency. PurchaseVerify sends receipts down the Google Play path, and BuyVirtualGoods
 * sends a "buyVirtualGoodsExt" event with any special-offer factors attached. The reply handlers
 * in this class finish in OnPurchaseComplete, which turns the reply JSON into a PurchaseResponse,
 * updates the player's currency and rewards on success, and calls the caller's callback with the
 * product id. On failure, the callback gets a PurchaseResponse whose only content is the error
 * JSON.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using System.Collections.Generic;
using System;
using UnityEngine;
using SelneRa;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
    public static class GSPurchasing
    {
        /// <summary>
        /// Deserialized from a successful reply's script data; on failure OnPurchaseComplete builds
        /// an empty one and fills only error.
        /// </summary>
        public class PurchaseResponse
        {
            [JsonProperty]
            public int hardCurrencyBalance { get; set; }
            [JsonProperty]
            public int softCurrencyBalance { get; set; }
            [JsonProperty]
            public int vipPointsBalance { get; set; }
            [JsonProperty]
            public Dictionary<string, string> consumedGoods { get; private set; }

            [JsonProperty]
            public Rewards rewards;

            /// <summary>
            /// JsonIgnore keeps this out of deserialization, so it is set only from the raw error
            /// JSON on the failure path.
            /// </summary>
            [JsonIgnore]
            public string error;
        }

        /// <summary>
        /// Passes the receipt straight to the Google Play verification path.
        /// </summary>
        public static void PurchaseVerify(string productID, string receipt, bool isTestPurchase, Action<string, PurchaseResponse> callback)
        {
            GooglePlayPurchaseVerify(productID, receipt, callback);
        }


        /// <summary>
        /// Looks up analytics special offers for the item. If a "CGGameOfWhales" entry exists, its
        /// price factor, count factor and payload go into the script data; otherwise the request
        /// carries noOffer = true.
        /// </summary>
        public static void BuyVirtualGoods(string shortCode, Currencies currency, int quantity, Action<string, PurchaseResponse> callback)
        {
            var alloffers = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(shortCode);

            float cpr = 0f, cnr = 0f;

            GameSparks.Core.GSRequestData gameSparksRequestData = new GameSparks.Core.GSRequestData();

            if (alloffers != null && alloffers.ContainsKey("CGGameOfWhales"))
            {
                cpr = alloffers["CGGameOfWhales"].PriceFactor;
                cnr = alloffers["CGGameOfWhales"].CountFactor;

                gameSparksRequestData.AddNumber("priceFactor", cpr);

                gameSparksRequestData.AddNumber("countFactor", cnr);

                gameSparksRequestData.AddString("payload", alloffers["CGGameOfWhales"].Payload);
            }
            else
            {
                gameSparksRequestData.AddBoolean("noOffer", true);
            }

            // Adds one unit per whole 100 of the count factor: cnr 250 adds 2, cnr 99 adds 0, and
            // with no offer cnr stays 0 and quantity is unchanged.
            quantity += Mathf.FloorToInt(cnr / 100.0f);

            new LogEventRequest()
            .SetEventAttribute("currencyShortCode", currency.ToString())
            .SetEventAttribute("quantity", quantity.ToString())
            .SetEventAttribute("itemShortCode", shortCode)
            .SetScriptData(gameSparksRequestData)
            .SetEventKey("buyVirtualGoodsExt")
            .Send((response) =>
            {
                // Failure still goes through OnPurchaseComplete, so the callback receives a
                // PurchaseResponse with error set instead of nothing.
                if (response.HasErrors)
                {
                    CGDebug.LogException("GSPurchasing::BuyVirtualGoods Failed : " + response.Errors.JSON, CGDebug.Priority.High);
                    OnPurchaseComplete(shortCode, false, response.Errors.JSON, callback);
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService | CGDebug.Mask.Purchases))
                    Debug.LogError("GSPurchasing::BuyVirtualGoods : " + response.JSONString);

                // A failed catalog update is only logged, and the purchase is still reported as a
                // success below.
                try
                {
                    GSConfiguration.mCatalog.UpdateDataSet(GSConfiguration.DataSet.tieredSpender, response);
                }
                catch (Exception exception)
                {
                    CGDebug.LogException(exception, CGDebug.Priority.High);
                }

                OnPurchaseComplete(shortCode, true, response.ScriptData.JSON, callback);

            });
        }

        /// <summary>
        /// The receipt is JSON whose "Payload" value is itself a JSON string holding "signature"
        /// and "json". If either key is missing, the matching value stays null and the request is
        /// sent anyway.
        /// </summary>
        static void GooglePlayPurchaseVerify(string productID, string googlePlayStoreReceipt, Action<string, PurchaseResponse> callback)
        {
            Dictionary<string, string> details = ExtensionMethods.FromJson<Dictionary<string, string>>(googlePlayStoreReceipt);

            string signature = null;
            string signedData = null;

            if (details.ContainsKey("Payload"))
            {
                var rec = ExtensionMethods.FromJson<Dictionary<string, string>>(details["Payload"]);

                if (rec != null && rec.Count > 0)
                {
                    if (rec.ContainsKey("signature"))
                    {
                        signature = rec["signature"];
                    }

                    if (rec.ContainsKey("json"))
                    {
                        signedData = rec["json"];
                    }
                }
            }


            new GooglePlayBuyGoodsRequest()
            .SetSignature(signature)
            .SetSignedData(signedData)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    OnPurchaseComplete(productID, false, response.Errors.JSON, callback);
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService) || CGDebug.CanLog(CGDebug.Mask.Purchases))
                    Debug.Log("GSPurchasing::GooglePlayPurchaseVerify : " + response.JSONString);

                OnPurchaseComplete(productID, true, response.ScriptData.JSON, callback);
            });
            return;
        }

        /// <summary>
        /// The receipt's "Payload" value is sent as the receipt as-is, or null when the key is
        /// missing.
        /// </summary>
        static void iOSPurchaseVerify(string productID, string iOSAppStoreReceipt, bool isSandboxPurchase, Action<string, PurchaseResponse> callback)
        {
            Dictionary<string, string> details = ExtensionMethods.FromJson<Dictionary<string, string>>(iOSAppStoreReceipt);

            string signature = null;

            if (details.ContainsKey("Payload"))
            {
                signature = details["Payload"];
            }

            if (CGDebug.CanLog(CGDebug.Mask.Purchases))
                Debug.Log("iOS Payload : " + signature);

            new IOSBuyGoodsRequest()
            .SetReceipt(signature)
            .SetSandbox(isSandboxPurchase)
            .Send((response) => 
            {
                if (response.HasErrors)
                {
                    OnPurchaseComplete(productID, false, response.Errors.JSON, callback);
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService) || CGDebug.CanLog(CGDebug.Mask.Purchases))
                    Debug.Log("GSPurchasing::iOSPurchaseVerify : " + response.JSONString);

                OnPurchaseComplete(productID, true, response.ScriptData.JSON, callback);
            });
        }

        /// <summary>
        /// On success, the reply JSON is deserialized, all three balances are written to UserData,
        /// and rewards are added when present. On failure, the callback gets a new PurchaseResponse
        /// whose error holds the raw error JSON. If something throws, the exception is logged and
        /// the callback still runs: purchase is null if deserialization threw, or holds the parsed
        /// data if a later step threw.
        /// </summary>
        public static void OnPurchaseComplete(string productID, bool success, string response, Action<string, PurchaseResponse> callback)
        {                    
            PurchaseResponse purchase = null;

            try
            {
                if (success)
                {
                    purchase = ExtensionMethods.FromJson<PurchaseResponse>(response);
                    UserData.pInstance.UpdateCurrency(purchase.softCurrencyBalance, purchase.hardCurrencyBalance, purchase.vipPointsBalance);

                    if (purchase.rewards != null)
                    {
                        UserData.pInstance.AddRewards(purchase.rewards, true);
                    }
                }
                else
                {
                    purchase = new PurchaseResponse();
                    purchase.error = response;
                }
            }
            catch (Exception exception)
            {
                CGDebug.LogException(exception, CGDebug.Priority.High);
            }
            
            if (callback != null)
                callback(productID, purchase);
        }
    }
}
