// Stand-in for the Audience Network Unity SDK's AdSettings and AdSize.
using System.Collections.Generic;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250
    }

    public static class AdSettings
    {
        internal static readonly List<string> testDevices = new List<string>();

        public static void AddTestDevice(string deviceIdHash)
        {
            // Only kept in this list in this stub, while the SDK's call hands the hash to the
            // native SDK.
            if (!testDevices.Contains(deviceIdHash))
                testDevices.Add(deviceIdHash);
        }
    }
}
