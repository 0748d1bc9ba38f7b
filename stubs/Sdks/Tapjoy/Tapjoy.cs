// Stand-in for the Tapjoy Unity SDK pieces src/TapjoyUnity doesn't hold: TapjoyRuntimeCallbacks (the base the
// game's callbacks override) and the Android API binding that TapjoyUnityInit installs.
using UnityEngine;

namespace TapjoyUnity
{
    public class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public virtual string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        private static bool installed;

        public static void Install()
        {
            if (installed)
                return;
            installed = true;
            Debug.Log("[ads] tapjoy android binding installed");
        }
    }
}
