/*
 * Provides a hidden prefs-reset gesture for the settings panel: holding four or more touches for
 * over 3.5 seconds opens a confirmation popup. Confirming deletes all saved prefs and shows a
 * notice for 3 seconds. The component's own enabled flag gates Update. Start disables it, Settings
 * enables it on show and disables it on hide, and showing the popup disables it until the popup
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsDebug : MonoBehaviour 
{

	public GameObject popupObj;
	public GameObject prefsClearedObj;

	bool allowDebug;

	float startCheckTime;

	/// <summary>
	/// Static flag flipped by EnableDisableGUI.
	/// </summary>
	public static bool disableGUI;

	public Text enableDisableGUIButtonText;

	// Use this for initialization
	void Start () 
	{
		allowDebug = true;
			
		popupObj.SetActive(false);
		prefsClearedObj.SetActive(false);
		this.enabled = false;
	}

	public void StartCheckingPrefsClear()
	{
		popupObj.SetActive(false);
		prefsClearedObj.SetActive(false);
		this.enabled = true;
	}

	public void StopCheckingPrefsClear()
	{
		this.enabled = false;
	}

	void Update()
	{
		if (!allowDebug)
		{
			return;
		}



		if (Input.touchCount >= 4)
		{
			// For example, if a fourth finger lands at 10 s, startCheckTime stays at 10 and the
			// popup opens on the first frame after 13.5 s.
			if (startCheckTime + 3.5f < Time.time)
			{
           		ShowPopup();
			}

		}
		else
		{
			startCheckTime = Time.time;
		}
	}

	void ShowPopup()
	{
		if (!allowDebug)
		{
			return;
		}
		this.enabled = false;
		popupObj.SetActive(true);


	}

	void HidePopup()
	{
		if (!allowDebug)
		{
			return;
		}
		this.enabled = true;

		popupObj.SetActive(false);


	}

	public void PopupOk()
	{
		if (!allowDebug)
		{
			return;
		}

		GameDataManager.PlayerPrefsDeleteAll();

		HidePopup();

		prefsClearedObj.SetActive(true);
		Invoke("HidePrefsCleared", 3f);
	}

	void HidePrefsCleared()
	{
		if (!allowDebug)
		{
			return;
		}
		prefsClearedObj.SetActive(false);
	}

	public void PopupNo()
	{
		if (!allowDebug)
		{
			return;
		}
		HidePopup();
	}

	public void EnableDisableGUI()
	{
		disableGUI = !disableGUI;
		if (disableGUI)
		{
			enableDisableGUIButtonText.text = "GUI: off";
		}
		else
		{
			enableDisableGUIButtonText.text = "GUI: on";
		}
	}
}
