using System.Runtime.InteropServices;

#if UNITY_IPHONE
public class PMTrackerBinding
{
	[DllImport("__Internal")]
	extern static void _PMTryOpenUrl(string urlString);

	public static void PMTryOpenUrl(string urlString)
	{
		_PMTryOpenUrl(urlString);
	}
}
#endif
