/*
 * Wraps the MdotM Android plugin for interstitials and banners and turns its callbacks into the
 * plugin manager's ad, banner and tracking events. Initialize creates the MdotMManager object,
 * calls MdotMAndroid.init with the first id and hooks the private handlers to
 * MdotMAndroidManager's static events. It must therefore run before any ad or banner is requested.
 * ShowAd only requests an interstitial. The ad is shown from SuccessfullLoadInterestitial when
 * loading succeeds, while a load error clears isAdShow and raises AdFailEvent. isAdShow and
 * isBannerShow are the state shared between requests, callbacks and the pause handler.
 */
using UnityEngine;
using PM.Utils;

public class AndroidMdotMProvider : MonoBehaviour, IProvider , IAdsProvider , IBannerProvider , IInterstitialTracking {
	
	//it is global event for ads
	public event AdAction FalseBackFromBackgroundEvent;
	public event AdAction AdFailEvent;
	public event AdAction EndOfAdEvent;
	public event AdAction EndOfMoreGamesEvent;
	public event AdAction ShowAdEvent;
	public event AdAction ShowMoreGamesEvent;
	
	//it is global event for banners
	public event AdAction BannerHideEvent;
	public event AdAction BannerIsNotShownEvent;
	public event AdActionString ClickOnBannerEvent;

	public event AdActionString InterstitialCachedSuccessfulEvent;
	public event AdActionString InterstitialCachedFailEvent;
	public event AdActionString InterstitialClickedEvent;
	public event AdActionString InterstitialDisplayEvent;
	public event AdActionDoubleString GetInterstitialRequestEvent;
	
	//need for check FalseBackFromBackgroung
	private bool isAdShow = false;
	private bool isBannerShow = false;
	private bool isProviderEnable = true;
	private bool isBannerEnable = true;
	
	private void OnEndOfAd(){
		if(EndOfAdEvent != null){
			EndOfAdEvent();
		}
	}
	
	private void OnAdFail(){
		if(AdFailEvent != null){
			AdFailEvent();
		}
	}
	
	private void OnEndOfMoreGames(){
		if(EndOfMoreGamesEvent != null){
			EndOfMoreGamesEvent();
		}
	}
	
	private void OnShowAd(){
		if(ShowAdEvent != null){
			ShowAdEvent();
		}
	}
	
	private void OnShowMoreGames(){
		if(ShowMoreGamesEvent != null){
			ShowMoreGamesEvent();
		}
	}
	
	//banner event
	private void OnBannerHide(){
		if(BannerHideEvent != null){
			BannerHideEvent();
		}
	}
	
	private void OnBannerNotShown(){
		if(BannerIsNotShownEvent != null){
			BannerIsNotShownEvent();
		}
	}
	
	
	private void ClickOnBanner(){
		if(ClickOnBannerEvent != null){
			ClickOnBannerEvent("MM");
		}
	}
	
	//*****MobDotMAndroid Callbacks*****//
	private void ShowBannerFail(){
		// Clearing the flag first means a later banner click does not raise BannerHideEvent for a
		// banner that failed.
		isBannerShow=false;
		MdotMAndroid.destroyBanner();
		OnBannerNotShown();
	}
	
	private void FailToLoadInterestitial(){
		if (PMLogger.DEBUG) {
			PMLogger.Log ("[PM] [MM] onReceiveInterstitialAdErrorEvent");
		}
		// The interstitial click event uses the tag "MdotM"; the others use "MM".
		OnInterstitialCachedFailEvent("MM");
		isAdShow = false;
		OnAdFail ();
	}
	
	private void SuccessfullLoadInterestitial(){
		if (PMLogger.DEBUG) {
			PMLogger.Log ("[PM] [MM] onReceiveInterstitialAdEvent");
		}
		// The ad is shown as soon as it loads, so a ShowAd call acts as request-and-show. Success
		// is reported after the show call.
		MdotMAndroid.showInterstitialAd();
		OnInterstitialCachedSuccessfulEvent("MM");
		// The plugin reports no close, so the ad is over for the manager once shown.
		OnEndOfAd();
	}
	
	private void AdClicked(){
		if (PMLogger.DEBUG) {
			PMLogger.Log ("[PM] [MM] adWillLeaveApplicationEvent");
		}
		OnInterstitialClickedEvent("MdotM");
	}
	
	private void ClickBanner(){
		if (PMLogger.DEBUG) {
			PMLogger.Log ("[PM] [MM] clickBanner");
		}
		
		// A banner click is treated as leaving the app, so FalseBackFromBackgroundEvent is raised
		// before the click is reported. BannerHideEvent fires only if the banner was marked shown,
		// and then the flag is cleared.
		if(FalseBackFromBackgroundEvent != null){
			FalseBackFromBackgroundEvent ();
		}
		ClickOnBanner ();
		if(isBannerShow){
			OnBannerHide();
		}
		isBannerShow=false;
	}
	
	
	//string array with this format { secure id }
	public void Initialize(Transform parent, string[] ids)
	{
		if (PMLogger.DEBUG) {
			PMLogger.Log("[PM] [MM] Start MdotM Initialization");
		}
		
		if (parent != null) {
			transform.parent=parent;
		}
		//load plugin
		GameObject plugin = new GameObject ("MdotMManager", typeof(MdotMAndroidManager));
		
		if (parent != null) {
			plugin.transform.parent=parent;
		}
		
		//Add secure id and enable Test mode
		if (!PMLogger.DEBUG) {
			// ids must hold at least one element, or ids[0] throws IndexOutOfRangeException. Only
			// the third argument differs between branches: it follows PMLogger.DEBUG.
			MdotMAndroid.init (ids[0],30, false , true);
		}else{
			MdotMAndroid.init (ids[0],30, true , true);
		}
		
		// The hashed key persists in PlayerPrefs. Once this block has run, it is skipped on later
		// launches of the same install.
		if(!PlayerPrefs.HasKey(FastHash.GenerateFastUniqueHash("FirstInstall")) && 
		   PluginManager.GetLocalParameter("MdotM_mail") != string.Empty)
		{
			if (PMLogger.DEBUG) {
				PMLogger.Log ("Install Tracking");
			}
			PlayerPrefs.SetString(FastHash.GenerateFastUniqueHash("FirstInstall"),"cos");
		}
		
		// These are static events, so each Initialize call adds the handlers again. A second call
		// would make every callback run twice.
		MdotMAndroidManager.adWillLeaveApplicationEvent += AdClicked;
		MdotMAndroidManager.onReceiveInterstitialAdEvent += SuccessfullLoadInterestitial;
		MdotMAndroidManager.onReceiveInterstitialAdErrorEvent += FailToLoadInterestitial;
		
		//banner events
		MdotMAndroidManager.onReceiveBannerAdErrorEvent += ShowBannerFail;
		MdotMAndroidManager.onReceiveClickInBannerAdEvent += ClickBanner;
		
		if (PMLogger.DEBUG) {
			PMLogger.Log("Finish MdotM Initialization");
		}
	}
	
	//string array with this format { secure id }
	public void Initialize(string[] ids)
	{
		Initialize(null, ids);
	}
	
	//show ad
	public bool ShowAd(string variant) {
		// The ad is marked as showing before the request, so a pause while loading already counts.
		// The method returns true whether or not an ad later loads, and failure arrives through
		// AdFailEvent.
		isAdShow = true;
		OnGetInterstitialRequestEvent("MM", variant);
		//show MM ad
		MdotMAndroid.requestInterstitialAd ();
		return true;
	}
	
	//show more game or cross promo ad
	public bool ShowMoreGames(string variant) {
		// More-games requests take the same interstitial path and report the same variant.
		return ShowAd(variant);
	}
	
	#region metrica
	/// <summary>
	/// Each reporting helper logs in debug builds and raises its event only when it has a
	/// subscriber.
	/// </summary>
	private void OnGetInterstitialRequestEvent(string providerTag, string variant){
		if (PMLogger.DEBUG) {
			PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: "+providerTag);
		}
		if(GetInterstitialRequestEvent!=null){
			GetInterstitialRequestEvent(providerTag, variant);
		}
	}
	private void OnInterstitialCachedSuccessfulEvent(string providerTag){
		if (PMLogger.DEBUG) {
			PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: "+providerTag);
		}
		if(InterstitialCachedSuccessfulEvent!=null){
			InterstitialCachedSuccessfulEvent(providerTag);
		}
	}
	private void OnInterstitialCachedFailEvent(string providerTag){
		if (PMLogger.DEBUG) {
			PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: "+providerTag);
		}
		if(InterstitialCachedFailEvent!=null){
			InterstitialCachedFailEvent(providerTag);
		}
	}
	private void OnInterstitialClickedEvent(string providerTag){
		if (PMLogger.DEBUG) {
			PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: "+providerTag);
		}
		if(InterstitialClickedEvent!=null){
			InterstitialClickedEvent(providerTag);
		}
	}
	private void OnInterstitialDisplayEvent(string providerTag){
		if (PMLogger.DEBUG) {
			PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: "+providerTag);
		}
		if(InterstitialDisplayEvent!=null){
			InterstitialDisplayEvent(providerTag);
		}
	}
	#endregion
	
	//banner block
	
	public bool ShowBanner(BannerPosition bannerPosition) {
		
		MdotMBanner bannerSize;
		// A 1024 or 2048 value on either side picks the large banner. For example, 2048x1536 gives
		// 728x90, while 1080x1920 gives 320x50.
		if (Screen.width == 1024 || Screen.height == 1024 || Screen.width == 2048 || Screen.height == 2048) {
			bannerSize = MdotMBanner.Size_728x90;
		} else {
			bannerSize = MdotMBanner.Size_320x50;
		}
		
		if (bannerPosition == BannerPosition.bottom_center) {
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.BottomCenter);
		}else if(bannerPosition == BannerPosition.bottom_left){
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.BottomLeft);
		}else if(bannerPosition == BannerPosition.bottom_right){
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.BottomRight);
		}else if(bannerPosition == BannerPosition.up_center){
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.TopCenter);
		}else if(bannerPosition == BannerPosition.up_left){
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.TopLeft);
		}else if(bannerPosition == BannerPosition.up_right){
			MdotMAndroid.createBanner(bannerSize, MdotMAdLocation.TopRight);
		}
		
		// Marked shown as soon as the banner is created. A load error later clears this through
		// ShowBannerFail.
		isBannerShow=true;
		
		return true;
	}
	
	public bool HideBanner() {
		// BannerHideEvent is raised before the native banner is destroyed. isBannerShow is then
		// cleared.
		OnBannerHide();
		MdotMAndroid.destroyBanner();
		isBannerShow=false;
		return true;
	}
	//end banner block
	
	public bool IsAdShowed {
		get {
			return isAdShow;
		}
	}
	
	public bool IsBannerShowed {
		get {
			return isBannerShow;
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
	
	/// <summary>
	/// A pause while isAdShow is true raises FalseBackFromBackgroundEvent. The plugin reports no
	/// close, so the return from the ad clears the flag.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(pause){
			//if ad is show , it may throw FalseBackFrombackground (if background back is not true backgound)
			if(isAdShow && FalseBackFromBackgroundEvent != null){
				FalseBackFromBackgroundEvent();
			}
		}else{
			isAdShow = false;
		}
	}
}
