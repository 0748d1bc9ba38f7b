/*
 * Implements the ad and banner provider interfaces with a banner made of a row of interactive icon
 * slots. ShowBanner sizes the icons from the screen, lays out as many as fit along the shorter
 * screen side, and registers each slot with PluginManager; HideBanner unregisters them.
 * Full-screen ads are not offered: ShowAd and ShowMoreGames return false and IsAdShowed is always
 * false. Private On* helpers raise the matching events only when something subscribes.
 */
using System.Collections;
using UnityEngine;

public class InteractiveIconsProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider {
	bool isProviderEnable = true;
	bool isBannerEnable = true;
	bool isBannerShowed;

	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;
	public event AdAction BannerHideEvent;
	public event AdAction BannerIsNotShownEvent;
	public event AdActionString ClickOnBannerEvent;

	Vector2[] icons;

	public void Initialize(Transform parent, string[] ids) {
		if(parent != null) {
			this.transform.parent = parent;
		}
	}
	public void Initialize(string[] ids) {
		Initialize(null, ids);
	}
		
	void	OnFalseBackFromBackground() {
		if(FalseBackFromBackgroundEvent != null) {
			FalseBackFromBackgroundEvent();
		}
	}

	void	OnAdFail() {
		if(AdFailEvent != null) {
			AdFailEvent();
		}
	}

	void OnEndOfAd () {
		if(EndOfAdEvent != null) {
			EndOfAdEvent();
		}
	}
	void OnEndOfMoreGames () {
		if(EndOfMoreGamesEvent != null) {
			EndOfMoreGamesEvent();
		}
	}

	void	OnBannerHide() {
		if(BannerHideEvent != null) {
			BannerHideEvent();
		}
	}

	void	OnBannerNotShown() {
		if(BannerIsNotShownEvent != null) {
			BannerIsNotShownEvent();
		}
	}

	/// <summary>
	/// Click events carry the provider tag "II".
	/// </summary>
	void	OnClickOnBanner() {
		if(ClickOnBannerEvent != null) {
			ClickOnBannerEvent("II");
		}
	}

	public bool ShowAd(string variant){
		return false;
	}

	public bool ShowMoreGames(string variant){
		return false;
	}

	/// <summary>
	/// Waits until the end of the current frame before raising EndOfAdEvent.
	/// </summary>
	IEnumerator WaitBeforeEndOfAd(){
		yield return new WaitForEndOfFrame();
		OnEndOfAd();
	}

	/// <summary>
	/// Example for a 1080x1920 screen, centered: the shorter side, 1080, limits the count. A height
	/// above 1500 selects 180 px icons with an 8 px margin, so 1080/188 gives 5 icons. The start x
	/// is 540 - 470 + 4 + 90 = 164, giving centers 164, 352, 540, 728 and 916.
	/// </summary>
	public bool ShowBanner (BannerPosition bannerPosition) {
		isBannerShowed = true;

		int parse = Screen.width;
		if (Screen.width > Screen.height)
		{
			parse = Screen.height;
		}
		int sizeIcon = 90;
		int margin = 4;

		if (Screen.width > 1500 || Screen.height > 1500)
		{
			sizeIcon = 180;
			margin = 8;
		}				

		int countIcons = (parse) / (sizeIcon + margin);

		// Every position other than bottom_right and bottom_left, including up_left and up_right,
		// takes the centered start.
		int startPoint = 0;
		if ( bannerPosition == BannerPosition.bottom_right)  {
			startPoint = Screen.width -  ((sizeIcon + margin) * countIcons) + margin / 2 + sizeIcon / 2;
		}
		else if (bannerPosition == BannerPosition.bottom_left) {
			startPoint = (margin / 2 + sizeIcon / 2);
		}
		else {
			startPoint = Screen.width / 2 - ((sizeIcon + margin) * countIcons) / 2 + margin / 2 + sizeIcon / 2;
		}

		// Slots from an earlier ShowBanner are unregistered first, so repeated calls replace the
		// row instead of adding to it.
		if(icons != null) {
			for(int i = 0; i != icons.Length; i++) {
				PluginManager.UnregisterInteractiveIconPlace((int)icons[i].x, (int)icons[i].y, 0);
			}
		}

		icons = new Vector2[countIcons];

		for(int i = 0; i != countIcons; i++)  {
			icons[i].x = startPoint + i*(margin + sizeIcon);
			// Top positions set y to Screen.height minus half an icon and half a margin; all
			// others use that offset itself, e.g. 94 for 180 px icons.
			if ( bannerPosition == BannerPosition.up_center || bannerPosition == BannerPosition.up_left || bannerPosition == BannerPosition.up_right)  {
				icons[i].y = Screen.height - (sizeIcon / 2 + margin / 2);
			}
			else {
				icons[i].y = sizeIcon / 2 + margin / 2;
			}
			PluginManager.RegisterInteractiveIconPlace((int)icons[i].x, (int)icons[i].y, sizeIcon);
		}			
		return true;
	}

	/// <summary>
	/// Returns true without doing anything when no banner is shown; otherwise it unregisters every
	/// slot, raises BannerHideEvent and clears the flag.
	/// </summary>
	public bool	HideBanner () {
		if(isBannerShowed) {
			if(icons != null)  {
				for(int i = 0; i != icons.Length; i++) {
					PluginManager.UnregisterInteractiveIconPlace((int)icons[i].x, (int)icons[i].y, 0);
				}
				icons = null;
			}			
			OnBannerHide();
			isBannerShowed = false;
		}
		return true;
	}

	public bool IsAdShowed  {
		get {
			return false;
		}
	}

	public bool IsBannerShowed {
		get {
			return isBannerShowed;
		}
	}

	public bool IsProviderEnable {
		get {
			return isProviderEnable;
		}
		set {
			isProviderEnable = value;
		}
	}

	public bool IsBannerEnable {
		get {
			return isBannerEnable;
		}
		set {
			isBannerEnable = value;
		}
	}
}
