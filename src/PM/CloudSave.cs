using System;

namespace PM
{
    public class CloudSave
    {
        private static bool _cachedIsAvailable = false;

        static CloudSave()
        {
            _cachedIsAvailable = _IsCloudAvalible();

            if (PM.Utils.PMLogger.DEBUG)
            {
                PM.Utils.PMLogger.Log("iCloud is " + (_cachedIsAvailable ? "available." : "NOT available."));
            }
        }

        #region private_api
        private static void _SetIntNative(string key, int value) {
            #if UNITY_ANDROID
                AndroidSave.SetInt(key, value);
            #endif
        }
        
        private static void _SetStringNative(string key, string value) {
            #if UNITY_ANDROID
                AndroidSave.SetString(key, value);
            #endif
        }

        private static void _SetFloatNative(string key, float value) {
            #if UNITY_ANDROID
                AndroidSave.SetFloat(key, value);
            #endif
        }

        
        private static int _GetIntNative(string key, int defaultValue) {
            #if UNITY_ANDROID
                return AndroidSave.GetInt(key, defaultValue);
            #endif

            return defaultValue;
        }

        private static string _GetStringNative(string key, string defaultValue) {
            #if UNITY_ANDROID
                return AndroidSave.GetString(key, defaultValue);
            #endif

            return defaultValue;
        }

        private static float _GetFloatNative(string key, float defaultValue) {
            #if UNITY_ANDROID
                return AndroidSave.GetFloat(key, defaultValue);
            #endif

            return defaultValue;
        }


        private static bool _IsCloudAvalible() {
            #if UNITY_ANDROID
                return AndroidSave.isAvalible;
            #endif

            return false;
        }


        private static void _Synchronize() { 
            #if UNITY_ANDROID
                AndroidSave.Synchronize();
            #endif
        }
        private static void _ResetAllValues() { 
            #if UNITY_ANDROID
                AndroidSave.ResetAllValues();
            #endif
        }

        #endregion

        public static bool isAvailable
        {
            get
            {
                return _cachedIsAvailable;
            }
        }

        public static System.Action LoadCompleteHandler;

        public static void Synchronize()
        {
            _Synchronize();
        }

        public static void ResetValues()
        {
            _ResetAllValues();
        }

        public static void SetInt(string key, int value) {
            _SetIntNative(key, value);
        }   

        public static void SetString(string key, string value) {
            _SetStringNative(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            _SetFloatNative(key, value);
        }

        public static int GetInt(string key)
        {
            return _GetIntNative(key, 0);
        }

        public static string GetString(string key)
        {
            return _GetStringNative(key, string.Empty);
        }

        public static float GetFloat(string key)
        {
            return _GetFloatNative(key, 0f);
        }


        public static int GetInt(string key, int defaultValue)
        {
            return _GetIntNative(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return _GetStringNative(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return _GetFloatNative(key, defaultValue);
        }

    }
}
