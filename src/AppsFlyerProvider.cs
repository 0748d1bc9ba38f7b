/*
 * Forwards game analytics to the AppsFlyer SDK and, for purchases and level events, also to
 * FacebookProvider. Initialize must run first: it sets the SDK key, starts launch tracking, stores
 * the static instance that most public static wrappers need, loads the report-level list and may
 * send a return-day event. The wrappers do nothing while instance is null, but both LogEvent
 * overloads call the SDK directly. Milestone events go through TrackEventOncePerUser, which keeps
 * a PlayerPrefs flag per event name so each is sent at most once. Purchase and return-day events
 * measure elapsed days from the PM_FirstStartDate preference.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PM.Utils;
using MelveTia;

public class AppsFlyerProvider : MonoBehaviour, IProvider
{
    /// <summary>
    /// Level numbers, kept as text, whose achievement also fires a one-time event; filled in
    /// Initialize, so it is null before that runs.
    /// </summary>
    private HashSet<string> levelsForReport;
    /// <summary>
    /// Set in Initialize; the static wrappers check it and drop calls while it is null.
    /// </summary>
    private static AppsFlyerProvider instance;
    private bool isProviderEnable = true;
    /// <summary>
    /// Default semicolon-separated report levels, replaced by the PM_AF_LEVELS plugin parameter
    /// when that parameter is not empty.
    /// </summary>
    private string levels = "5;10;15;20;25;50;100";
    /// <summary>
    /// Day limits for user_fast_payment events; the search loops stop above index 0, so only 2 and
    /// 3 can be chosen.
    /// </summary>
    private int[] fastPayment = new int[] { 1, 2, 3 };
    /// <summary>
    /// Day limits for return events; an event names the range from the previous entry plus one up
    /// to the matched entry, e.g. 4_7.
    /// </summary>
    private int[] returns = new int[] { 1, 3, 7, 14, 30, 50, 90, 180, 360, 540, 720 };

    public event AdAction FalseBackFromBackgroundEvent;

    /// <summary>
    /// ids[0] must hold the AppsFlyer key, so ids needs at least one element.
    /// </summary>
    public void Initialize(Transform parent, string[] ids)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }
        if(PMLogger.DEBUG)
        {
            PMLogger.Log("START APPS FLYER INITIALIZE ");
        }
        // Creates a GameObject carrying the AppsFlyerTrackerCallbacks component, placed under the
        // same parent when one is given.
        GameObject af_tracker_object = new GameObject("AppsFlyerTrackerCallbacks", typeof(AppsFlyerTrackerCallbacks));
        if (parent != null)
        {
            af_tracker_object.transform.parent = parent;
        }

        AppsFlyer.setAppsFlyerKey(ids[0]);
        AppsFlyer.setCollectIMEI(false);
        AppsFlyer.trackAppLaunch();

        // Set only after the SDK is configured, so wrappers called earlier send nothing.
        instance = this;

        if (PluginManager.GetParameter("PM_AF_LEVELS") != string.Empty)
        {
            levels = PluginManager.GetParameter("PM_AF_LEVELS");
        }

        try
        {
            levelsForReport = new HashSet<string>();
            // Entries stay strings; trackLevelAchieved compares them with level.ToString(), so an
            // entry like "05" would never match level 5.
            string[] split = levels.SplitWithoutEmpty(';');
            for (int i = 0; i != split.Length; i++)
            {
                levelsForReport.Add(split[i]);
            }


            // The first run only sets the flag, so return events are considered from the second
            // start on.
            if (PlayerPrefs.GetInt("PMAF_FirstStart", 0) == 0)
            {
                PlayerPrefs.SetInt("PMAF_FirstStart", 1);
            }
            else
            {

                DateTime firstOpen = PMUtils.PlayerPrefsGetDate("PM_FirstStartDate", DateTime.Now);
                int day = -1;
                // Scans from the top down and keeps overwriting day, so it ends on the smallest
                // index above 0 whose limit covers the elapsed days. Example: 5 days elapsed
                // matches 7, 14 and every larger limit, leaving day 3, which sends
                // user_return_day_4_7. Above 720 days no index matches and nothing is sent.
                for (int i = returns.Length - 1; i > 0; i--)
                {
                    if ((DateTime.Now - firstOpen).TotalDays <= returns[i])
                    {
                        day = i;
                    }
                }
                if (day != -1)
                {
                    TrackEventOncePerUser("user_return_day_" + (returns[day - 1] + 1) + "_" + returns[day]);
                }
            }
        }
        catch (Exception e)
        {
            // Any exception while parsing levels or reading dates is logged and swallowed, so
            // Initialize still reaches its end.
            Debug.Log("AF fail to track AF");
        }


        if (PMLogger.DEBUG)
        {
            PMLogger.Log("END APPS FLYER INITIALIZE ");
        }
    }


    /// <summary>
    /// Reguster event purchase event Appsflyer 
    /// </summary>
    /// <param name="purchaseId">Purchase identifier.</param>
    /// <param name="price">Price.</param>
    /// <param name="quantity">Quantity.</param>
    /// <param name="currency">Currency.</param>
    public static void TrackPurchaseEvent(
        string purchaseId,
        float price,
        int quantity,
        string currency
      )
    {
        if (instance != null)
        {
            instance.trackPurchaseEvent(purchaseId, price, quantity, currency);
        }
    }

    /// <summary>
    /// Reguster event verified purchase event Appsflyer 
    /// </summary>
    /// <param name="purchaseId">Purchase identifier.</param>
    /// <param name="price">Price.</param>
    /// <param name="quantity">Quantity.</param>
    /// <param name="currency">Currency.</param>
    public static void TrackVerifiedPurchaseEvent(
        string purchaseId,
        float price,
        int quantity,
        string currency
      )
    {
        if (instance != null)
        {
            instance.trackVerifiedPurchaseEvent(purchaseId, price, quantity, currency);
        }
    }

    /// <summary>
    /// Differs from trackPurchaseEvent only in the AppsFlyer event name, af_purchase_verified.
    /// </summary>
    private void trackVerifiedPurchaseEvent(
        string purchaseId,
        float price,
        int quantity,
        string currency
      )
    {
        // af_revenue is price times quantity, e.g. 0.99 and 2 give 1.98; af_order_id is always 1.
        AppsFlyer.trackRichEvent("af_purchase_verified",

            new Dictionary<string, string>() {
                { "af_revenue", (price * quantity).ToString() },
                { "af_content_type", "purchase" },
                { "af_content_id", purchaseId },
                { "af_price",price.ToString() },
                { "af_quantity",quantity.ToString() },
                { "af_currency",currency},
                { "af_order_id", 1.ToString() }
            }

            );
        FacebookProvider.FacebookLogPurchase(price * quantity,
            currency,
            purchaseId);

        DateTime firstOpen = PMUtils.PlayerPrefsGetDate("PM_FirstStartDate", DateTime.Now);
        // Shares its flag with trackPurchaseEvent, so paying_user is sent only for the first
        // purchase tracked by either method.
        TrackEventOncePerUser("paying_user");

        int day = -1;
        // Like the return-day scan, this keeps the smallest index above 0 whose limit covers the
        // elapsed days: 1.5 days gives user_fast_payment_2, and more than 3 days sends nothing.
        for (int i = fastPayment.Length - 1; i > 0; i--)
        {
            if ((DateTime.Now - firstOpen).TotalDays <= fastPayment[i])
            {
                day = i;
            }

        }
        if (day != -1)
        {
            TrackEventOncePerUser("user_fast_payment_" + fastPayment[day]);
        }

    }

    private void trackPurchaseEvent(
        string purchaseId,
        float price,
        int quantity,
        string currency
       )
    {
        // Same parameters and follow-up tracking as the verified variant, under the af_purchase
        // event name.
        AppsFlyer.trackRichEvent("af_purchase",
            new Dictionary<string, string>() {

                { "af_revenue", (price * quantity).ToString() },
                { "af_content_type", "purchase" },
                { "af_content_id", purchaseId },
                { "af_price",price.ToString() },
                { "af_quantity",quantity.ToString() },
                { "af_currency",currency},
                { "af_order_id", 1.ToString() }
            }

            );


        FacebookProvider.FacebookLogPurchase(price * quantity,
            currency,
            purchaseId);

        DateTime firstOpen = PMUtils.PlayerPrefsGetDate("PM_FirstStartDate", DateTime.Now);
        TrackEventOncePerUser("paying_user");
        int day = -1;
        for (int i = fastPayment.Length - 1; i > 0; i--)
        {

            if ((DateTime.Now - firstOpen).TotalDays <= fastPayment[i])
            {
                day = i;
            }
        }

        if (day != -1)
        {
            TrackEventOncePerUser("user_fast_payment_" + fastPayment[day]);
        }
    }



    /// <summary>
    /// Does not check instance; the value goes under af_value and is empty by default.
    /// </summary>
    public static void LogEvent(string eventName, string eventValue = "")
    {
        if (PMLogger.DEBUG)
        {
            Debug.Log("AF LOG EVENT " + eventName + " value: " + eventValue);
        }
        AppsFlyer.trackRichEvent(eventName, new Dictionary<string, string>
        {
            { "af_value", eventValue }
        }
    );
    }
    public static void LogEvent(string eventName, Dictionary<string, string> eventParams)
    {
        // A null dictionary is never sent; it only produces a log line when debug logging is on.
        if (eventParams != null)
        {
            AppsFlyer.trackRichEvent(eventName, eventParams);
        }
        else
        {
            if (PMLogger.DEBUG)
            {
                Debug.Log("AF LOG EVENT ERROR NULL!");
            }
        }
    }


    /// <summary>
    /// Track achieved level event with appsflyer
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="score">Score.</param>
    public static void TrackLevelAchieved(int level, string score)
    {
        // FacebookProvider is called whether or not Initialize has run.
        FacebookProvider.FacebookLogPurchase(level);
        if (instance != null)
        {
            instance.trackLevelAchieved(level.ToString(), score);
        }
    }

    private void trackLevelAchieved(string level, string score)
    {
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_level", level);
        eventValues.Add("af_score", score);

        AppsFlyer.trackRichEvent("af_level_achieved", eventValues);

        // Besides the af_level_achieved event sent on every call, listed levels get a one-time
        // event named af_level_<n>achieved carrying the same level and score values.
        if (levelsForReport != null && levelsForReport.Contains(level))
        {
            TrackEventOncePerUser("af_level_" + level + "achieved", eventValues);
        }
    }

    /// <summary>
    /// Track tutorial event with appsflyer
    /// </summary>
    /// <param name="success">If set to <c>true</c> success.</param>
    /// <param name="contentId">Content identifier.</param>
    public static void TrackTutorial(bool success, string contentId)
    {
        if (instance != null)
        {
            instance.trackTutorial(success, contentId);
        }
    }

    private void trackTutorial(bool success, string contentId)
    {
        // Only the first call is sent, whatever its success value; later calls are dropped.
        TrackEventOncePerUser(
            "af_tutorial_completion",
            new Dictionary<string, string>{
                { "af_success", success.ToString ()},
                { "af_content_id", contentId}
            }
        );
    }

    /// <summary>
    /// Track rate event with appsflyuer
    /// </summary>
    public static void TrackRate()
    {
        if (instance != null)
        {
            instance.trackRate();
        }
    }
    private void trackRate()
    {
        // The rating is fixed at 5 of 5; af_content_id comes from the appId local parameter.
        TrackEventOncePerUser(
            "af_rate",
            new Dictionary<string, string>{
                { "af_rating_value", "5"},
                { "af_content_type","app"},
                {"af_content_id", PluginManager.GetLocalParameter("appId")},
                {"af_max_rating_value", "5"}
            }
        );
    }

    /// <summary>
    /// Track Share to appflyer 
    /// </summary>
    public static void TrackShare()
    {
        if (instance != null)
        {
            instance.trackShare();
        }
    }
    private void trackShare()
    {
        TrackEventOncePerUser(
            "af_share",
            new Dictionary<string, string>
            {
                { "af_description", "Sharing app " + PluginManager.GetLocalParameter ("appId") }
            }
        );
    }
    public bool IsProviderEnable
    {
        get
        {
            return isProviderEnable;
        }
        set
        {
            isProviderEnable = value;
        }
    }

    /// <summary>
    /// Public entry that sends an empty parameter set and needs Initialize to have run.
    /// </summary>
    public static void TrackEventOncePerUser(string eventName)
    {
        if (instance != null)
        {
            instance.TrackEventOncePerUser(eventName, new Dictionary<string, string>());
        }
    }

    /// <summary>
    /// The PlayerPrefs key and the AppsFlyer event name both carry the PM_AF_ prefix. The key is
    /// written after sending, and once it exists the event is never sent again until the
    /// preferences are cleared.
    /// </summary>
    private void TrackEventOncePerUser(string eventName, Dictionary<string, string> eventValues)
    {
        if (!PlayerPrefs.HasKey("PM_AF_" + eventName))
        {
            AppsFlyer.trackRichEvent("PM_AF_" + eventName, eventValues);
            PlayerPrefs.SetInt("PM_AF_" + eventName, 1);
        }
    }
}
