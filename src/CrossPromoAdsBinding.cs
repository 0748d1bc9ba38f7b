/*
 * Static wrappers: LoadStream turns its integer duration and exit time into strings (30 becomes
 * "30"), and both wrappers forward to the empty-bodied plug-in methods.
 */
using UnityEngine;

public class CrossPromoAdsBinding : MonoBehaviour 
{
	#region PlugIn Functions
	static void _LoadStream (string source,string duration,string exitTime)
	{
	}

	static void _CPShowVideo ()
	{
	}
	#endregion

	#region Static Public Functions
	public static void LoadStream (string source, int duration, int exitTime)
	{
		_LoadStream (source, duration.ToString(), exitTime.ToString());
	}

	public static void ShowVideo ()
	{
		_CPShowVideo ();
	}
	#endregion
}
