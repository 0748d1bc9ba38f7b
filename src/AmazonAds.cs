/*
 * Wraps a Java ad plugin class through Unity's Android bridge. init looks up the plugin class and
 * the current activity and initializes the plugin; every other method is one static call into that
 * class. The plugin reference is static state set only by init, so init must run before any other
 * call. Enum arguments reach the Java side as their integer values.
 */
using UnityEngine;

public class AmazonAds : MonoBehaviour {
    private static AndroidJavaClass plugin;
    private static AndroidJavaClass unityPlayer;
    private static AndroidJavaObject activity;

    public enum ADSIZE {
        SIZE_1024x50        = 1,
        SIZE_300x250        = 2,
        SIZE_300x50         = 3,
        SIZE_320x50         = 4,
        SIZE_600x90         = 5,
        SIZE_728x90         = 6,
        SIZE_AUTO           = 7,
    }

    public enum SCREENPOS {
        TOP_LEFT        = 1,
        CENTER_LEFT     = 2,
        BOTTOM_LEFT     = 3,
        TOP_CENTER      = 4,
        CENTER          = 5,
        BOTTOM_CENTER   = 6,
        TOP_RIGHT       = 7,
        CENTER_RIGHT    = 8,
        BOTTOM_RIGHT    = 9,
        CUSTOM          = 10
    }

    /// <summary>
    /// The app key and the three flags pass straight through, and the activity is read from
    /// UnityPlayer's static currentActivity field.
    /// </summary>
    public static void init(string appkey, bool enableLogging, bool enableTesting, bool enableGeoLocation) {
        plugin = new AndroidJavaClass ("com.amazon.unity.AmazonMobileAdsPlugin.AmazonAds");
        unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");

        activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

        plugin.CallStatic("initialize", appkey, "AMAZON_ADS", activity, enableLogging, enableTesting, enableGeoLocation);
    }

    public static void showBannerAd(ADSIZE adsize, SCREENPOS position, float x, float y, int timeOut) {
        // x and y are only used when position is SCREENPOS.CUSTOM
        plugin.CallStatic("showBannerAd", (int)adsize, (int)position, (int)x, (int)y, timeOut);
    }

    public static void showBannerAd(ADSIZE adsize, SCREENPOS position, int timeOut) {
        // This is the same call with x and y fixed at 0, for the non-custom positions.
        plugin.CallStatic("showBannerAd", (int)adsize, (int)position, 0, 0, timeOut);
    }

    public static void loadInterstitialAd(int timeOut) {
        plugin.CallStatic("loadInterstitialAd", timeOut);
    }

    public static void showInterstitialAd() {
        plugin.CallStatic("showInterstitialAd");
    }

    public static void removeAds() {
        plugin.CallStatic("removeAds");
    }

    public static void setAdvancedOption(string Key, string Value) {
        plugin.CallStatic("setAdvancedOption", Key, Value);
    }

    public static bool isLoading() {
        return plugin.CallStatic<bool> ("isLoading");
    }

    public static bool isShowing() {
        return plugin.CallStatic<bool> ("isShowing");
    }

    public static int getTimeOut() {
        return plugin.CallStatic<int> ("getTimeOut");
    }

    public static void setFloorPrice(long floorPrice) {
        plugin.CallStatic("setFloorPrice", floorPrice);
    }
}
