using UnityEngine;
using PM.Utils;

/// <summary>
/// Base of the plugin manager's own popups. The popup is shown through PluginManager.ShowPopup;
/// touches are disabled while it is open and the label of the pressed button comes back through
/// ClickButtonEvent.
/// </summary>
public class PMPopup : MonoBehaviour
{
    public event AdActionString ClickButtonEvent;
    public event AdAction DisableAllTouchesEvent;
    public event AdAction EnableAllTouchesEvent;

    private bool waitingForClick;

    public virtual void Initialize(Transform parent) {
        if (parent != null) {
            transform.parent = parent;
        }
    }

    /// <summary>
    /// The shared popup answers every listener, so the answer is taken only while this popup is
    /// open. A second call while one is open is ignored.
    /// </summary>
    protected void StartPMPopup(string title, string text, string[] buttons) {
        if (waitingForClick) {
            if (PMLogger.DEBUG) PMLogger.Log("Popup already open, ignoring: " + title, this);
            return;
        }
        waitingForClick = true;
        if (DisableAllTouchesEvent != null) {
            DisableAllTouchesEvent();
        }
        PluginManager.PopupButtonClickEvent += PopupButtonClicked;
        PluginManager.ShowPopup(title, text, buttons);
    }

    private void PopupButtonClicked(string button) {
        if (!waitingForClick) {
            return;
        }
        waitingForClick = false;
        PluginManager.PopupButtonClickEvent -= PopupButtonClicked;
        if (EnableAllTouchesEvent != null) {
            EnableAllTouchesEvent();
        }
        if (ClickButtonEvent != null) {
            ClickButtonEvent(button);
        }
    }

    protected virtual void OnDestroy() {
        PluginManager.PopupButtonClickEvent -= PopupButtonClicked;
    }
}
