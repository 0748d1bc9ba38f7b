/*
 * Relays ad events to static callbacks. Each public method takes a string message and passes it on
 * unchanged to the static Action for the same event, covering six banner events and six
 * interstitial events. Game code subscribes by assigning the Action fields, and since they are
 * static, every listener instance feeds the same callbacks.
 */
using UnityEngine;
using System;

public class AmazonAdListener : MonoBehaviour {
    /// <summary>
    /// Each handler below invokes its field directly, so a callback must be assigned before that
    /// event arrives; an unassigned field makes the handler throw a NullReferenceException.
    /// </summary>
    public static Action<string> BannerAdLoaded;
    public static Action<string> BannerFailedToLoadAd;
    public static Action<string> BannerAdExpanded;
    public static Action<string> BannerAdCollapsed;
    public static Action<string> BannerAdDismissed;
    public static Action<string> BannerAdResized;

    public static Action<string> InterstitialFailedToLoadAd;
    public static Action<string> InterstitialAdExpanded;
    public static Action<string> InterstitialAdCollapsed;
    public static Action<string> InterstitialAdDismissed;
    public static Action<string> InterstitialAdLoaded;
    public static Action<string> InterstitialAdResized;

    public void onBannerAdLoaded(string message) {
        BannerAdLoaded(message);
    }

    public void onBannerAdFailedToLoad(string message) {
        BannerFailedToLoadAd(message);
    }

    public void onInterstitialAdFailedToLoad(string message) {
        InterstitialFailedToLoadAd(message);
    }

    public void onBannerAdExpanded(string message) {
        BannerAdExpanded(message);
    }

    public void onBannerAdCollapsed(string message) {
        BannerAdCollapsed(message);
    }

    public void onBannerAdDismissed(string message) {
        BannerAdDismissed(message);
    }

    public void onBannerAdResized(string message) {
        BannerAdResized(message);
    }

    public void onInterstitialAdExpanded(string message) {
        InterstitialAdExpanded(message);
    }

    public void onInterstitialAdCollapsed(string message) {
        InterstitialAdCollapsed(message);
    }

    public void onInterstitialAdLoaded(string message) {
        InterstitialAdLoaded(message);
    }

    public void onInterstitialAdDismissed(string message) {
        InterstitialAdDismissed(message);
    }

    public void onInterstitialAdResized(string message) {
        InterstitialAdResized(message);
    }
}
