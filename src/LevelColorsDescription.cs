/*
 * Holds one level's colour palette as a serializable class, so Unity can store and edit it as
 * inspector fields. The constructor sets every colour to a default, mostly white, and creates a
 * five-entry bgColors array.
 */
using UnityEngine;

[System.Serializable]	
public class LevelColorsDescription
{
	public string descriptionForDeveloperOnly = string.Empty;

	public Color defaultColor;			
	public Color enabledColor;			
	public Color disabledColor;			

	public Color levelSceneElementMainColor;	

	// bg obstacle colors
	public Color[] bgColors;

	// level scene bg colors
	public Color gradientBg0;
	public Color gradientBg1;

	public Color guiColorPathMarkerText;			
	public Color guiColorPathMarkerBg;

	public Color guiColor;			
	public Color guiHiscoreColor;

	public LevelColorsDescription() 
	{
		defaultColor = Color.white;
		enabledColor = Color.white;
		disabledColor = Color.white;

		levelSceneElementMainColor = Color.white;

		// Five entries, matching bgColor0 to bgColor4 in the enum below.
		bgColors = new Color [] {Color.white, Color.white, Color.white, Color.white, Color.white};

		gradientBg0 = Color.white;
		// By default the background gradient runs from white to black.
		gradientBg1 = Color.black;

		guiColorPathMarkerBg = Color.white;
		guiColorPathMarkerText = Color.black;

		guiColor = Color.white;
		guiHiscoreColor = Color.yellow;
	}

	public enum LevelColorsDescriptionType
	{
		defaultColor,
		enabledColor,
		disabledColor,
		levelSceneElementMainColor,
		bgColor0,
		bgColor1,
		bgColor2,
		bgColor3,
		bgColor4,
		bgImageIndex
	}
}
