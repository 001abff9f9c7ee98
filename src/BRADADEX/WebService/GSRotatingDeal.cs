/*
 * Loads the current rotating deals and buys an item from them through GameSparks log events.
 * GetDeals reads the rotation start time and the deal dictionary, stores the dictionary on the
 * local player, and gives the caller the start time and a list of the deals. BuyRotatingItem sends
 * the item, the slot and any special-offer factors, then updates hard currency from the reply and
 * reports success, the slot and the new amount.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using System;

using SelneRa;
using System.Collections.Generic;
using System.Linq;

namespace BRADADEX.WebService
{
    public class GSRotatingDeal
    {
        /// <summary>
        /// One deal entry, deserialized as a value of the "RotatingDeal" dictionary.
        /// </summary>
        public class RotatingDeal
        {
            public int maxPurchase;
            public int numOfPurchase;
            public double priceScaler;
            public int amount;
            public string item = string.Empty;
        }

        public static void GetDeals(Action<long, List<RotatingDeal>> callBack)
        {
            new LogEventRequest()
           .SetEventKey("getRotatingDeal")
            .Send((response) =>
            {
                // On an error reply the callback gets 0 and null; if only the deal parsing fails,
                // it gets the real start time with a null list.
                long startTime = 0;
                List<RotatingDeal> listOfDeals = null;
                if (!response.HasErrors)
                {
                    startTime = response.ScriptData.GetLong("currentRotatingDealStartTime").GetValueOrDefault();

                    try
                    {
                        Dictionary<string, RotatingDeal> deals = ExtensionMethods.FromJson<Dictionary<string, RotatingDeal>>(response.ScriptData.GetGSData("RotatingDeal").JSON);
                        // The list is built from the dictionary's values, so the callback loses
                        // the keys; they survive only in UserData.pPlayer.rotatingDeals.
                        listOfDeals = deals.Values.ToList();
                        UserData.pPlayer.rotatingDeals = deals;
                    }
                    catch (Exception exception)
                    {
                        CGDebug.LogException("GSRotatingDeal::GetDeals : Failed to deserialize deals with exception, " + exception.Message, CGDebug.Priority.High);
                    }
                }

                if(callBack != null)
                    callBack(startTime, listOfDeals);
            });
        }

        public static void BuyRotatingItem(string itemId, string slotId, CGSpecialOffer specialOffer, Action<bool, string,int> callBack)
        {
            // Without a special offer, all three offer attributes are sent as empty strings;
            // otherwise the factors are sent as strings made by ToString.
            new LogEventRequest()
           .SetEventKey("buyRotatingItem")
            .SetEventAttribute("itemId", itemId)
            .SetEventAttribute("slotId", slotId)
            .SetEventAttribute("priceFactor", specialOffer != null?  specialOffer.PriceFactor.ToString() : string.Empty)
            .SetEventAttribute("countFactor", specialOffer != null ? specialOffer.CountFactor.ToString() : string.Empty)
            .SetEventAttribute("payload", specialOffer != null ? specialOffer.Payload : string.Empty)
            .Send((response) =>
            {
                // Defaults reported on an error reply or on an exception: (false, "", 0).
                string slot = string.Empty;
                int amount = 0;
                bool result = false;
                if (response.HasErrors)
                {
                    result = false;
                }
                else
                {
                    try
                    {
                        amount = response.ScriptData.GetInt("newAmount").GetValueOrDefault();

                        int hardcurrency = response.ScriptData.GetInt("hardCurrency").GetValueOrDefault();

                        slot = response.ScriptData.GetString("slotId");

                        // Only hard currency comes from the reply; soft currency and VIP points
                        // are passed back unchanged from the current player.
                        UserData.pInstance.UpdateCurrency(UserData.pPlayer.softCurrency , hardcurrency, UserData.pPlayer.vipPoints);
                        //Success
                        result = true;
                    }
                    catch(Exception e)
                    {
                        CGDebug.LogException("GsRotatingDeals:: BuyDeals: Deserialize exception" + e.Message, CGDebug.Priority.High);
                        result = false;
                    }
                }

                if(callBack != null)
                {
                    callBack.Invoke(result, slot, amount);
                }

            });
        }
    }
}
