/*
 * Ads provider that shows no ads and offers only a more-games link. Initialize keeps the first id,
 * and ShowMoreGames puts it into the opened URL with the local app_name parameter. ShowMoreGames
 * then raises FalseBackFromBackgroundEvent and, after a short delay, EndOfMoreGamesEvent.
 */
using UnityEngine;
using PM.Utils;
using PM.Platform;
using PM.Interfaces;

public class AndroidEverbadgeProvider : MonoBehaviour, IProvider, IAdsProvider
{
	private bool isAdShow = false;

	public bool IsAdShowed { get { return isAdShow; } }
	public bool IsBannerShowed { get { return false; } }

	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;

	private bool isProviderEnable = true;
	public bool IsProviderEnable { get { return isProviderEnable; } set { isProviderEnable = value; } }

	private string everbadgeId = string.Empty;

	void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null) FalseBackFromBackgroundEvent();
	}

	void OnAdFail()
	{
		if (AdFailEvent != null) AdFailEvent();
	}

	void OnEndOfAd()
	{
		if (EndOfAdEvent != null) EndOfAdEvent();
	}

	void OnEndOfMoreGames()
	{
		if (EndOfMoreGamesEvent != null) EndOfMoreGamesEvent();
	}

	public void Initialize(Transform parent, string[] ids)
	{
		if (PMLogger.DEBUG) PMLogger.Log("Start Everbadge Initialization");

		if (parent != null)
			transform.parent = parent;

		// Only the first id is kept and extra ids are ignored.
		if (ids.Length > 0)
		{
			everbadgeId = ids[0];
		}

		if (PMLogger.DEBUG) PMLogger.Log("Finish Everbadge Initialization");
	}

	public void Initialize(string[] ids) { Initialize(null, ids); }

	/// <summary>
	/// Reports that no ad was shown and raises neither AdFailEvent nor EndOfAdEvent.
	/// </summary>
	public bool ShowAd(string variant)
	{
		return false;
	}

	public bool ShowMoreGames(string variant)
	{
		Application.OpenURL("http://android.gamesandapps.com/" + everbadgeId + "?source=" + PluginManager.GetLocalParameter("app_name"));
		OnFalseBackFromBackground();
		if (PMLogger.DEBUG) PMLogger.Log("EVERBADGE");
		// The short delay raises EndOfMoreGamesEvent after the store page has begun to open.
		Invoke("OnEndOfMoreGames", 0.2f);
		return true;
	}	
}
