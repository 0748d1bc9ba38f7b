/*
 * Holds a shared static dictionary that maps the string keys "4" through "8" to public-key
 * strings, which can be looked up by key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StoreKitSecrets : MonoBehaviour
{
	public static Dictionary<string ,string> PubKeys = new Dictionary<string, string> () {
		{ "4", "YOUR_STORE_PUBLIC_KEY_4" },
		{ "5", "YOUR_STORE_PUBLIC_KEY_5" },
		{ "6", "YOUR_STORE_PUBLIC_KEY_6" },
		{ "7", "YOUR_STORE_PUBLIC_KEY_7" },
		{ "8", "YOUR_STORE_PUBLIC_KEY_8" }
	};
}
