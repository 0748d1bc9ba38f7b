/*
 * Exposes static calls for interstitial, banner and video ads, each forwarding to the private
 * method of the same name with an underscore prefix. Those private methods have empty bodies here,
 * so every call does nothing and both readiness checks return false.
 */
using UnityEngine;

public class PMAolBinding : MonoBehaviour
{

	#region Example Method
	private static void _Initialize (string urlString, string interstitialId, string bannerId, string videoId) { }

	private static void _LoadInterstitial () { }

	private static void _ShowInterstitial () { }

	private static void _ShowBanner () { }

	private static void _HideBanner () { }

	private static void _LoadVideo () { }

	private static void _ShowVideo () { }

	private static bool _IsInterstitialReady () { return false; }

	private static bool _IsVideoReady () { return false; }

	private static void _SetVerboseLogin (bool verbose) { }
	#endregion

	/// <summary>
	/// Verbose logging is switched on right after initialization, whatever an earlier SetVerbose
	/// call set.
	/// </summary>
	public static void Initialize (string urlString, string interstitialId, string bannerId, string videoId)
	{
		_Initialize (urlString, interstitialId, bannerId, videoId);
		PMAolBinding._SetVerboseLogin (true);
	}

	public static void LoadInterstitial ()
	{
		_LoadInterstitial ();
	}

	public static void ShowInterstitial ()
	{
		_ShowInterstitial ();
	}

	public static void ShowBanner ()
	{
		_ShowBanner ();
	}

	public static void HideBanner ()
	{
		_HideBanner ();
	}

	public static void LoadVideo ()
	{
		_LoadVideo ();
	}

	public static void ShowVideo ()
	{
		_ShowVideo ();
	}

	/// <summary>
	/// Returns false for as long as the private method returns a constant.
	/// </summary>
	public static bool IsInterstitialReady ()
	{		
		return _IsInterstitialReady ();
	}

	public static bool IsVideoReady ()
	{
		return _IsVideoReady ();
	}

	public static void SetVerbose (bool verbose)
	{
		_SetVerboseLogin (verbose);
	}
}
