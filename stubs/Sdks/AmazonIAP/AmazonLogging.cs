// Stand-in for the Amazon IAP Unity plugin's AmazonLogging: a message at a level above Silent goes to Debug.Log
// under its tag.
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
    public class AmazonLogging
    {
        public enum AmazonLoggingLevel
        {
            Silent,
            Verbose
        }

        public static void Log(AmazonLoggingLevel level, string tag, string message)
        {
            if (level != AmazonLoggingLevel.Silent)
            {
                Debug.Log(tag + ": " + message);
            }
        }
    }
}
