/*
 * Turns five cross-promo video callbacks (click, success, close, fail and cancel) into C# events.
 * Each method logs a line when PMLogger.DEBUG is set, then raises its event only if something has
 * subscribed.
 */
using UnityEngine;
using PM.Utils;

public class CrossPromoAdsManager : MonoBehaviour
{
	#region Events
	public event AdAction CrossPromoAdsManagerVideoClickEvent;
	public event AdAction CrossPromoAdsManagerVideoSuccessEvent;
	public event AdAction CrossPromoAdsManagerVideoCloseEvent;
	public event AdAction CrossPromoAdsManagerVideoFailEvent;
	public event AdAction CrossPromoAdsManagerVideoCanceledEvent;

	/// <summary>
	/// The error argument is never read, here or in the other handlers, and subscribers receive no
	/// arguments.
	/// </summary>
	public void VideoClicked(string error)
	{
		if(PMLogger.DEBUG) PMLogger.Log("CrossPromoAdsManager : CrossPromoAds Video Click");

		// Without the null check, raising an event that has no subscribers would throw a
		// NullReferenceException.
		if (CrossPromoAdsManagerVideoClickEvent != null)
			CrossPromoAdsManagerVideoClickEvent();
	}

	public void VideoSuccess(string error)
	{
		if(PMLogger.DEBUG) PMLogger.Log("CrossPromoAdsManager : CrossPromoAds Video Success");

		if (CrossPromoAdsManagerVideoSuccessEvent != null)
			CrossPromoAdsManagerVideoSuccessEvent();
	}

	public void VideoClose(string error)
	{
		if(PMLogger.DEBUG) PMLogger.Log("CrossPromoAdsManager : CrossPromoAds Video Close");
		if (CrossPromoAdsManagerVideoCloseEvent != null)
			CrossPromoAdsManagerVideoCloseEvent();
	}

	public void VideoFail(string error)
	{
		if(PMLogger.DEBUG) PMLogger.Log("CrossPromoAdsManager : CrossPromoAds Video Fail");
		if (CrossPromoAdsManagerVideoFailEvent != null)
			CrossPromoAdsManagerVideoFailEvent();
	}

	public void VideoCanceled(string error)
	{
		if(PMLogger.DEBUG) PMLogger.Log("CrossPromoAdsManager : CrossPromoAds Video Canceled");
		if (CrossPromoAdsManagerVideoCanceledEvent != null)
			CrossPromoAdsManagerVideoCanceledEvent();

	}
	#endregion
}
