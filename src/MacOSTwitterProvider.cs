/*
 * Provides a Twitter provider whose sharing methods do nothing and whose CanUserTweet returns
 * false. Initialize only reparents the object under the given parent and logs, ignoring ids.
 * IsProviderEnable is a plain stored flag that defaults to true.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using PM.Utils;

public class MacOSTwitterProvider : MonoBehaviour, IProvider
{
	private bool isProviderEnable = true;
	
	private void OnFalseBackFromBackground()
	{
		if ( FalseBackFromBackgroundEvent != null )
		{
			FalseBackFromBackgroundEvent();
		}
	}
	
	public event AdAction FalseBackFromBackgroundEvent;
	
	public void Initialize( Transform parent, string[] ids )
	{
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log("Start Twitter Initialization");
		}
		if ( parent != null )
		{
			transform.parent = parent;
		}
		
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log("Finish Twitter Initialization");
		}
	}
	
	#region IProvider implementation
	public bool IsProviderEnable
	{
		set 
		{
			this.isProviderEnable = value;
		}
		get
		{
			return this.isProviderEnable;
		}
	}
	#endregion	
	
	#region ITwitter implementation
	public bool CanUserTweet ()
	{
		return false;
	}
	
	public void Tweet (string status)
	{
		
	}
	
	public void Tweet (string status, string pathToImage)
	{
		
	}
	
	public void Tweet (string status, string pathToImage, string link)
	{
		
	}
	
	public void TweetWithUrlGraphic (string status, string urlToImage, string link)
	{
	}
	#endregion
	
	IEnumerator DownloadResource (string url, string status, string link)
	{
		// The coroutine yields on the WWW request until it completes and then disposes it without
		// reading the downloaded data.
		var www = new WWW(url);
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log("Twitter START DOWNLOAD graphics " + url);
		}
		yield return www;
		www.Dispose();
	}
	
	private string GetResourcesDirectoryPath ()
	{
		// Builds a Twitter folder inside the parent of Application.dataPath and creates it on
		// first use; later calls return the existing path.
		DirectoryInfo di = Directory.GetParent(Application.dataPath);
		string twitterDirPath = di.FullName + "/Twitter";
		if (!Directory.Exists(twitterDirPath))
		{
			Directory.CreateDirectory(twitterDirPath);
		}
		return twitterDirPath;
	}
	}
