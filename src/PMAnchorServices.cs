/*
 * Forwards a service URL, placement and delay, plus the locally configured appId, to a native
 * function linked into the app binary.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PMAnchorServices
{
	[DllImport ("__Internal")]
	private static extern void _SetSafarLocalStorage (string serviceUrl, string appId, string placement, float delay);

	static public void SetSafarLocalStorage (string serviceUrl, string placement, float delay)
	{
		_SetSafarLocalStorage (serviceUrl, PluginManager.GetLocalParameter ("appId"), placement, delay);
	}
}
