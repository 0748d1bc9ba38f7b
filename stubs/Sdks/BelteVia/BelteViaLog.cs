// Stand-in for the BelteVia ad SDK's logger: info lines only while debug logging is on, warnings and errors always.
using System;
using UnityEngine;

namespace BelteVia.UnityPlugin
{
    public static class BelteViaLog
    {
        public static bool EnableDebugLog { get; set; }

        public static void Info(string message)
        {
            if (EnableDebugLog)
                Debug.Log("[BelteVia] " + message);
        }

        public static void Warning(string message)
        {
            Debug.LogWarning("[BelteVia] " + message);
        }

        public static void Error(string message)
        {
            Debug.LogError("[BelteVia] " + message);
        }

        public static void Exception(Exception e)
        {
            Exception(string.Empty, e);
        }

        public static void Exception(string message, Exception e)
        {
            Debug.LogError("[BelteVia] " + message + (message.Length > 0 ? ": " : "") + e);
        }
    }
}
