/*
 * Adapts the Vungle video SDK to the IProvider, IVideoAds and IVideoTracking interfaces, turning
 * SDK callbacks into this program's events. Initialize must run first: it creates a child
 * VungleManager object, starts the SDK with the first id and subscribes to the SDK's static
 * events. The show methods start playback and set the flags isVideoAdCached and
 * videoForCoinShowed. The string callbacks and the subscribed handlers read and clear those flags,
 * then raise reward, cancel, failure and tracking events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AndroidVungleProvider : MonoBehaviour, IProvider, IVideoAds, IVideoTracking {
  //***************************************
  //          Events IProvider
  //***************************************

  public event AdAction FalseBackFromBackgroundEvent;

  /// <summary>
  /// Raised after an ad click and at the end of video playback, so listeners hear when control
  /// comes back from the ad.
  /// </summary>
  void OnFalseBackFromBackground(){
    if (FalseBackFromBackgroundEvent != null)
      FalseBackFromBackgroundEvent ();
  }

  //***************************************
  //          Callbacks
  //***************************************
  //  Banner ads

  public void AdWasDisplayed(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("AdWasDisplayed = " + text);
  }

  public void AdWasHidden(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("AdWasHidden = " + text);
  }

  public void AdWasClicked(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("AdWasClicked = " + text);
    OnFalseBackFromBackground ();
  }

  public void AdDidFail(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("AdDidFail = " + text);
  }

  public void BannerDidLoad(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("BannerDidLoad = " + text);
  }

  public void InterestitalDidLoad(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("InterestitalDidLoad = " + text);
  }

  public void AdDidLoad(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("AdDidLoad = " + text);
  }

//  Video ads

  public void VideoAdDidFail(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("VideoAdDidFail = " + text);
    // The caching result events fire only while cacheForCoin is set. The flag is cleared before
    // raising so a repeated fail or load report does not report twice.
    if (cacheForCoin)
    {
      cacheForCoin = false;
      OnFailWhileVideoCaching();
      OnVideoCachedFailEvent("VU");
    }
  }

  public void VideoAdDidLoad(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("VideoAdDidLoad = " + text);

    // ShowVideoAd checks this flag, not the SDK, so a load report is what makes the
    // non-incentivized show path play.
    isVideoAdCached = true;
    if (cacheForCoin)
    {
      cacheForCoin = false;
      OnSuccessWhileVideoCaching();
      OnVideoCachedSuccessfulEvent("VU");
    }
  }

  public void VideoPlaybackBegin(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("VideoPlaybackBegin = " + text);
    OnVideoDisplayEvent("VU");
  }

  public void VideoPlaybackEnd(string text)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("VideoPlaybackEnd = " + text);
    OnFalseBackFromBackground ();

    // The played ad is used up, so ShowVideoAd will not try to play it again until another load
    // report arrives.
    isVideoAdCached = false;

    // Reward path for a coin video. The shared flag means that only the first of this method and
    // onAdEndedEvent to run after a show grants the reward. This path pays pointsForVideo, while
    // the other pays a fixed 1.
    if (videoForCoinShowed)
    {
      videoForCoinShowed = false;
      // The reward is computed once, on the first reward, and reused after that. For example, a
      // remote value of "5" gives 5 on every later reward.
      if (pointsForVideo <= 0)
      {
        pointsForVideo = CalculatePointsForVideo();
      }
			OnVideoWatchedWithSuccess(pointsForVideo);
    }
  }

	//***************************************
	//          Common
	//***************************************


  public void Initialize(Transform parent, string[] ids)
	{
    // ids must hold at least one element, because only ids[0] is read.
    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("[BRANODEX] [VU] Start Vungle Initialization isd[0] -> " + ids [0]);
    if (parent != null) {
      // With a null parent, the provider keeps its current place in the hierarchy.
      transform.parent = parent;
    }


    // The VungleManager component is added at creation, and its object is parented under this
    // provider.
    GameObject go = new GameObject("VungleManager", new []{typeof(VungleManager)});
    go.transform.parent = transform;
    // The first id is passed for both of the first two arguments.
    Vungle.init(ids [0], ids [0], string.Empty);
    // Handlers are attached only after the SDK has been initialized.
    InitEventHandlers ();

    if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("[BRANODEX] [VU] End Vungle Initialization");

	}

	public void Initialize(string[] ids)
	{
    Initialize(null, ids);
	}

    private bool isProviderEnable = true;

	public bool IsProviderEnable 
	{ 
		get 
		{
			return isProviderEnable;
		} 

		set 
		{
			isProviderEnable = value;
		} 
	}


	public void CacheVideoAd() 
	{
	}

  /// <summary>
  /// Set by VideoAdDidLoad and cleared when a video is shown or playback ends.
  /// </summary>
  bool isVideoAdCached = false;
  /// <summary>
  /// Only VideoAdDidFail and VideoAdDidLoad read this flag, and each clears it before raising the
  /// caching events.
  /// </summary>
  bool cacheForCoin = false;
	/// <summary>
	/// Set by ShowVideoForCoin and cleared by whichever reward or cancel path runs first.
	/// </summary>
	bool videoForCoinShowed = false;

	public bool IsVideoAdCached()
	{
    // Asks the SDK directly, unlike ShowVideoAd, which trusts the local isVideoAdCached flag.
    return Vungle.isAdvertAvailable();
	}

	public bool ShowVideoAd()
	{
		if (isVideoAdCached)
		{
      isVideoAdCached = false;
      var options = new Dictionary<string, object>();
      options["incentivized"] = false;
      Vungle.playAdWithOptions(options);
			return true;
		}
		else
		{
      CacheVideoAd();
			// A missing ad is reported through FailWhileWathchingVideoEvent at the end of the
			// frame, after this call has returned, and not through the return value.
			StartCoroutine(WaitBeforeFail());
			return true;
		}
	}

  private IEnumerator WaitBeforeFail()
  {
    yield return new WaitForEndOfFrame();
    OnFailWhileWathchingVideo();
  }


  /// <summary>
  /// A value of -1 means the reward has not been computed yet. VideoPlaybackEnd fills it in on
  /// first use.
  /// </summary>
  int pointsForVideo = -1;

  private int CalculatePointsForVideo()
  {
    int points;
    // Example: "3" gives 3. An empty string, "abc", "0" or "-2" all fall back to 1.
    if ((PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO") != string.Empty)
      && (int.TryParse(PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"), out points) ) && points > 0)
    {
      return points;
    }
    else
    {
      return 1;
    }
  }

  //***************************************
  //          Video for coins
  //***************************************

  public event AdActionInt VideoWatchedWithSuccessEvent;
  public event AdAction FailWhileWathchingVideoEvent;
  public event AdAction FailWhileVideoCachingEvent;
  public event AdAction SuccessWhileVideoCachingEvent;
  public event AdAction VideoWatchingCaneceledEvent;


  void OnVideoWatchingCaneceled()
  {
    if (VideoWatchingCaneceledEvent != null)
    {
      VideoWatchingCaneceledEvent();
    }
  }

  void OnVideoWatchedWithSuccess(int points)
  {
    if (VideoWatchedWithSuccessEvent != null)
    {
      VideoWatchedWithSuccessEvent(points);
    }
  }

  void OnFailWhileWathchingVideo()
  {
    if (FailWhileWathchingVideoEvent != null)
      FailWhileWathchingVideoEvent();
  }

  void OnFailWhileVideoCaching()
  {
    if (FailWhileVideoCachingEvent != null)
      FailWhileVideoCachingEvent();
  }

  void OnSuccessWhileVideoCaching()
  {
    if (SuccessWhileVideoCachingEvent != null)
      SuccessWhileVideoCachingEvent();
  }


  //
  //   IVideoAds
  //

  public PMVideoAvailability Availability { get { return PMVideoAvailability.instant; } }

	private bool isVideoEnable = true;

	public bool IsVideoEnable 
	{ 
		get 
		{
			return isVideoEnable;
		} 

		set 
		{
			isVideoEnable = value;
		} 
	}



	public bool IsVideoAvailable()
	{
		return Vungle.isAdvertAvailable ();
	}

	public void CacheVideo(string variant) 
	{
	}

	public void ShowVideoForCoin(string variant) 
	{
    // An incentivized play sets videoForCoinShowed so that a completed view pays a reward. When no
    // ad is available, failure is reported a frame later instead.
    if (Vungle.isAdvertAvailable ()) {
				isVideoAdCached = false;
				videoForCoinShowed = true;
        if (BRANODEX.Utils.PMLogger.DEBUG) BRANODEX.Utils.PMLogger.Log("SHOW AL VIDEO FOR COIN YEAH");
        var options = new Dictionary<string, object>();
        options["incentivized"] = true;
        Vungle.playAdWithOptions(options);
			} else {
				StartCoroutine(WaitBeforeFailWatching());
			}
	}

	private IEnumerator WaitBeforeFailWatching()
	{
		yield return new WaitForEndOfFrame();
		OnFailWhileWathchingVideo();

	}

  void onAdStartedEvent() {
    Debug.Log("onAdStartedEvent");
  }

  /// <summary>
  /// The reward is only paid if the view completed and a coin video was the one shown. An
  /// incomplete view clears the flag and raises the cancel event instead.
  /// </summary>
  void onAdEndedEvent(AdFinishedEventArgs args) {
    Debug.Log("onAdEndedEvent");

    if (args.IsCompletedView) {
      if (videoForCoinShowed) {
        videoForCoinShowed = false;
        OnVideoWatchedWithSuccess(1);
      }
    } else {
      videoForCoinShowed = false;
      OnVideoWatchingCaneceled();
    }
  }

  void onAdViewedEvent(double watched, double length) {
    Debug.Log("onAdViewedEvent. watched: " + watched + ", length: " + length);
    OnVideoWatchingCaneceled();
  }

  void onCachedAdAvailableEvent(bool cached) {
    Debug.Log("onCachedAdAvailableEvent");
  }

  /****** Event Handling ******/

  void InitEventHandlers() {

    // The SDK's finished event is handled by onAdEndedEvent, and its playable event by
    // onCachedAdAvailableEvent.
    Vungle.onAdStartedEvent += onAdStartedEvent;
    Vungle.onAdFinishedEvent += onAdEndedEvent;

    Vungle.adPlayableEvent += onCachedAdAvailableEvent;

  }

  //***************************************
  //          Video Tracking Events
  //***************************************

  public event AdActionString VideoCachedSuccessfulEvent;
  public event AdActionString VideoCachedFailEvent;
  public event AdActionString VideoClickEvent;
  public event AdActionString VideoDisplayEvent;
  public event AdActionDoubleString GetVideoRequestEvent;


  /// <summary>
  /// Each tracking raiser logs when debugging is on, then passes the provider tag to any
  /// subscribers.
  /// </summary>
  protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG)
    {
      BRANODEX.Utils.PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: " + providerTag);
    }
    if (GetVideoRequestEvent != null)
    {
      GetVideoRequestEvent(providerTag, variant);
    }
  }

  protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG)
    {
      BRANODEX.Utils.PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
    }
    if (VideoCachedSuccessfulEvent != null)
    {
      VideoCachedSuccessfulEvent(providerTag);
    }
  }

  protected virtual void OnVideoCachedFailEvent(string providerTag)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG)
    {
      BRANODEX.Utils.PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
    }
    if (VideoCachedFailEvent != null)
    {
      VideoCachedFailEvent(providerTag);
    }
  }

  protected virtual void OnVideoClickEvent(string providerTag)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG)
    {
      BRANODEX.Utils.PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
    }
    if (VideoClickEvent != null)
    {
      VideoClickEvent(providerTag);
    }
  }

  protected virtual void OnVideoDisplayEvent(string providerTag)
  {
    if (BRANODEX.Utils.PMLogger.DEBUG)
    {
      BRANODEX.Utils.PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
    }
    if (VideoDisplayEvent != null)
    {
      VideoDisplayEvent(providerTag);
    }
  }
}
