using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the plugin manager's banner (PM_BANNER_SEQ) while the menus are up and hides it while a level is played.
/// </summary>
public class BannersController : MonoBehaviour {

	private IEnumerator Start() {
		// Waits one frame, so the level events reach PluginsBinding's game state before this.
		yield return 0;
		LevelManager.Instance.OnLevelLoadStarts += level => PluginManager.HideBanner();
		LevelManager.Instance.OnLevelUnload += ShowBanner;
		PluginManager.PluginManagerIsReadyEvent += ShowBanner;
		if (PluginManager.IsPluginManagerReady) {
			ShowBanner();
		}
	}

	void ShowBanner() {
		PluginManager.ShowBanner(string.Empty, BannerPosition.bottom_center);
	}
}
