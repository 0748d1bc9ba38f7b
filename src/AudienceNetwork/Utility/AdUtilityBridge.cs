using UnityEngine;

namespace AudienceNetwork.Utility
{
	/// <summary>
	/// Provides device and ad sizes to `AdUtility`.
	/// </summary>
	internal class AdUtilityBridge : IAdUtilityBridge
	{
	    /// <summary>
	    /// The singleton instance of the `AdUtilityBridge`.
		/// </summary>
	    public static readonly IAdUtilityBridge Instance = createInstance();

		/// <summary>
		/// Create an instance of AdUtilityBridge based on the platform.
		/// </summary>
		/// <returns>Instance of AdUtilityBridge</returns>
		private static IAdUtilityBridge createInstance()
		{
			// This runs once in the static initializer, so the choice holds for the whole process.
			// Only Android uses the native bridge; other platforms keep the fixed values below.
			if (Application.platform == RuntimePlatform.Android)
			{
				return new AdUtilityBridgeAndroid();
			}

			return new AdUtilityBridge();
		}

		/// <summary>
		/// Returns the width of the device. This is currently only being implemented on Android.
		/// </summary>
		/// <returns>The width.</returns>
		public virtual double deviceWidth()
		{
			return 2208;
		}

		/// <summary>
		/// Returns the height of the device. This is currently only being implemented on Android.
		/// </summary>
		/// <returns>The height.</returns>
		public virtual double deviceHeight()
		{
			return 1242;
		}

		/// <summary>
		/// Returns the width of the ad.
		/// </summary>
		public virtual double width()
		{
			// Half the device width: 2208 / 2 = 1104. Height follows the same rule: 1242 / 2 =
			// 621.
			return 1104;
		}

		/// <summary>
		/// Returns the height of the ad.
		/// </summary>
		public virtual double height()
		{
			return 621;
		}

		/// <summary>
		/// Converts the supplied device size into deciaml value used by the SDK.
		/// ref: https://github.com/facebook/facebook-android-sdk/blob/master/FacebookSdk/src/main/java/com/facebook/ads/internal/util/Density.java
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="deviceSize">Device size.</param>
		public virtual double convert(double deviceSize)
		{
			// Every size maps to the same factor here, whatever is passed in.
			return 2;
		}

		/// <summary>
		/// Prepare the bridge to do other operations.
		/// </summary>
		public virtual void prepare()
		{
		}
	}
}
