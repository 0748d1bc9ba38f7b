// Stand-in for Prime31's Etcetera plugin for Android: alerts, prompts and the mail and SMS composers open through
// the device dialogs, and the answers come back through EtceteraAndroidManager's events as on a device.
using System;
using UnityEngine;
using StandIns;

public class EtceteraAndroid
{
    private static int alertDialogTheme;

    /// <summary>
    /// In this stub this only logs a line, whereas the plugin sets up the device's text-to-speech
    /// engine.
    /// </summary>
    public static void initTTS()
    {
        Debug.Log("[etcetera] initTTS");
    }

    /// <summary>
    /// The theme is stored but never applied to any dialog here, unlike the plugin, which uses it
    /// for the alerts it opens.
    /// </summary>
    public static void setAlertDialogTheme(int theme)
    {
        alertDialogTheme = theme;
    }

    public static void showAlert(string title, string message, string positiveButton)
    {
        Alert(title, message, new[] { positiveButton });
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Alert(title, message, new[] { positiveButton, negativeButton });
    }

    private static void Alert(string title, string message, string[] buttons)
    {
        DeviceDialogs.ShowPopup(title, message, buttons, EtceteraAndroidManager.AlertButtonClicked, EtceteraAndroidManager.AlertCancelled);
    }

    public static void showAlertPrompt(string title, string message, string promptHintText, string promptText, string positiveButton, string negativeButton)
    {
        DeviceDialogs.ShowPrompt(title, message, new[] { promptHintText }, positiveButton, negativeButton,
            texts => EtceteraAndroidManager.PromptFinished(texts[0]),
            EtceteraAndroidManager.PromptCancelled, EtceteraAndroidManager.PromptCancelled, new[] { promptText });
    }

    public static void showAlertPromptWithTwoFields(string title, string message, string promptHintTextField1, string promptTextField1,
        string promptHintTextField2, string promptTextField2, string positiveButton, string negativeButton)
    {
        DeviceDialogs.ShowPrompt(title, message, new[] { promptHintTextField1, promptHintTextField2 }, positiveButton, negativeButton,
            texts => EtceteraAndroidManager.TwoFieldPromptFinished(texts[0], texts[1]),
            EtceteraAndroidManager.PromptCancelled, EtceteraAndroidManager.PromptCancelled, new[] { promptTextField1, promptTextField2 });
    }

    // The composers hand the text to another app and report nothing back.
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        showEmailComposer(toAddress, subject, text, isHTML, null);
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
    {
        string attachment = string.IsNullOrEmpty(attachmentFilePath) ? string.Empty : " attachment " + attachmentFilePath;
        DeviceDialogs.ShowPopup("Email to " + toAddress, subject + ": " + text + attachment, new[] { "Send", "Discard" }, null, null);
    }

    /// <summary>
    /// In this stub this is always true, whereas the plugin asks the device whether it can send
    /// SMS.
    /// </summary>
    public static bool isSMSComposerAvailable()
    {
        return true;
    }

    public static void showSMSComposer(string body)
    {
        showSMSComposer(body, new string[0]);
    }

    public static void showSMSComposer(string body, string[] recipients)
    {
        DeviceDialogs.ShowPopup("SMS to " + string.Join(", ", recipients), body, new[] { "Send", "Discard" }, null, null);
    }
}

public class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;
    public static event Action<string> promptFinishedWithTextEvent;
    public static event Action<string, string> twoFieldPromptFinishedWithTextEvent;
    public static event Action promptCancelledEvent;

    internal static void AlertButtonClicked(string button)
    {
        if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
    }

    internal static void AlertCancelled()
    {
        if (alertCancelledEvent != null) alertCancelledEvent();
    }

    internal static void PromptFinished(string text)
    {
        if (promptFinishedWithTextEvent != null) promptFinishedWithTextEvent(text);
    }

    internal static void TwoFieldPromptFinished(string text1, string text2)
    {
        if (twoFieldPromptFinishedWithTextEvent != null) twoFieldPromptFinishedWithTextEvent(text1, text2);
    }

    internal static void PromptCancelled()
    {
        if (promptCancelledEvent != null) promptCancelledEvent();
    }
}
