/*
 * Static helpers for device and app queries that mostly check Application.isEditor first and
 * return fixed values in the editor. On device they either forward to the Android manager
 * singletons or return fixed results. The identifier and device-type getters fill static string
 * fields on their first device call and reuse them afterward. GetPlistDict parses a native plist
 * string and stores its "appId" entry in the public appId field, which HasAppInstalledById then
 * compares against. So an id match against the app's own plist only works after GetPlistDict has
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;


namespace PM.Utils{
	public class PMNativeUtils : MonoBehaviour {
		/// <summary>
		/// Singleton created lazily by GetInstance, together with the host object go that carries
		/// it as a component.
		/// </summary>
		private static PMNativeUtils instance;
		private static GameObject go;
		/// <summary>
		/// Cached strings where null means not filled yet; each getter below stores its value only
		/// on a device call and returns the field from then on.
		/// </summary>
		static private string idForVendor;
		static private string advertisingId;
		static private string deviceType;
		static private string deviceTypeString;

		/// <summary>
		/// Stays null until GetPlistDict reads an "appId" key; HasAppInstalledById compares its
		/// argument against this value.
		/// </summary>
		public static string appId;


		/// <summary>
		/// Each extern below is bound by name to a native function linked into the player itself,
		/// as the "__Internal" library name means.
		/// </summary>
		[ DllImport ("__Internal")]
		private static extern string _GetAppVersion();

		[ DllImport ("__Internal")]
		private static extern string _GetBundleIdentifier();


		[ DllImport ("__Internal")]
		private static extern string _GetPlist(string filename);


		[ DllImport ("__Internal")]
		private static extern bool _CanShowAppstoreInWindow();



		[ DllImport ("__Internal")]
		private static extern float _GetOSVersion();

		[ DllImport ("__Internal")]
		private static extern string _GetOSVersionString();

		[ DllImport ("__Internal")]
		private static extern string _GetAppstoreLang();

		[ DllImport ("__Internal")]
		private static extern string _GetDeviceLang();

		[ DllImport ("__Internal")]
		private static extern bool _HasAppByScheme(string schemeName);

		[ DllImport ("__Internal")]
		private static extern bool _HasApp(string productName);

		[ DllImport ("__Internal")]
		private static extern bool _HasAppById(string appId);
		
		[ DllImport ("__Internal")]
		private static extern string _GetDeviceType();

		[ DllImport ("__Internal")]
		private static extern string _GetDeviceTypeString();


		[ DllImport ("__Internal")]
		private static extern int _GetFPS();

		[ DllImport ("__Internal")]
		private static extern string _GetAdvertisingId();

		[ DllImport ("__Internal")]
		private static extern string _GetIdForVendor();

		[ DllImport ("__Internal")]
		private static extern bool _IsLimitedAdTracking();


		[ DllImport ("__Internal")]
		private static extern string _GetDocumentsPath();

		[ DllImport ("__Internal")]
		private static extern void _CopyToClipboard(string clipboard);

		[ DllImport ("__Internal")]
		private static extern string _PasteFromClipboard();

		[ DllImport ("__Internal")]
		private static extern void _FunWithViews();



		[ DllImport ("__Internal")]
		private static extern bool _IsWhatsAppAvailable();

		[ DllImport ("__Internal")]
		private static extern void _SendWhatsAppMessage(string message);


		[ DllImport ("__Internal")]
		private static extern void _PMClearNotifications();
		public static void PMClearLocalNotifications()
		{

		}

		[ DllImport ("__Internal")]
		private static extern float _GetFreeVirtualMemory();

		[ DllImport ("__Internal")]
		private static extern float _GetTotalUsedMemory();

		[ DllImport ("__Internal")]
		private static extern float _GetAppUsedMemory();

		[ DllImport ("__Internal")]
		private static extern bool _PMIsTablet();


		[ DllImport ("__Internal")]
		private static extern string _GetReceiptPath();

		[ DllImport ("__Internal")]
		private static extern string _GetReceipt();


		public static bool IsTablet()
		{
			return true;
		}

		public static string GetReceipt()
		{
			return string.Empty;
		}

		public static string GetReceiptPath()
		{
			return string.Empty;
		}

		public static bool IsWhatsAppAvailable()
		{
			return false;
		}

		public static void SendWhatsAppMessage(string message)
		{
		}


		public static void FunWithViews()
		{
		}



		public static void CopyToClipboard(string clipboard)
		{
			// In the editor nothing is copied; on device the text is passed to the native helper's
			// clipboard call.
			if(Application.isEditor) return;
			ValvitixAndroidNative.Instance.CopyToClippboard(clipboard);
		}


		public static string PasteFromClipboard()
		{
			if(Application.isEditor) return string.Empty;
			Debug.Log("PasteFromClipboard NOT SUPPORTED ON THAT PLATFORM");
			return string.Empty;
		}



		public static string GetDocumentsPath()
		{
			// The editor gets the project's data folder, while a device gets the persistent data
			// path from PMUtils.
			if(Application.isEditor) return Application.dataPath;
			return PMUtils.PersistentDataPath;
		}

		public static int GetFPS()
		{
			if(Application.isEditor) return 0;
			Debug.LogWarning("GetFPS not available on android device");
			return 0;
		}


		public static string GetIdForVendor()
		{
			// In the editor the value is returned without being stored, so the field stays null
			// there; on device the first call stores it and later calls skip this block.
			if(idForVendor == null)
			{
				if(Application.isEditor) return "ABBA";
				idForVendor = "ABBA";
			}
			// The identifier is logged on every call, but only while PMLogger.DEBUG is set.
			if(PMLogger.DEBUG) PMLogger.Log("ID FOR VENDOR="+idForVendor);
			return idForVendor;
		}

		public static bool IsLimitedAdTracking()
		{
			return false;
		}

		public static string GetAdvertisingId()
		{
			if(advertisingId == null)
			{
				if(Application.isEditor) return "ABBA";
				advertisingId = "ABBA";
			}
			if(PMLogger.DEBUG) PMLogger.Log("ADVERTISING_ID="+advertisingId);
			return advertisingId;
		}

		public static string GetDeviceTypeString()
		{
			if(deviceTypeString == null)
			{
				if(Application.isEditor) return "Unknown";
				deviceTypeString = "Unknown";
			}
			return deviceTypeString;
		}

		public static PMDeviceType GetDeviceType()
		{
			// The enum result is Unknown on every path; the string field is only filled, as with
			// the other cached getters.
			if(deviceType == null)
			{
				if(Application.isEditor) return PMDeviceType.Unknown;
				deviceType = "Unknown";
			}
			return PMDeviceType.Unknown;
		}

		public static bool IsOpenGL2Enabled()
		{
			return true;
		}

		public static bool HasAppInstalledById(string appId)
		{
			// This is true whenever the id equals the appId parsed from the plist, even in the
			// editor. Otherwise the short-circuit && keeps the editor from reaching the Android
			// query. For example, after GetPlistDict sets appId to "123", a call with "123"
			// returns true without any native call.
			return PMNativeUtils.appId == appId || (!Application.isEditor && AndroidUtilitiesManager.Instance.HasApp(appId));
		}

		public static bool HasAppInstalledByScheme(string schemeName)
		{
			// Scheme names go to the same HasApp query that product names and ids use.
			return !Application.isEditor && AndroidUtilitiesManager.Instance.HasApp(schemeName);
		}

		public static bool HasAppInstalled(string productName)
		{
			return !Application.isEditor && AndroidUtilitiesManager.Instance.HasApp(productName);
		}

		public static string GetAppstoreLang()
		{
			if(Application.isEditor) return "US";
			// On device the store language is the same value that GetDeviceLang returns.
			return AndroidUtilitiesManager.Instance.GetDeviceLanguage();
				
		}


		public static string GetDeviceLang()
		{
			if(Application.isEditor) return "EN";
			return AndroidUtilitiesManager.Instance.GetDeviceLanguage();
		}


		public static float GetOSVersion()
		{
			if(Application.isEditor) return 4.6f;
			// On device the result is whatever the manager's SDK version query returns, used as a
			// float.
			return AndroidUtilitiesManager.Instance.GetSDKVersion();
		}

		public static string GetOSVersionString()
		{
			if(Application.isEditor) return Application.unityVersion;
			// The string form comes from the same SDK query, so it matches GetOSVersion on device.
			return AndroidUtilitiesManager.Instance.GetSDKVersion().ToString();
		}

		private static PMNativeUtils GetInstance()
		{
			// The first call builds a GameObject and attaches this component to it.
			// DontDestroyOnLoad keeps that object, and so the cached instance, alive across scene
			// loads.
			if(instance == null)
			{
				go = new GameObject();
				instance = go.AddComponent<PMNativeUtils>();
				GameObject.DontDestroyOnLoad(go);
			}

			return PMNativeUtils.instance;
		}

		public static bool CanShowAppstoreInWindow()
		{
			if(Application.isEditor)
			{
				return false;
			}
			else
			{
				Debug.Log("PMNativeUtils CanShowAppstoreInWindow");
				return false;
			}
		}


		public static string GetBundleIdentifier()
		{
			if(Application.isEditor) return "com.ValvitixMedia.NewPluginManager";
			return AndroidUtilitiesManager.Instance.GetBundleIdentifier();
		}



		public static string GetAppVersion()
		{
			if(Application.isEditor) return "1.0";

			return AndroidUtilitiesManager.Instance.GetAppVersion();
		}


		/*codegenController: NEG_IOS: NEG_WHITELIST: PMNativeUtils: DO NOT REMOVE*/


		public static Dictionary<string, string> GetPlistDict(string filename)
		{
			Dictionary<string, string> plist = new Dictionary<string, string>();

			// The native string is a flat list of alternating keys and values joined by ";;;". For
			// example, "appId;;;123;;;name;;;X" splits into four parts and yields two entries.
			string[] plistContent = _GetPlist(filename).Split(new string[] { ";;;" }, StringSplitOptions.None);
			// The loop steps by two so that i is a key and i+1 is its value. An odd number of
			// parts makes the last i+1 index past the end and throws.
			for(int i = 0; i < plistContent.Length; i += 2)
			{
				Debug.Log(plistContent[i] + " === " + plistContent[i+1]);
				// Keys and values are trimmed before they are stored. Dictionary.Add throws if a
				// trimmed key repeats.
				plist.Add(plistContent[i].Trim(), plistContent[i+1].Trim());
				// As a side effect, the "appId" entry updates the static appId field that
				// HasAppInstalledById reads.
				if(plistContent[i].Trim() == "appId") appId = plistContent[i+1].Trim();
			}

			return plist;
		}



		public static float GetFreeVirtualMemory() {
			return 0.0f;
		}
		public static float GetTotalUsedMemory() {
			return 0.0f;
		}
		public static float GetAppUsedMemory() {
			return 0.0f;
		}
	}
}
