using System;
using System.Collections;
using UnityEngine;
using PM.Utils;
using MelveTia;

public class PMUAProvider : MonoBehaviour, IProvider, IVideoAds, IVideoTracking
{
	#region Events
	public event AdAction FalseBackFromBackgroundEvent ;
	#endregion
	#region Provider
	private string videoPlacement = "videoUnit";

	private void OnFalseBackFromBackground()
	{
		if(FalseBackFromBackgroundEvent != null)
		{
			FalseBackFromBackgroundEvent ();
		}
	}
	// add HUD and background for the video
	public void Initialize(Transform parent, string[] ids)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("UnityAds start init");
		}
		if(parent != null)
		{
			this.transform.parent = parent;
		}
		// use in unity
		if(PluginManager.GetParameter("UnityAdsVideoPlacement") != string.Empty)
		{
			videoPlacement = PluginManager.GetParameter("UnityAdsVideoPlacement");
		}
		
		// use for Native iOS
		PMUABinding.Init(ids[0]);
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("UnityAds end init");
		}
	}
	
	public void Initialize(string[] ids)
	{
		Initialize(null, ids);
	}

	private bool _isProviderEnable = true;
	public bool IsProviderEnable
	{
		get
		{
			return _isProviderEnable;
		}
		set
		{
			_isProviderEnable = value;
		}
	}
	#endregion
	#region Unity Ads state changes
	private enum UnityAdsFinishState
	{
		kUnityAdsFinishStateError = 0,				// Video display failed
		kUnityAdsFinishStateSkipped,             // user exited from the video
		kUnityAdsFinishStateCompleted,              // the video was presented to the user till the end
	}
	
	
	/// <summary>
	/// UAReady, UADidStart, UADidFinnish and UADidClick are public and take one string, which suits
	/// callbacks from native code. Each one reacts only to the configured placement.
	/// </summary>
	public void UAReady(string placement)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UAReady :: " + placement);
		}
		if(placement == videoPlacement)
		{
			OnVideoCachedSuccessfulEvent("UA");
		}
	}
	
	public void UADidError(string message)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UADidError :: " + message);
		}
	}
	
	public void UADidStart(string placement)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UADidError :: " + placement);
		}
		
		if(placement == videoPlacement)
		{
			OnVideoDisplayEvent("UA");
		}
	}
	
	public void UADidFinnish(string message)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UADidFinnish :: " + message);
		}
		// Only a finish for the configured placement that arrives while this provider is showing a
		// video is reported. Any other finish message is logged and ignored, and the showing flag
		// stays unchanged.
		if(isWhileShowingVideo && message.StartsWith(videoPlacement + "_^_"))
		{
			// The message has the form placement_^_state. For "videoUnit_^_2", info[1] is "2",
			// which maps to Completed.
			string[] info = message.Split ("_^_");
			int value = 0;
			// Text that is not a number falls back to 0 and is therefore reported as an error. A
			// number outside 0 to 2 matches no case and raises no event, but it still clears the
			// showing flag.
			if(! int.TryParse(info[1], out value))
			{
				value = 0;
			}
			UnityAdsFinishState finishState = (UnityAdsFinishState)value;
			switch(finishState)
			{
			case UnityAdsFinishState.kUnityAdsFinishStateError:
				OnFailWhileWathchingVideo();
				break;
			case UnityAdsFinishState.kUnityAdsFinishStateSkipped:
				OnVideoWatchingCaneceled();
				break;
			case UnityAdsFinishState.kUnityAdsFinishStateCompleted:
				OnVideoWatchedWithSuccess(1);
				break;
			default:
				break;
			}
			isWhileShowingVideo = false;
		}
	}
	
	/// <summary>
	/// triggered when the placement/video is clicked
	/// </summary>
	/// <param name="placement">Agvc123 [0-9A-Za-z_]{1,16}</param>
	public void UADidClick(string placement)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UADidClick :: " + placement);
		}
		if(placement == videoPlacement)
		{
			OnVideoClickEvent("UA");
		}
	}
	
	/// <summary>
	/// Triggered when the placement state is about to change. 
	/// This happens after the ads backend has responded to
	/// a placement request but before the placement availability 
	/// is actually changed. This gives you the opportunity to 
	/// remove the previous placement if its gone (transition to NO_FILL),
	/// or to setup anything required for the new placement
	/// (transition to READY).
	/// </summary>
	/// <param name="message">placementId_^_oldState_^_newState.</param>
	public void UAPlacementStateChanged(string message)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("PMUAProvider :: UAPlacementStateChanged :: " + message);
		}
	}
	#endregion
	
	#region IVideoTracking implementation
	public event AdActionInt VideoWatchedWithSuccessEvent;

	/// <summary>
	/// Fired when the video fails to play or is not ready to be shown.
	/// </summary>
	public event AdAction FailWhileWathchingVideoEvent;

	/// <summary>
	/// Fired when Video watched but user closed it.
	/// </summary>
	public event AdAction VideoWatchingCaneceledEvent;
	
	private void OnVideoWatchingCaneceled()
	{
		if(this.VideoWatchingCaneceledEvent != null)
		{
			VideoWatchingCaneceledEvent();
		}
	}
	
	private void OnVideoWatchedWithSuccess(int points)
	{
		if(this.VideoWatchedWithSuccessEvent != null)
		{
			this.VideoWatchedWithSuccessEvent(points);
		}
	}
	private void OnFailWhileWathchingVideo()
	{
		if(this.FailWhileWathchingVideoEvent != null)
		{
			this.FailWhileWathchingVideoEvent();
		}
	}
	#endregion
	#region IVideoAds

	public bool IsVideoAvailable()
	{
		return PMUABinding.IsVideoReady(videoPlacement);
	}
	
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
	
	private bool isWhileShowingVideo = false;

	public void CacheVideo(string variant)
	{
	}
	/// <summary>
	/// Shows a rewarded video if one is ready, otherwise reports a failure.
	/// </summary>
	public void ShowVideoForCoin(string variant)
	{
		// A second request made while a video is open is dropped silently, with no failure event.
		if(isWhileShowingVideo)
		{
			return;
		}
		
		if(PMUABinding.IsVideoReady(videoPlacement))
		{
			// These three steps must run before the native show call, because the native side may
			// report start or finish right away. If they ran later, that finish would be ignored
			// while isWhileShowingVideo was still false.
			OnFalseBackFromBackground();
			OnGetVideoRequestEvent("UA", variant);
			isWhileShowingVideo = true;
			PMUABinding.ShowVideo(videoPlacement);	
		}
		else
		{
			// The failure is raised a frame later, not inside this call, so callers that subscribe
			// or update state after ShowVideoForCoin returns still receive it.
			StartCoroutine(WaitBeforeVideoFail());
		}
	}

	public event AdActionString VideoCachedSuccessfulEvent;

	public event AdActionString VideoCachedFailEvent;

	public event AdActionString VideoClickEvent;

	public event AdActionString VideoDisplayEvent;

	public event AdActionDoubleString GetVideoRequestEvent;

	/// <summary>
	/// Always reported as instant, whatever the current readiness.
	/// </summary>
	public PMVideoAvailability Availability
	{
		get
		{
			return PMVideoAvailability.instant;
		}
	}

	protected virtual void OnGetVideoRequestEvent(string providerTag, string variant)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: "+providerTag);
		}
		if(GetVideoRequestEvent != null)
		{
			GetVideoRequestEvent(providerTag, variant);
		}
	}

	protected virtual void OnVideoCachedSuccessfulEvent(string providerTag)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: "+providerTag);
		}
		if(VideoCachedSuccessfulEvent != null)
		{
			VideoCachedSuccessfulEvent(providerTag);
		}
	}

	protected virtual void OnVideoCachedFailEvent(string providerTag)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: "+providerTag);
		}
		if(VideoCachedFailEvent != null)
		{
			VideoCachedFailEvent(providerTag);
		}
	}

	protected virtual void OnVideoClickEvent(string providerTag)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("-----> Reporting OnVideoClickEvent for: "+providerTag);
		}
		if(VideoClickEvent != null)
		{
			VideoClickEvent(providerTag);
		}
	}

	protected virtual void OnVideoDisplayEvent(string providerTag)
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: "+providerTag);
		}
		if(VideoDisplayEvent != null)
		{
			VideoDisplayEvent(providerTag);
		}
	}
	#endregion
	
	private IEnumerator WaitBeforeVideoFail()
	{
		yield return new WaitForEndOfFrame();		// next 'native' event frame
		OnFailWhileWathchingVideo();
	}
}
