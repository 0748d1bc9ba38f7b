using UnityEngine;

namespace AudienceNetwork.Utility
{
	/// <summary>
	/// Abstracts utility functions between the Native implementation for Android and others
	/// </summary>
	public class AdUtility
	{
		/// <summary>
		/// Returns the device width.
		/// </summary>
		/// <returns>The width.</returns>
		internal static double width()
		{
			// Forwards to the bridge chosen once for the process. The base bridge returns the ad
			// width, 1104, which is half its deviceWidth of 2208.
			return AdUtilityBridge.Instance.width();
		}

		/// <summary>
		/// Returns the device height.
		/// </summary>
		/// <returns>The height.</returns>
		internal static double height()
		{
			return AdUtilityBridge.Instance.height();
		}

		/// <summary>
		/// Converts the supplied device size into deciaml value used by the SDK.
		/// ref: https://github.com/facebook/facebook-android-sdk/blob/master/FacebookSdk/src/main/java/com/facebook/ads/internal/util/Density.java
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="deviceSize">Device size.</param>
		internal static double convert(double deviceSize)
		{
			// The base bridge ignores deviceSize and always returns 2. Only a platform bridge
			// computes a real factor.
			return AdUtilityBridge.Instance.convert(deviceSize);
		}

		/// <summary>
		/// Prepare the bridge to do other operations.
		/// </summary>
		internal static void prepare()
		{
			AdUtilityBridge.Instance.prepare();
		}
	}
}
