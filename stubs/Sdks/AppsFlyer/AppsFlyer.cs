// Stand-in for the AppsFlyer Unity SDK: the launch and every rich event are logged as
// "[analytics] appsflyer <event> <params>". The callbacks component receives nothing, because the game never asks for
// conversion data.
using System.Collections.Generic;
using UnityEngine;
using StandIns;

public static class AppsFlyer
{
    private static string devKey;
    private static bool collectIMEI = true;

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
    }

    public static void setCollectIMEI(bool shouldCollect)
    {
        collectIMEI = shouldCollect;
    }

    public static void trackAppLaunch()
    {
        AnalyticsLog.Event("appsflyer", "app_launch", new Dictionary<string, object> { { "dev_key", devKey }, { "collect_imei", collectIMEI } });
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        AnalyticsLog.Event("appsflyer", eventName, eventValues);
    }
}

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
