// Stand-in for the Android plugin com.ar.discoveringapponphone.DiscoverApps: lists the other apps installed on
// the device and sends them, as a JSON array of package names, to the Unity object "DiscoverApps" (installedApps).
using System;
using System.Text.Json;
using com.unity3d.player;
using StandIns;

namespace com.ar.discoveringapponphone
{
    public class DiscoverApps
    {
        private static DiscoverApps shared;

        public static DiscoverApps instance()
        {
            if (shared == null)
            {
                shared = new DiscoverApps();
            }
            return shared;
        }

        // The scan runs off Unity's thread, so its answer arrives on a later frame.
        public void init()
        {
            // This machine has no Android apps besides the game itself.
            string[] otherApps = Array.Empty<string>();
            string json = JsonSerializer.Serialize(otherApps);
            StandInRunner.After(0f, () => UnityPlayer.UnitySendMessage("DiscoverApps", "installedApps", json));
        }
    }
}
