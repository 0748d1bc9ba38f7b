/*
 * Draws a string dictionary as a scrollable two-column key/value table with IMGUI. Show copies the
 * dictionary into a sorted copy, records its keys in order, works out pixel sizes from screen
 * fractions and turns drawing on. OnGUI then builds the styles on its first pass and draws the
 * table on every pass until Hide. Sizes stay fixed until RecalculateSizeCoroutine runs; it pauses
 * drawing for three frames, measures again and marks the styles for rebuilding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PM.Utils;

public class PMXmlDisplayGUI : MonoBehaviour
{
    private System.Version version = new System.Version(1, 3);

    /// <summary>
    /// Fractions of the screen height or width. On a screen 1920 pixels tall, the table starts at
    /// 288 and the list is 1420 tall (1420.8, truncated).
    /// </summary>
    private const float guiStartHeightRatio = .15f;
    private const float headerHeightRatio = .04f;
    private const float scrollBarWidthRatio = .06f;
    private const float fieldHeightRatio = .04f;
    private const float listHeightRatio = .74f;
    /// <summary>
    /// The key and value columns together take 90% of the list width.
    /// </summary>
    private const float keyColumnWidthRatio = 0.35f;
    private const float valueColumnWidthRatio = 0.55f;
	private const float opacity = .9f;

    private int guiStartHeight;
    private int headerHeight;
    private int scrollbarWidth;
    private int fieldHeight;
    private int listWidth;
    private int listHeight;

	private Color backgroundColor = new Color(0, .5f, .5f, .9f);


	private bool show = false;
	private bool stylesReady = false;
	/// <summary>
	/// While this is true, OnGUI draws nothing, so the table never appears with half-updated sizes.
	/// </summary>
	private bool recalculating = false;
	private ScreenOrientation screenOrientation;
	private Vector2 scrollPosition;
	private GUIStyle fieldStyle;
	private GUIStyle backgroundStyle;

	private string[] dictKeys;
    private SortedDictionary<string, string> sortedDictionary;

    private string headerKey = "KEY";
    private string headerValue = "VALUE";

	public void Show(Dictionary<string, string> dict) {
        Show(dict, headerKey, headerValue);
    }

    public void Show(Dictionary<string, string> dict, string headerKey, string headerValue) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("Show (v." + version + "). " + headerKey + " - " + headerValue, this);
        }

        int i = 0;
        this.headerKey = headerKey;
        this.headerValue = headerValue;

        // The sorted copy uses the default string comparer. Later changes to the caller's
        // dictionary don't show until Show is called again.
        sortedDictionary = new SortedDictionary<string, string>(dict);
        // Sized from the caller's Count, which matches the copy's count at this point.
        dictKeys = new string[dict.Count];

        foreach(KeyValuePair<string, string> keyVal in sortedDictionary) {
			dictKeys[i++] = keyVal.Key;
		}

		// Sizes are set before show turns true, so the first OnGUI pass already has valid
		// dimensions.
		RecalculateSizeNow();

		show = true;
	}

	public void Hide() {
		if (PMLogger.DEBUG) {
			PMLogger.Log("Hide", PMLogLevel.LOW, this);
		}
		show = false;
		// Clearing this makes the next Show rebuild its styles.
		stylesReady = false;
	}

	private IEnumerator RecalculateSizeCoroutine() {
		//Wait 3 frames so the screen is redrawn before measuring.
		WaitForEndOfFrame wef = new WaitForEndOfFrame();
		recalculating = true;
		// Waits for the end of three frames before measuring.
		for (int i = 0; i < 3; i++) {
			yield return wef;
		}

		RecalculateSizeNow();
		recalculating = false;
		// Styles are rebuilt on the next OnGUI pass.
		stylesReady = false;
	}

	private void RecalculateSizeNow() {
		screenOrientation = Screen.orientation;
		guiStartHeight = PMUtils.GetPixelHeight(guiStartHeightRatio);
		scrollbarWidth = PMUtils.GetPixelWidth(scrollBarWidthRatio);
		headerHeight = PMUtils.GetPixelHeight(headerHeightRatio);
		fieldHeight = PMUtils.GetPixelHeight(fieldHeightRatio);
		listHeight = PMUtils.GetPixelHeight(listHeightRatio);
		listWidth = Screen.width;
	}

	void OnGUI() {
		if (!show || recalculating) return;
		// GUI.skin can be used only inside OnGUI, so the styles are built here rather than in
		// Show.
		if (!stylesReady) PrepareStyles();
		DisplayXmlDict();
	}

	private void PrepareStyles() {
		fieldStyle = PMUtils.CreateStyle(GUI.skin.label, Color.white, TextAnchor.MiddleLeft);
		backgroundStyle = PMUtils.CreateStyle(GUI.skin.box, backgroundColor, Color.white, TextAnchor.MiddleLeft);
		stylesReady = true;
	}
		
	private void DisplayXmlDict() {
		GUILayout.BeginArea(new Rect(0, guiStartHeight, listWidth, listHeight), backgroundStyle);
		GUILayout.BeginHorizontal();
			GUILayout.Label(headerKey, fieldStyle, 
				GUILayout.Width(keyColumnWidthRatio * listWidth), GUILayout.Height(headerHeight));
			GUILayout.Label(headerValue, fieldStyle, 
				GUILayout.Width(valueColumnWidthRatio * listWidth), GUILayout.Height(headerHeight));
        GUILayout.EndHorizontal();

		// This changes the shared skin, so every vertical scrollbar drawn with it later in the
		// frame gets this width too.
		GUI.skin.verticalScrollbar.fixedWidth = scrollbarWidth;
		GUI.skin.verticalScrollbarThumb.fixedWidth = scrollbarWidth;

		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(listWidth),
			GUILayout.MaxHeight(listHeight));

	        GUILayout.BeginVertical();
	        for(int i = 0; i < dictKeys.Length; ++i) {
                GUILayout.BeginHorizontal();
		        string key = dictKeys[i];
                int fixedHeight = fieldHeight;
                // The match ignores case. Any key containing "url" gets double height, for example
                // 76 becomes 152.
                if (key.ToLower().Contains("url")) {
                    fixedHeight *= 2;
                }
                // The edited text that TextField returns is discarded, and each pass redraws the
                // values from the dictionary.
                GUILayout.TextField(key, fieldStyle, 
                    GUILayout.Width(keyColumnWidthRatio * listWidth), GUILayout.Height(fixedHeight));
                GUILayout.TextField(sortedDictionary[key], fieldStyle, 
                    GUILayout.Width(valueColumnWidthRatio * listWidth), GUILayout.Height(fixedHeight));
				GUILayout.EndHorizontal();
	        }
            GUILayout.EndVertical();
		GUILayout.EndScrollView();

		GUILayout.EndArea();
    }
}
