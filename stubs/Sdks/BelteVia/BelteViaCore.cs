// Stand-in for the BelteVia ad SDK's native core (BelteViaCore): session start, fetch, show and reward redemption.
// Its answers come back on later frames as the static events below (the native callbacks), which the SDK's
// plugin side hands on to BelteViaSession, the placements' BelteViaAd and BelteViaPlugin's Fire* methods.
// A fetch loads after a short delay; a shown ad plays for a second, converts and is dismissed; each converted
// ad earns one reward, handed out at once as reward JSON (redeemRewards hands out any still pending).
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIns;
using UnityEngine;

namespace BelteVia.UnityPlugin
{
    public static class BelteViaCore
    {
        public static bool isDebugLogEnabled;
        public static bool useGenericRedemptionAlerts;

        public static event Action<bool> SessionInitialized;
        public static event Action<string> AdFetched;
        public static event Action<string> AdWillDisplay;
        public static event Action<string> AdConverted;
        public static event Action<string> AdDismissed;
        public static event Action<string> RewardsRedeemed;

        private static string sessionId = string.Empty;
        private static readonly HashSet<string> ready = new HashSet<string>();
        private static readonly HashSet<string> fetching = new HashSet<string>();
        private static readonly List<string> unredeemed = new List<string>();

        public static void initialization(BelteViaAndroid android, BelteViaiOS ios)
        {
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                sessionId = Guid.NewGuid().ToString("N");
                if (SessionInitialized != null) SessionInitialized(true);
            });
        }

        public static string GetSessionId()
        {
            return sessionId;
        }

        public static string getAdvertisingIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string getISOCountryCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public static string getSDKVersion()
        {
            return typeof(BelteViaCore).Assembly.GetName().Version.ToString();
        }

        public static bool isAdReady(string placement)
        {
            return ready.Contains(placement);
        }

        public static void fetchAd(string placement)
        {
            if (ready.Contains(placement) || !fetching.Add(placement))
                return;
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                fetching.Remove(placement);
                ready.Add(placement);
                if (AdFetched != null) AdFetched(placement);
            });
        }

        public static void showReadyAd(string placement)
        {
            if (!ready.Remove(placement))
                return;
            StandInRunner.ShowAd("beltevia", "video", placement,
                () => { if (AdWillDisplay != null) AdWillDisplay(placement); },
                () =>
                {
                    unredeemed.Add(placement);
                    if (AdConverted != null) AdConverted(placement);
                    Redeem();
                    if (AdDismissed != null) AdDismissed(placement);
                });
        }

        public static void redeemRewards()
        {
            StandInRunner.After(0f, Redeem);
        }

        private static void Redeem()
        {
            if (unredeemed.Count == 0 || RewardsRedeemed == null)
                return;
            List<object> balances = new List<object>();
            List<object> receipts = new List<object>();
            foreach (string placement in unredeemed)
            {
                balances.Add(new Dictionary<string, object> { { "DisplayName", placement }, { "ExternalCurrencyId", placement }, { "Amount", 1 } });
                receipts.Add(Guid.NewGuid().ToString("N"));
            }
            unredeemed.Clear();
            string json = BelteViaMiniJSON.Json.Serialize(new Dictionary<string, object> { { "balances", balances }, { "receipts", receipts } });
            RewardsRedeemed(json);
        }
    }
}
