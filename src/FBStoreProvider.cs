/*
 * Provides an in-app purchase layer that keeps ownership flags in PlayerPrefs, each stored under a
 * hash of the item's key, and reports outcomes through events. InitInapps and RestoreInapps start
 * coroutines that raise their success events at the end of the current frame. PurchaseSuccessfull
 * and PurchaseFail map a store identifier back to its key through PluginManager's local
 * parameters, and report an empty key when no mapping exists. UnlockInapp, DisableInappUnlocking
 * and IsInappBought all read or write that same hashed flag.
 */
using System.Collections;
using PM.PurchaseManager;
using PM.PurchaseManager.Providers;
using PM.Utils;
using UnityEngine;

public class FBStoreProvider : MonoBehaviour
{
	public event AdActionString PurchaseSucesfullEvent;

	public event AdActionString PurchaseFailEvent;

	public event AdAction RestoreInappsSuccessfullEvent;

	public event AdAction FalseBackFromBackgroundEvent;

	public event AdAction InitInappsSuccessfullEvent;

	private void OnInitInappsSuccessfull()
	{
		if (this.InitInappsSuccessfullEvent != null)
		{
			this.InitInappsSuccessfullEvent();
		}
	}

	private void OnFalseBackFromBackground()
	{
		if (this.FalseBackFromBackgroundEvent != null)
		{
			this.FalseBackFromBackgroundEvent();
		}
	}

	protected void OnPurchaseSucesfull(string key)
	{
		if (this.PurchaseSucesfullEvent != null)
		{
			this.PurchaseSucesfullEvent(key);
		}
	}

	protected void OnPurchaseFail(string key)
	{
		if (this.PurchaseFailEvent != null)
		{
			this.PurchaseFailEvent(key);
		}
	}

	protected void OnRestoreInappsSuccesssfull()
	{
		if (this.RestoreInappsSuccessfullEvent != null)
		{
			this.RestoreInappsSuccessfullEvent();
		}
	}

	private void PurchaseSuccessfull(string inapp)
	{
		string key;
		// A success with an unknown identifier still raises the event, but with an empty key and
		// without writing any flag.
		if (this.TryGetInappKey(inapp, out key))
		{
			// The flag goes under the hash of the key, the same slot that IsInappBought and
			// UnlockInapp read.
			PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
			this.OnPurchaseSucesfull(key);
		}
		else
		{
			this.OnPurchaseSucesfull(string.Empty);
		}
	}

	private void PurchaseFail(string inapp)
	{
		if (PMLogger.DEBUG)
		{
			PMLogger.Log("PURCHASE FAIL " + inapp);
		}
		string key;
		if (this.TryGetInappKey(inapp, out key))
		{
			this.OnPurchaseFail(key);
		}
		else
		{
			this.OnPurchaseFail(string.Empty);
		}
		if (PMLogger.DEBUG)
		{
			// When the lookup failed, key is null here, so only the identifier shows in this
			// message.
			PMLogger.Log("PURCHASE FAIL " + inapp + " " + key);
		}
	}

	public void Initialize(Transform parent, FacebookProvider facebook)
	{
		if (parent != null)
		{
			// A null parent leaves the object where it already is in the hierarchy.
			base.transform.parent = parent;
		}
	}

	public void InitInapps(string[] keys)
	{
		// The success event is raised after this call returns, at the end of the frame, and never
		// from inside this call.
		base.StartCoroutine(this.WaitBeforeEndOfInitInapps());
	}

	public void BuyInapp(string key)
	{
	}

	public void UnlockInapp(string key)
	{
		// A key whose local parameter equals the empty string is refused and only logged.
		if (PluginManager.GetLocalParameter(key) != string.Empty)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log("StoreKitProvider Unlock inapp " + key);
			}
			// The success event fires only when the flag goes from 0 to 1, so repeated unlocks of
			// the same key grant nothing more.
			if (PlayerPrefs.GetInt(FastHash.GenerateFastUniqueHash(key), 0) == 0)
			{
				PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
				this.OnPurchaseSucesfull(key);
			}
			else if (PMLogger.DEBUG)
			{
				PMLogger.Log("StoreKitProvider inapp " + key + " is already unlocked");
			}
		}
		else if (PMLogger.DEBUG)
		{
			PMLogger.Log("StoreKitProvider can't Unlock inapp " + key);
		}
	}

	public void DisableInappUnlocking(string key)
	{
		// Clearing the flag makes IsInappBought return false, and a later UnlockInapp raises the
		// success event again.
		PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 0);
	}

	public bool IsInappBought(string key)
	{
		// A key that was never written reads as 0 and reports false.
		return PlayerPrefs.GetInt(FastHash.GenerateFastUniqueHash(key), 0) > 0;
	}

	public void RestoreInapps()
	{
		base.StartCoroutine(this.WaitBeforeRestoreSuccess());
	}

	private bool TryGetInapp(string key, out string inapp)
	{
		// Only a null result counts as missing; an empty string still returns true.
		inapp = PluginManager.GetLocalParameter(key);
		if (inapp == null)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log(string.Concat(new string[]
				{
					"Plugin Manager dont have inapp with key=",
					key,
					" in file with local parameters, please add this tag to local parameters file"
				}));
			}
			return false;
		}
		return true;
	}

	private bool TryGetInappKey(string inapp, out string key)
	{
		// Reverse lookup from a store identifier to the key used for the flags and events.
		key = PluginManager.GetLocalParameterKey(inapp);
		if (key == null)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log(string.Concat(new string[]
				{
					"Plugin Manager dont have inapp =",
					inapp,
					" in file with local parameters, please add this tag to local parameters file"
				}));
			}
			return false;
		}
		return true;
	}

	public string GetInappPrice(string key, bool getFormattedPrice, out string priceSymbol)
	{
		priceSymbol = string.Empty;
		return string.Empty;
	}

	private IEnumerator WaitBeforeEndOfInitInapps()
	{
		// Waits one frame end so listeners get the event outside the caller's stack.
		yield return new WaitForEndOfFrame();
		this.OnInitInappsSuccessfull();
		yield break;
	}

	private IEnumerator WaitBeforeRestoreSuccess()
	{
		yield return new WaitForEndOfFrame();
		this.OnRestoreInappsSuccesssfull();
		yield break;
	}
}
