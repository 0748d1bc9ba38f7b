// Stand-in for Leadbolt's AppTracker Unity SDK for Android: AppTrackerAndroid's static calls and events.
// A module ("inapp" interstitial or "video") caches after a short delay; a loaded module shows for a second.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace AppTrackerUnitySDK
{
    public class AppTrackerAndroid : MonoBehaviour
    {
        public static event Action<string> onModuleLoadedEvent;
        public static event Action<string, string, bool> onModuleFailedEvent;
        public static event Action<string> onModuleClosedEvent;
        public static event Action<string> onModuleCachedEvent;
        public static event Action<bool> onMediaFinishedEvent;

        private static string apiKey;
        private static readonly HashSet<string> cached = new HashSet<string>();

        public static void startSession(string key)
        {
            apiKey = key;
        }

        public static void loadModuleToCache(string placement)
        {
            StandInRunner.After(StandInRunner.LoadSeconds, () =>
            {
                if (apiKey == null)
                {
                    if (onModuleFailedEvent != null) onModuleFailedEvent(placement, "session not started", true);
                    return;
                }
                cached.Add(placement);
                if (onModuleCachedEvent != null) onModuleCachedEvent(placement);
            });
        }

        public static void loadModule(string placement)
        {
            if (apiKey == null)
            {
                StandInRunner.After(0f, () => { if (onModuleFailedEvent != null) onModuleFailedEvent(placement, "session not started", false); });
                return;
            }
            if (cached.Remove(placement))
                Show(placement);
            else
                StandInRunner.After(StandInRunner.LoadSeconds, () => Show(placement));
        }

        private static void Show(string placement)
        {
            string kind = placement == "video" ? "video" : "interstitial";
            StandInRunner.ShowAd("leadbolt", kind, placement,
                () => { if (onModuleLoadedEvent != null) onModuleLoadedEvent(placement); },
                () =>
                {
                    // Always reports a fully watched video, where the SDK passes false when the
                    // viewer does not watch it to the end.
                    if (kind == "video" && onMediaFinishedEvent != null) onMediaFinishedEvent(true);
                    if (onModuleClosedEvent != null) onModuleClosedEvent(placement);
                });
        }
    }
}
