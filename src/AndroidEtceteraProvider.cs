/*
 * Wraps the EtceteraAndroid plugin's native alerts, prompts, email and SMS composers behind
 * instance methods and re-exposes their results as instance events. Initialize hooks the static
 * EtceteraAndroidManager events to the On* handlers, which forward each result to this component's
 * own events after a null check. The Show methods raise FalseBackFromBackgroundEvent just before a
 * native window opens. The update popup's two fixed buttons are routed to
 * UpdatePopupFinnishedEvent instead of PopupButtonClickEvent.
 */
using UnityEngine;
using System;
using PM.Utils;
using PM.Platform;
using PM.Interfaces;

public class AndroidEtceteraProvider : MonoBehaviour 
{
	public event AdAction FalseBackFromBackgroundEvent;
	/// <summary>
	/// Receives the clicked label for ordinary popups only, because OnPopupClick filters out the
	/// update popup's labels.
	/// </summary>
	public event AdActionString PopupButtonClickEvent;
	public event AdAction PopupCancelledEvent;

	public event AdActionString PromptWithOneFieldFinishedEvent;
	public event AdActionDoubleString PromptWithTwoFieldFinishedEvent;
	public event AdAction PromptCancelledEvent;

	/// <summary>
	/// Fires both when ShowUpdatePopup skips the popup and after either of its buttons is clicked.
	/// </summary>
	public event AdAction UpdatePopupFinnishedEvent;

	void OnFalseBackFromBackground()
	{
		if (FalseBackFromBackgroundEvent != null) FalseBackFromBackgroundEvent();
	}

	public void OnUpdatePopupFinnished()
	{
		if (UpdatePopupFinnishedEvent != null) UpdatePopupFinnishedEvent();
	}

	/// <summary>
	/// "Wait" and "Update Now" are taken as update popup buttons and never reach
	/// PopupButtonClickEvent, so any other popup using these labels is handled the same way.
	/// Example: "Update Now" opens the market details page for the local appId parameter and then
	/// raises UpdatePopupFinnishedEvent; "OK" raises PopupButtonClickEvent("OK").
	/// </summary>
	public void OnPopupClick(string button)
	{
		if ((button == "Wait") || (button == "Update Now"))
		{
			if (button == "Update Now")
			{
				Application.OpenURL("market://details?id=" + PluginManager.GetLocalParameter("appId"));
			}
			OnUpdatePopupFinnished();
		}
		else
		{
			if (PopupButtonClickEvent != null) PopupButtonClickEvent(button);
		}
	}

	public void OnPomptFinished(string text)
	{
		if (PromptWithOneFieldFinishedEvent != null)
			PromptWithOneFieldFinishedEvent(text);
	}

	/// <summary>
	/// Initialize subscribes both overloads by the same name, and the compiler picks each one from
	/// the delegate type of the event it is added to.
	/// </summary>
	public void OnPomptFinished(string text1, string text2)
	{
		if (PromptWithTwoFieldFinishedEvent != null)
			PromptWithTwoFieldFinishedEvent(text1, text2);
	}

	public void OnPomptCancelled()
	{
		if (PromptCancelledEvent != null)
			PromptCancelledEvent();
	}

	/// <summary>
	/// Cancelling the update popup also ends up here, so UpdatePopupFinnishedEvent is not raised in
	/// that case.
	/// </summary>
	public void OnPopupCancelled()
	{
		if (PopupCancelledEvent != null)
			PopupCancelledEvent();
	}

	/// <summary>
	/// Only logs; Initialize does not subscribe it to any manager event.
	/// </summary>
	public void MailComposerFinnished(string text)
	{
		if (PMLogger.DEBUG) PMLogger.Log("MailComposerFinnished with text=" + text);
	}

	/// <summary>
	/// Call once before showing dialogs, since each call adds the handlers again and a second call
	/// would make every result event fire twice. With a null parent the current parent is kept.
	/// </summary>
	public void Initialize(Transform parent)
	{
		if (parent != null)
			transform.parent = parent;

		EtceteraAndroidManager.alertButtonClickedEvent += OnPopupClick;
		EtceteraAndroidManager.promptFinishedWithTextEvent += OnPomptFinished;
		EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += OnPomptFinished;
		EtceteraAndroidManager.promptCancelledEvent += OnPomptCancelled;
		EtceteraAndroidManager.alertCancelledEvent += OnPopupCancelled;
		EtceteraAndroid.initTTS();

		EtceteraAndroid.setAlertDialogTheme(3);
	}

	public void Initialize() { Initialize(null); }

	/// <summary>
	/// Uses the first two labels when two or more are given and ignores the rest, otherwise one
	/// label; an empty array throws IndexOutOfRangeException at buttons[0].
	/// </summary>
	public void ShowPopup(string title, string message, string[] buttons)
	{
		OnFalseBackFromBackground();
		if (buttons.Length >= 2) EtceteraAndroid.showAlert(title, message, buttons[0], buttons[1]);
		else EtceteraAndroid.showAlert(title, message, buttons[0]);
	}

	/// <summary>
	/// Only one or two placeholders are handled; any other count shows nothing and raises no event,
	/// not even FalseBackFromBackgroundEvent. Buttons are fixed to OK and NO.
	/// </summary>
	public void ShowPrompt(string title, string message, string[] placeHolders, bool autocomplete)
	{
		if (placeHolders.Length == 1)
		{
			OnFalseBackFromBackground();
			EtceteraAndroid.showAlertPrompt(title, message, string.Empty, placeHolders[0], "OK", "NO");
		}
		else
			if (placeHolders.Length == 2)
		{
			OnFalseBackFromBackground();
			EtceteraAndroid.showAlertPromptWithTwoFields(title, message, string.Empty, placeHolders[0], string.Empty, placeHolders[1], "OK", "NO");
		}
	}

	public void ShowUpdatePopup(string actualVersion, string updateDescription)
	{
		// The logged value is the local updatePopupOn parameter, while the decision below reads
		// the remote UPDATE_POPUP_ON parameter.
		Debug.Log("[PM] updatePopupOn=" + PluginManager.GetLocalParameter("updatePopupOn"));
		// The popup is shown only when the remote flag upper-cases to "TRUE" and the stored
		// counter is still 0. Example: "true" with counter 0 shows it; "yes", or any call after
		// the counter was set, skips straight to UpdatePopupFinnishedEvent.
		if ((PluginManager.GetRemoteParameter("UPDATE_POPUP_ON").ToUpper() != "TRUE") ||
			(PlayerPrefs.GetInt("updatePopupCounter", 0) > 0))
		{
			if (PMLogger.DEBUG) PMLogger.Log("NOT SHOW UPDATE POPUP with updatePopupOn=" + PluginManager.GetRemoteParameter("UPDATE_POPUP_ON") + " and popup counter=" + PlayerPrefs.GetInt("updatePopupCounter", 0));
			OnUpdatePopupFinnished();
		}
		else
		{
			Debug.Log("[PM] Try To Show UpdatePopup");
			OnFalseBackFromBackground();
			// The counter is stored before showing, so later calls skip the popup whichever button
			// is chosen.
			PlayerPrefs.SetInt("updatePopupCounter", 1);
			// The buttons "Wait" and "Update Now" must match the labels checked in OnPopupClick.
			EtceteraAndroid.showAlert("What's new in " + actualVersion, updateDescription, "Wait", "Update Now");
		}
	}

	/// <summary>
	/// Returns true without checking whether an email app exists.
	/// </summary>
	public bool ShowMailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		OnFalseBackFromBackground();
		if (PMLogger.DEBUG) PMLogger.Log("showMailComposer");
		EtceteraAndroid.showEmailComposer(toAddress, subject, text, isHTML);
		return true;
	}

	/// <summary>
	/// Appends the image as an img tag after two line breaks and forces the HTML flag so the tag is
	/// sent as markup.
	/// </summary>
	public bool ShowMailComposer(string toAddress, string subject, string text, string imageUrl)
	{
		OnFalseBackFromBackground();
		if (PMLogger.DEBUG) PMLogger.Log("showMailComposer");
		EtceteraAndroid.showEmailComposer(toAddress, subject, text + "<br /><br /><img src='" + imageUrl + "' alt='' />", true);
		return true;
	}

	public bool ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string toAddress, string subject, string body, bool isHTML)
	{
		OnFalseBackFromBackground();
		if (PM.Utils.PMLogger.DEBUG) PMLogger.Log("ShowMailComposerWithAttachment: '" + filePathToAttachment + "'", PMLogLevel.LOW, this);
		EtceteraAndroid.showEmailComposer(toAddress, subject, body, isHTML, filePathToAttachment);
		return true;
	}

	/// <summary>
	/// When the plugin reports no SMS composer, returns false without raising
	/// FalseBackFromBackgroundEvent.
	/// </summary>
	public bool ShowSMSComposer(string body)
	{
		if (EtceteraAndroid.isSMSComposerAvailable())
		{
			OnFalseBackFromBackground();
			EtceteraAndroid.showSMSComposer(body);
			return true;
		}

		return false;
	}

	public bool ShowSMSComposer(string[] recipients, string body)
	{
		if (EtceteraAndroid.isSMSComposerAvailable())
		{
			OnFalseBackFromBackground();
			EtceteraAndroid.showSMSComposer(body, recipients);
			return true;
		}

		return false;
	}

	public bool IsSMSAvailable() { return EtceteraAndroid.isSMSComposerAvailable(); }
	/// <summary>
	/// Reports email as available unconditionally, matching the mail methods that return true.
	/// </summary>
	public bool IsEmailAvaileable() { return true; }
}
