/*
 * Show copies PluginManager's local parameters into a sorted dictionary and marks the styles for
 * rebuilding. OnGUI draws nothing until shown, then draws one label row per setting inside a fixed
 * area. Hide only clears the flag, so the copied settings and the scroll position stay until the
 * next Show.
 */
using System.Collections.Generic;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Tester GUI panel showing the plugin manager's local settings, sorted by key, as key and value
/// columns in a scroll view.
/// </summary>
public class PMPlistGUI : MonoBehaviour
{
	private const float guiStartHeightRatio = .15f;
	private const float rowHeightRatio = .04f;
	private const float listHeightRatio = .55f;
	private const float keyColumnWidthRatio = .4f;
	/// <summary>
	/// Together the key and value columns take 95% of the screen width.
	/// </summary>
	private const float valueColumnWidthRatio = .55f;

	private Color backgroundColor = new Color(0, .5f, .5f, .9f);

	private bool show = false;
	private bool stylesReady = false;
	private Vector2 scrollPosition;
	private GUIStyle fieldStyle;
	private GUIStyle backgroundStyle;

	private SortedDictionary<string, string> settings = new SortedDictionary<string, string>();

	/// <summary>
	/// Reads the settings at the moment it is shown; later changes show on the next Show.
	/// </summary>
	public void Show() {
		if (PMLogger.DEBUG) PMLogger.Log("Show", PMLogLevel.LOW, this);
		// The copy orders the rows by key, since the dictionary is sorted.
		settings = new SortedDictionary<string, string>(PluginManager.GetLocalParameters());
		stylesReady = false;
		show = true;
	}

	public void Hide() {
		if (PMLogger.DEBUG) PMLogger.Log("Hide", PMLogLevel.LOW, this);
		show = false;
	}

	private void PrepareStyles() {
		fieldStyle = PMUtils.CreateStyle(GUI.skin.label, Color.white, TextAnchor.MiddleLeft);
		backgroundStyle = PMUtils.CreateStyle(GUI.skin.box, backgroundColor, Color.white, TextAnchor.MiddleLeft);
		stylesReady = true;
	}

	void OnGUI() {
		if (!show) return;
		// The styles are built here rather than in Show because GUI.skin may only be read during
		// OnGUI.
		if (!stylesReady) PrepareStyles();

		int rowHeight = PMUtils.GetPixelHeight(rowHeightRatio);
		float width = Screen.width;
		GUILayout.BeginArea(new Rect(0, PMUtils.GetPixelHeight(guiStartHeightRatio), width, PMUtils.GetPixelHeight(listHeightRatio)), backgroundStyle);
		// Assigning the result back keeps the user's scroll offset from frame to frame; without it
		// the view would snap back to the top.
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width));
		GUILayout.BeginVertical();
		foreach (KeyValuePair<string, string> setting in settings) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(setting.Key, fieldStyle, GUILayout.Width(keyColumnWidthRatio * width), GUILayout.Height(rowHeight));
			GUILayout.Label(setting.Value, fieldStyle, GUILayout.Width(valueColumnWidthRatio * width), GUILayout.Height(rowHeight));
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
