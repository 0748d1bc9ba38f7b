using UnityEngine;
using System.Runtime.InteropServices;

#if UNITY_IPHONE && !UNITY_EDITOR
public class PMUABinding
{
	[DllImport("__Internal")]
	extern static void _UAInit(string gameId);

	[DllImport("__Internal")]
	extern static bool _UAIsVideoReady(string placement);

	[DllImport("__Internal")]
	extern static void _UAShowVideo(string placement);

	public static void Init(string gameId)
	{
		_UAInit(gameId);
	}

	public static bool IsVideoReady(string placement)
	{
		return _UAIsVideoReady(placement);
	}

	public static void ShowVideo(string placement)
	{
		_UAShowVideo(placement);
	}
}
#elif UNITY_ANDROID && !UNITY_EDITOR
public class PMUABinding
{
	public static void Init(string gameId)
	{
		
	}
	
	public static bool IsVideoReady(string placement)
	{
		return false;
	}
	
	public static void ShowVideo(string placement)
	{
	
	}
}
#else
// mock class for editor compilation
public class PMUABinding
{
	private static void _UAInit(string gameId) {}
	
	private static bool _UAIsVideoReady(string placement) { return false;  }
	
	private static void _UAShowVideo(string placement) { }

	public static void Init(string gameId)
	{
		_UAInit(gameId);
	}
	
	public static bool IsVideoReady(string placement)
	{
		return _UAIsVideoReady(placement);
	}
	
	public static void ShowVideo(string placement)
	{
		_UAShowVideo(placement);
	}
}
#endif
