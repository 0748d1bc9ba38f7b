/*
 * Acts as an in-app purchase provider that relays purchase, restore, init, touch and background
 * events to subscribers. It records unlocked purchases in PlayerPrefs under a hash of each key.
 * Initialize resets the flags and can reparent the object; while isStandaloneOSX is false,
 * InitInapps and RestoreInapps report failure at once. UnlockInapp and DisableInappUnlocking set
 * the stored flag that IsInappBought reads. OnApplicationPause raises FalseBackFromBackgroundEvent
 * while a purchase or restore is marked in progress.
 */
using UnityEngine;
using PM.Utils;

public class MacOSStoreKitProvider : MonoBehaviour
{
	public void Initialize( Transform parent )
	{
		// isStandaloneOSX is assigned only here and in its initializer, both times false, so
		// InitInapps and RestoreInapps take their failure branches.
		isStandaloneOSX = false;
		if ( parent != null )
		{
			transform.parent = parent;
		}
		purchaseInProgress = false;
	}
	
	public void Initialize()
	{
		Initialize( null );
	}
	public event AdActionString PurchaseSucesfullEvent;
	public event AdActionString PurchaseFailEvent;	
	public event AdAction RestoreInappsSuccessfullEvent;
	public event AdAction RestoreInappsFailEvent;	
	public event AdAction FalseBackFromBackgroundEvent;
	
	public event AdAction InitInappsSuccessfullEvent;
	public event AdAction InitInappsFailEvent;	
	
	public event AdAction DisableAllTouchesEvent;
	public event AdAction EnableAllTouchesEvent;
	
	/// <summary>
	/// Each of these raisers checks its event for null before invoking it, so raising an event with
	/// no subscribers does nothing.
	/// </summary>
	void OnDisableAllTouches()
	{
		if ( DisableAllTouchesEvent != null )
		{
			DisableAllTouchesEvent();
		}
	}
	
	void OnEnableAllTouches()
	{
		if ( EnableAllTouchesEvent != null )
		{
			EnableAllTouchesEvent();
		}
	}

	void OnInitInappsSuccessfull()
	{
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log( "MacOSStoreKitProvider.OnInitInappsSuccessfull" );
		}
		if ( InitInappsSuccessfullEvent != null )
		{
			InitInappsSuccessfullEvent();
		}
	}
	
	void OnInitInappsFail()
	{
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log( "MacOSStoreKitProvider.OnInitInappsFail" );
		}
		if ( InitInappsFailEvent != null )
		{
			InitInappsFailEvent();
		}
	}
	
	void OnFalseBackFromBackground()
	{
		if ( FalseBackFromBackgroundEvent != null )
		{
			FalseBackFromBackgroundEvent();
		}
	}

	#region INAPPS
	private bool purchaseInProgress = false;

	private bool restoreInProgress = false;

	private bool isStandaloneOSX = false;
	
	protected void OnPurchaseSuccessful ( string key )
	{
		if ( PurchaseSucesfullEvent != null )
		{
			PurchaseSucesfullEvent( key );			
		}
	}

	protected void OnPurchaseFail ( string key )
	{
		if ( PurchaseFailEvent != null )
		{
			PurchaseFailEvent( key );			
		}
	}
	
	protected void OnRestoreInappsSuccesssfull()
	{
		if ( RestoreInappsSuccessfullEvent != null )
		{
			RestoreInappsSuccessfullEvent();			
		}
	}
	
	protected void OnRestoreInappsFail ()
	{
		if ( RestoreInappsFailEvent != null )
		{
			RestoreInappsFailEvent();			
		}
	}

	/// <summary>
	/// Failure reports the key mapped to the store id when one exists, and otherwise the raw id
	/// itself, so subscribers still receive a string.
	/// </summary>
	private void PurchaseFail ( string inapp )
	{
		purchaseInProgress = false;
		string key;
		if ( TryGetInappKey( inapp, out key ) )
		{
			OnPurchaseFail( key );
		}
		else
		{
			OnPurchaseFail( inapp );
		}
	}
	
	private void RestoreFail( string info )
	{
		if ( PMLogger.DEBUG )
		{
			PMLogger.Log( "RestoreFail: " + info );
		}
		restoreInProgress = false;
		OnRestoreInappsFail();
	}

	private void RestoreSuccessfull()
	{
		restoreInProgress = false;
		OnRestoreInappsSuccesssfull();
	}
	
	/// <summary>
	/// Only a pause while a purchase or restore is flagged raises the event; resuming is ignored.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			if(purchaseInProgress || restoreInProgress)
			{
				OnFalseBackFromBackground();
			}
		}
	}

	public void InitInapps ( string[] keys )
	{
		if ( !isStandaloneOSX )
		{
			OnInitInappsFail();
			return;
		}
		
		// Keys are resolved to store ids in order. An unmapped key stops the loop without raising
		// any event, and the filled array is only logged.
		string[] inapps = new string[keys.Length];
		for ( int i=0; i<keys.Length; i++ )
		{
			string inapp;
			if ( !TryGetInapp( keys[i], out inapp ) )
			{
				return;
			}
			inapps[i] = inapp;
			if ( PMLogger.DEBUG )
			{
				PMLogger.Log( "MacOSStoreKitProvider.InitInapps[" + i + "]: " + inapps[i] );
			}
		}	
	}

	public void BuyInapp ( string key )
	{
	}

	public bool IsInappBought ( string key )
	{
		// A purchase counts as bought when the int under the key's hash is above zero; a missing
		// entry defaults to 0.
		return PlayerPrefs.GetInt( FastHash.GenerateFastUniqueHash( key ), 0 ) > 0;
	}

	public void RestoreInapps ()
	{
		if ( !isStandaloneOSX )
		{
			RestoreFail( "RestoreInapps NOT IMPLEMENTED in EDITOR" );
			return;
		}		
		restoreInProgress = true;
	}
	#endregion

	#region REVIEW
	

	public void DisplayAppInStore ( string appId )
	{
		// The background event is raised first, and then the store page URL built from appId is
		// opened.
		OnFalseBackFromBackground();
		Application.OpenURL( "https://itunes.apple.com/app/id" + appId );
	}

	/// <summary>
	/// The banner argument is ignored.
	/// </summary>
	public void DisplayAppInStore ( string appId, string banner )
	{
		DisplayAppInStore( appId );
	}

	#endregion

	public void UnlockInapp ( string key )
	{
		if(PluginManager.GetLocalParameter(key) != string.Empty)
		{
			if ( PMLogger.DEBUG )
			{
				PMLogger.Log( "StoreKitProvider Unlock inapp: " + key );
			}
			// The success event fires only on the first unlock; repeating an unlock just logs.
			if ( PlayerPrefs.GetInt( FastHash.GenerateFastUniqueHash( key ), 0 ) == 0 )
			{
				PlayerPrefs.SetInt( FastHash.GenerateFastUniqueHash( key ), 1 );
				OnPurchaseSuccessful( key );
			}
			else
			{
				if ( PMLogger.DEBUG )
				{
					PMLogger.Log( "StoreKitProvider inapp " + key + " is already unlocked" );
				}				
			}		
		}
		else
		{
			if ( PMLogger.DEBUG )
			{
				PMLogger.Log( "StoreKitProvider can't Unlock inapp: " + key );
			}	
		}
	}

	public void DisableInappUnlocking ( string key )
	{
		// Writing 0 makes IsInappBought return false again and lets a later UnlockInapp raise the
		// success event once more.
		PlayerPrefs.SetInt( FastHash.GenerateFastUniqueHash( key ), 0 );
	}

	#region UTILITES

	private bool TryGetInapp ( string key, out string inapp )
	{
		inapp = PluginManager.GetLocalParameter( key );
		// An empty id counts as missing, just like null.
		if( inapp == null || inapp.Length < 1 )
		{
			if( PMLogger.DEBUG )
			{
				PMLogger.Log( "Plugin Manager doesn't have inapp with key = '" + key + "' in file with local parameters, please add this tag to local parameters file" );
			}
			return false;
		}
		return true;
	}
	
	private bool TryGetInappKey ( string inapp, out string key )
	{
		// Does the reverse lookup from store id to key; unlike TryGetInapp, only null counts as
		// missing here.
		key = PluginManager.GetLocalParameterKey( inapp );

		if( key == null )
		{
			if( PMLogger.DEBUG )
			{
				PMLogger.Log( "Plugin Manager doesn't have inapp = '" + inapp + "' in file with local parameters, please add this tag to local parameters file" );
			}
			return false;
		}
		return true;
	}

	#endregion
	
	#region NOT IMPLEMENTED
	public string GetInappPrice( string key, bool getFormattedPrice, out string priceSymbol )
	{
		// Returns empty strings for both the price and the symbol.
		priceSymbol = string.Empty;
		return string.Empty;
	}
	#endregion
}
