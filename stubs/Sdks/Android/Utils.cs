// Stand-in for the maker's Android native plugin com.tes.aidemandroidnative.Utils: device facts read from this
// machine, app launch, and the native popup and prompt (StandIns.DeviceDialogs), whose answers go back to the
// Unity object "AndroidUtilitiesManager" by UnitySendMessage.
using System;
using System.Globalization;
using UnityEngine;
using com.unity3d.player;
using StandIns;

namespace com.tes.aidemandroidnative
{
    public class Utils
    {
        private const string Receiver = "AndroidUtilitiesManager";
        private const string FieldSeparator = "ValvitixAndroidNative";
        private static Utils shared;
        private static bool debug;

        public static Utils instance()
        {
            if (shared == null)
            {
                shared = new Utils();
            }
            return shared;
        }

        public void DebugMode()
        {
            debug = true;
            Log("debug mode on");
        }

        public string GetBundleIdentifier()
        {
            return Application.identifier;
        }

        public string GetAppVersion()
        {
            return Application.version;
        }

        // Java's Locale.getDefault().getLanguage(): a lower-case ISO 639 code, empty for the root locale.
        public string GetDeviceLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            return culture.Equals(CultureInfo.InvariantCulture) ? string.Empty : culture.TwoLetterISOLanguageName;
        }

        // Locale.getDefault().getISO3Language().
        public static string getISOLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            return culture.Equals(CultureInfo.InvariantCulture) ? string.Empty : culture.ThreeLetterISOLanguageName;
        }

        public static int GetSDKVersion()
        {
            return Environment.OSVersion.Version.Major;
        }

        public static string GetOSVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        // This machine is neither a Kindle Fire nor a TV, and the game was not installed from the Amazon store.
        public static bool IsKindleFire()
        {
            return false;
        }

        public static bool IsAndroidTV()
        {
            return false;
        }

        public static bool IsFromAmazonStore()
        {
            return false;
        }

        public static void OpenApp(string appID)
        {
            object intent = UnityPlayer.currentActivity.getPackageManager().getLaunchIntentForPackage(appID);
            Debug.Log("[android] OpenApp " + appID + (intent == null ? ": not installed" : ": already running"));
        }

        // placeholder2 is null for a one-field prompt; the fields of an OK come back joined by FieldSeparator.
        public static void ShowPrompt(string title, string message, string placeholder1, string placeholder2, string positive, string negative)
        {
            string[] placeholders = placeholder2 == null ? new[] { placeholder1 } : new[] { placeholder1, placeholder2 };
            DeviceDialogs.ShowPrompt(title, message, placeholders, positive, negative,
                texts => Answer("onPromptPositiveButtonPressed", string.Join(FieldSeparator, texts)),
                () => Answer("onPromptNegativeButtonPressed", string.Empty),
                () => Answer("onPromptBackButtonPressed", string.Empty));
        }

        // button2 is null for a one-button popup; a press answers with the button's label.
        public static void ShowPopup(string title, string message, string button1, string button2)
        {
            string[] buttons = button2 == null ? new[] { button1 } : new[] { button1, button2 };
            DeviceDialogs.ShowPopup(title, message, buttons,
                label => Answer("onPopupButtonPressed", label),
                () => Answer("onPopupCanceled", string.Empty));
        }

        private static void Answer(string method, string message)
        {
            Log(method + " " + message);
            UnityPlayer.UnitySendMessage(Receiver, method, message);
        }

        private static void Log(string line)
        {
            if (debug)
            {
                Debug.Log("[android] Utils " + line);
            }
        }
    }
}
