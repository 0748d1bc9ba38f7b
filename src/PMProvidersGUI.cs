/*
 * Draws a scrolling panel near the top of the screen, while shown, with one row for each scene
 * object that implements IProvider. The list is gathered only by RefreshGUINow, which
 * ShowProvidersGUI calls. A provider created later appears only after another refresh, and a
 * destroyed one is skipped at draw time. Styles are built inside OnGUI, where GUI.skin is read,
 * and each refresh forces them to be built again.
 */
using System.Collections.Generic;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Tester GUI panel listing the plugin manager's providers, one row each with its on/off switch
/// (a button that toggles IsProviderEnable) and, for a video provider, whether a video is ready.
/// </summary>
public class PMProvidersGUI : MonoBehaviour
{
	/// <summary>
	/// Fractions of the screen height that PMUtils.GetPixelHeight turns into pixels: where the
	/// panel starts, the height of one row and the height of the whole area.
	/// </summary>
	private const float guiStartHeightRatio = .15f;
	private const float rowHeightRatio = .05f;
	private const float listHeightRatio = .5f;

	private Color backgroundColor = new Color(0, .5f, .5f, .9f);

	private bool show = false;
	private bool stylesReady = false;
	private Vector2 scrollPosition;
	private GUIStyle labelStyle;
	private GUIStyle buttonStyle;
	private GUIStyle backgroundStyle;

	private List<MonoBehaviour> providers = new List<MonoBehaviour>();

	public void ShowProvidersGUI() {
		if (PMLogger.DEBUG) PMLogger.Log("ShowProvidersGUI", PMLogLevel.LOW, this);
		RefreshGUINow();
		show = true;
	}

	public void HideProvidersGUI() {
		if (PMLogger.DEBUG) PMLogger.Log("HideProvidersGUI", PMLogLevel.LOW, this);
		show = false;
	}

	/// <summary>
	/// Collects the providers again, sorted by name, and rebuilds the styles for the current
	/// screen size on the next draw.
	/// </summary>
	public void RefreshGUINow() {
		providers.Clear();
		// Providers are found by interface, so only IProvider implementers get a row;
		// FindObjectsOfType returns active objects only.
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>()) {
			if (behaviour is IProvider) {
				providers.Add(behaviour);
			}
		}
		// An ordinal compare by class name keeps the row order the same on every refresh, whatever
		// the culture.
		providers.Sort((a, b) => string.CompareOrdinal(a.GetType().Name, b.GetType().Name));
		stylesReady = false;
	}

	private void PrepareStyles() {
		labelStyle = PMUtils.CreateStyle(GUI.skin.label, Color.white, TextAnchor.MiddleLeft);
		buttonStyle = PMUtils.CreateStyle(GUI.skin.button);
		backgroundStyle = PMUtils.CreateStyle(GUI.skin.box, backgroundColor, Color.white, TextAnchor.MiddleLeft);
		stylesReady = true;
	}

	void OnGUI() {
		if (!show) return;
		if (!stylesReady) PrepareStyles();

		int rowHeight = PMUtils.GetPixelHeight(rowHeightRatio);
		float width = Screen.width;
		GUILayout.BeginArea(new Rect(0, PMUtils.GetPixelHeight(guiStartHeightRatio), width, PMUtils.GetPixelHeight(listHeightRatio)), backgroundStyle);
		GUILayout.Label("PROVIDERS: " + providers.Count, labelStyle, GUILayout.Height(rowHeight));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width));
		GUILayout.BeginVertical();
		foreach (MonoBehaviour provider in providers) {
			// A provider destroyed since the last refresh equals null under Unity's overloaded ==,
			// so its row is dropped without rebuilding the list.
			if (provider == null) continue;
			IProvider switchable = (IProvider)provider;
			string name = provider.GetType().Name;
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(name + ": " + (switchable.IsProviderEnable ? "ON" : "OFF"), buttonStyle,
					GUILayout.Width(width * .6f), GUILayout.Height(rowHeight))) {
				// PluginManager's provider lookups treat a switched-off IProvider as absent, so
				// this button takes it out of ad choices until it is pressed again.
				switchable.IsProviderEnable = !switchable.IsProviderEnable;
			}
			// Only providers that also implement IVideoAds get the readiness label, and
			// IsVideoAvailable is asked again on every OnGUI call.
			IVideoAds video = provider as IVideoAds;
			if (video != null) {
				GUILayout.Label(video.IsVideoAvailable() ? "video ready" : "no video", labelStyle,
					GUILayout.Width(width * .35f), GUILayout.Height(rowHeight));
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
