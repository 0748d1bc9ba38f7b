using System;
using UnityEngine;

// The colour palette in use: each level starts with its default palette (levelsDefaultColors, indexed by
// level ID) and a brick may switch to another one; OnColorChanged tells the coloured objects.
public class GameColorManager : MonoBehaviour {

    private static GameColorManager instance;

    public static GameColorManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameColorManager)) as GameColorManager;
            }
            return instance;
        }
    }

    public LevelColorsDescription[] levelsDefaultColors = new LevelColorsDescription[0];
    public LevelColorsDescription currentLevelColorsDescription = new LevelColorsDescription();

    public Color highlightTextGUIColor = Color.yellow;
    public Color defaultTextGUIColor = Color.white;

    // A field, not an event, as the other scripts' delegates are.
    public Action OnColorChanged;

    // The exploding ball takes the colour of the brick it lit.
    public Color PlayerColor {
        get { return currentLevelColorsDescription.enabledColor; }
    }

    void Awake() {
        LevelManager.Instance.OnLevelLoadStarts += SetLevelDefaultColors;
        LevelManager.Instance.OnLevelLoadIsDone += SetLevelDefaultColors;
    }

    // Again when the load is done, so the level's own bricks and elements take the palette too.
    void SetLevelDefaultColors(int levelID) {
        ChangeGameColors(levelsDefaultColors[levelID]);
    }

    public void ChangeGameColors(LevelColorsDescription levelColorsDescription) {
        currentLevelColorsDescription = levelColorsDescription;
        if (OnColorChanged != null) {
            OnColorChanged();
        }
    }

    public Color[] GetBgColor() {
        return currentLevelColorsDescription.bgColors;
    }

    public Color GetGradientTopColor() {
        return currentLevelColorsDescription.gradientBg0;
    }

    public Color GetGradientBottomColor() {
        return currentLevelColorsDescription.gradientBg1;
    }

    // The level select passes its list index, not the level ID.
    public Color GetGradientTopColorForLevel(int listIndex) {
        return levelsDefaultColors[LevelManager.Instance.GetLevelIDFromLevelIndex(listIndex)].gradientBg0;
    }

    public Color GetGradientBottomColorForLevel(int listIndex) {
        return levelsDefaultColors[LevelManager.Instance.GetLevelIDFromLevelIndex(listIndex)].gradientBg1;
    }

    public Color DefaultColor() {
        return currentLevelColorsDescription.defaultColor;
    }

    public Color EnabledColor() {
        return currentLevelColorsDescription.enabledColor;
    }

    public Color DisabledColor() {
        return currentLevelColorsDescription.disabledColor;
    }

    public Color GetGUIColor() {
        return currentLevelColorsDescription.guiColor;
    }
}
