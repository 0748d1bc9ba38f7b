/*
 * Shows a simple immediate-mode popup with an app icon, fetching the icons from the store lookup
 * service. Initialize starts a coroutine that looks up each app id in turn and records its artwork
 * URL in iconsUrl, or null if the lookup failed. ShowPopup stores the text and buttons, starts
 * loading the icon texture if a URL is known, and sets popupActive. OnGUI then draws the popup
 * until a button is clicked, and reports that button's label through ClickButtonEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PM.Utils;

public class EditorPopupWithIcon : MonoBehaviour, IPopupWithIcon
{
	#region events
    public event AdActionString ClickButtonEvent;
    /// <summary>
    /// The null check skips raising the event when nothing has subscribed, because invoking a null
    /// event would throw a NullReferenceException.
    /// </summary>
    private void OnClickButton(string button)
    {
        if (ClickButtonEvent != null)
        {
            ClickButtonEvent(button);
        }
    }
    #endregion

    public bool IsAppInstalled(string appId)
    {
        return true;
    }

    /// <summary>
    /// Must run before ShowPopup, which reads iconsUrl; the map is recreated here, so a second call
    /// discards earlier lookups.
    /// </summary>
    public void Initialize(Transform parent, string[] apps)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }
        iconsUrl = new Dictionary<string, string>();
        StartCoroutine(DownloadAllIcons(apps));
    }

    private Dictionary<string, string> iconsUrl;
    /// <summary>
    /// Count of icon lookups still running: DownloadAllIcons raises it and TryGetIcon lowers it
    /// when finished.
    /// </summary>
    private int iconSemafor = 0;
    /// <summary>
    /// Icon for the current popup: TryGetIconTex sets it, OnGUI draws it while it is non-null, and
    /// a button click clears it.
    /// </summary>
    private Texture tex;

    public void ShowPopup(string appId, string title, string message, string[] buttons)
    {
        this.title = title;
        this.message = message;
        this.buttons = buttons;

        // An app whose lookup has not finished, failed or found no artwork has no usable entry, so
        // the popup opens without an icon; a found texture may also appear a few frames after the
        // popup.
        if (iconsUrl.ContainsKey(appId) && iconsUrl[appId] != null)
        {
            StartCoroutine(TryGetIconTex(iconsUrl[appId]));
        }

        popupActive = true;
    }

    IEnumerator DownloadAllIcons(string[] apps)
    {
        iconSemafor = 0;
        // Lookups run one at a time: each is started, then the inner loop waits until the counter
        // drops back to zero before moving to the next id.
        for (int i = 0; i != apps.Length; i++)
        {
            iconSemafor++;
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("next appId=" + apps[i] + " with i=" + i);
            }
            StartCoroutine(TryGetIcon(apps[i]));
            while (iconSemafor>0) // HACK: pause executing program is using WWW (problem with unity 5.4 on android)
            {
                // WaitForSeconds counts scaled time and would never finish while timeScale is
                // zero, so in that case it polls once per frame instead.
                if (Time.timeScale <= 0) {
                    yield return new WaitForEndOfFrame();
                } else {
                    yield return new WaitForSeconds(1.0f);
                }
            }
        }
    }

    IEnumerator TryGetIcon(string appId)
    {
        WWW www = new WWW("http://ax.itunes.apple.com/WebObjects/MZStoreServices.woa/wa/wsLookup?id=" + appId);

        if (PMLogger.DEBUG)
            PMLogger.Log("XY Download app info=" + appId);

        yield return www;

        // To fix problem with internet connection
        if (www.isDone && String.IsNullOrEmpty(www.error))
        {
            var content = www.text;
            // The key check avoids the exception Dictionary.Add throws when the same id appears
            // twice in apps.
            if (!iconsUrl.ContainsKey(appId))
            {
                iconsUrl.Add(appId, GetUrlFromAppInfo(content));
            }
        }
        else
        {
            if (!iconsUrl.ContainsKey(appId))
            {
                // A null entry marks a failed lookup; ShowPopup checks for it and skips the icon.
                iconsUrl.Add(appId, null);
            }
            Debug.LogWarning("WARNING problem with connections to get itunes info about app " + appId);
        }

        www.Dispose();
        // Lets DownloadAllIcons start the next lookup; reached after both the success and the
        // failure branch.
        iconSemafor--;
    }

    /// <summary>
    /// Extracts the artworkUrl60 value by plain string search, not JSON parsing: for text
    /// containing artworkUrl60":"abc", ind moves past the key to the a, end finds the next quote,
    /// and abc is returned; without the key the result is null.
    /// </summary>
    string GetUrlFromAppInfo(string appInfo)
    {
        string searchedString = "artworkUrl60\":\"";
        int ind = appInfo.IndexOf(searchedString);
        if (ind == -1)
        {
            return null;
        }

        ind += searchedString.Length;

        int end = appInfo.IndexOf('\"', ind);
        string url = appInfo.Substring(ind, end - ind);
        return url;
    }

    IEnumerator TryGetIconTex(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // To fix problem with internet connection
        if (www.isDone && String.IsNullOrEmpty(www.error))
        {
            tex = www.texture;
        }
        www.Dispose();
    }

    #region GUI stuff

    string title;
    string message;
    string[] buttons;

    bool popupActive = false;

    void OnGUI()
    {
        if (popupActive)
        {
            GUI.Box(new Rect(Screen.width * 0.25f, Screen.height * 0.05f, Screen.width * 0.5f, Screen.height * 0.75f), title);

            GUI.Label(new Rect(Screen.width * 0.3f, Screen.height * 0.35f, Screen.width * 0.4f, Screen.height * 0.10f), message);

            if (tex != null)
                GUI.DrawTexture(new Rect(Screen.width * 0.3f, Screen.height * 0.06f, Screen.width * 0.4f, Screen.height * 0.18f), tex);

            // The buttons share 40% of the screen width starting at 30%; with two buttons the
            // coefficient is 0.2, so they sit at 30% and 50% of the width, each 20% wide.
            float buttonWidthCoeff = 0.4f / buttons.Length;

            for (int i = 0; i != buttons.Length; i++)
            {
                if (GUI.Button(new Rect(Screen.width * (0.3f + i * buttonWidthCoeff), Screen.height * 0.5f, Screen.width * buttonWidthCoeff, Screen.height * 0.10f), buttons[i]))
                {
                    // Dropping the icon here keeps the next popup from showing a stale one before
                    // its own loads.
                    popupActive = false;
                    tex = null;

                    OnClickButton(buttons[i]);
                }
            }
        }
    }
    #endregion
}
