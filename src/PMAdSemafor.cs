/*
 * Tracks ad failures per tag and decides whether a tag is currently banned, using a try limit and
 * a time window that remote parameters named after the ad type can override. BanAd records a
 * failure, IsAdBanned both checks and advances the count, and UnBanAd clears the tag.
 */
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class PMAdSemafor
{
	private Dictionary<string, PMPair<int, float>> adFailCounter;
	private int adBanMaxTry = 2;
	private float adBanMaxTime = 15f;
	private string adType;

	/// <summary>
	/// The chained constructor may apply remote values first; adMaxTry then overrides them until
	/// the configuration changes again.
	/// </summary>
	public PMAdSemafor (string adType, int adMaxTry) : this(adType)
	{
		this.adBanMaxTry = adMaxTry;
	}

	public PMAdSemafor (string adType)
	{
		this.adType = adType;
		adFailCounter = new Dictionary<string, PMPair<int, float> > ();
		if (PluginManager.IsPluginManagerReady)
			SetConfiguration ();
		PlatformPluginManager.ConfigurationWasChangedEvent += SetConfiguration;
	}

	private void SetConfiguration ()
	{
		// An empty parameter keeps the current value; text that does not parse resets the default.
		if (PluginManager.GetRemoteParameter ("PM_" + adType + "_BAN_TRY") != string.Empty && 
			! int.TryParse (PluginManager.GetRemoteParameter ("PM_" + adType + "_BAN_TRY"), out adBanMaxTry))
			adBanMaxTry = 2;

		if (PluginManager.GetRemoteParameter ("PM_" + adType + "_BAN_TIME") != string.Empty &&
			!float.TryParse (PluginManager.GetRemoteParameter ("PM_" + adType + "_BAN_TIME"), NumberStyles.Float, CultureInfo.InvariantCulture, out adBanMaxTime))
			adBanMaxTime = 15f;
	}

	public void UnBanAd (string adTag)
	{
		if (adFailCounter.ContainsKey (adTag))
			adFailCounter.Remove (adTag);
	}

	public void BanAd (string adTag)
	{
		if (adFailCounter.ContainsKey (adTag)) {
			adFailCounter [adTag].Key++;
			adFailCounter [adTag].Value = Time.realtimeSinceStartup;
		} else
			adFailCounter.Add (adTag, new PMPair<int, float> (1, Time.realtimeSinceStartup));
	}

	/// <summary>
	/// With a limit of 2, after BanAd the first check raises the count to 2 and returns false;
	/// later checks return true until more than adBanMaxTime seconds have passed since the last
	/// failure, then drop the tag.
	/// </summary>
	public bool IsAdBanned (string adTag)
	{
		if (!adFailCounter.ContainsKey (adTag))
			return false;
		if (adFailCounter [adTag].Key < adBanMaxTry) {
			adFailCounter [adTag].Key++;
			adFailCounter [adTag].Value = Time.realtimeSinceStartup;
			return false;
		}
		if (Time.realtimeSinceStartup - adFailCounter [adTag].Value > adBanMaxTime) {
			adFailCounter.Remove (adTag);
			return false;
		}
		return true;
	}
}
