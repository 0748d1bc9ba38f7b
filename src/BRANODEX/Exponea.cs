/*
 * Forwards analytics calls as static methods straight to ExponeaProvider: event tracking, player
 * identification, session number, parameter updates and base-cost lookup. The two instance methods
 * instead raise static events, so whichever instance calls them notifies every subscriber. Only
 * GetBaseCost goes through the provider's instance field, and it guards that field against null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRANODEX
{
    public class Exponea
    {
        public static event PMAction UpdateExpineaParametersEvent;
        public void OnUpdateExponeaParameters()
        {
            // The event is null when nothing has subscribed, and invoking it then would throw, so
            // the raise is skipped.
            if(UpdateExpineaParametersEvent != null)
            {
                UpdateExpineaParametersEvent();
            }
        }

        public static event PMAction<string, string, string, string> PurchaseSuccsefullEvent;
        public void OnPurchaseSuccesfull(string iapKey, string price, string currency, string baseCost)
        {
            if(PurchaseSuccsefullEvent != null)
            {
                PurchaseSuccsefullEvent(iapKey, price, currency, baseCost);
            }
        }

        public static void TrackEvent(string eventName)
        {
            ExponeaProvider.TrackEvent(eventName);
        }

        public static void TrackEvent(string eventName, Dictionary<string, object> properties)
        {
            ExponeaProvider.TrackEvent(eventName, properties);
        }

        public static void Identify(string playerIdentity)
        {
            ExponeaProvider.Identify(playerIdentity);
        }

        public static void UpdateExponeaParemeter(string paramKey, object paramValue)
        {
            // The provider is told that parameters were set before the value is passed on, and
            // both update methods keep this order.
            ExponeaProvider.AnyParametersWasSet();
            ExponeaProvider.UpdateExponeaParemeter(paramKey, paramValue);
        }

        public static void UpdateExponeaParemeters(Dictionary<string, object> exponeaParameters)
        {
            ExponeaProvider.AnyParametersWasSet();
            ExponeaProvider.UpdateExponeaParemeters(exponeaParameters);
        }

        public static int GetSessionNumber()
        {
            return ExponeaProvider.GetSessionNumber();
        }

        public static string GetBaseCost(string inappKey)
        {
            // Without a live provider instance, callers get an empty string instead of an
            // exception.
            if(ExponeaProvider.instance != null)
            {
                return ExponeaProvider.instance.GetBaseCost(inappKey);
            }

            return string.Empty;
        }
    }
}
