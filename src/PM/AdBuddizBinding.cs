// The maker's AdBuddiz binding (namespace PM), written from its caller src/AdBuddizListener.cs. No AdBuddiz SDK
// ships with the game, so caching only logs; a toast is the device's one-line notice.
using UnityEngine;

namespace PM
{
    public static class AdBuddizBinding
    {
        public static void cacheAds()
        {
            Debug.Log("[ads] adbuddiz caches ads");
        }

        public static void showToast(string text)
        {
            Debug.Log("[device] toast " + text);
        }
    }
}
