/*
 * HandleLevelInit must run once per level, after the bricks are counted. It takes
 * GameTimer.startStep as the starting depth and derives each marker's brick depth from the count.
 * CheckBrickProgressAtSpawn then handles each newly spawned brick and CheckBrickProgressAtPlayerOn
 * each brick the ball lands on; both share the per-marker depth, shown and passed arrays. Landing
 * only moves playerDepth. The percentage changes only when UpdateCurrentPlayerProgress is called,
 * and SaveProgress stores that value.
 */
using UnityEngine;

// The run's progress: the depth of the ball's brick against the depth of the finish brick, in percent.
// Path markers show each of markersProgress over its brick when that brick spawns, and hide as the ball
// reaches it. SaveProgress keeps the level's bests and opens the levels that a completion unlocks.
public class GameplayProgressController : MonoBehaviour {

    private static GameplayProgressController instance;

    public static GameplayProgressController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameplayProgressController)) as GameplayProgressController;
            }
            return instance;
        }
    }

    /// <summary>
    /// Ranges from 0 to 100, and stays 0 while the level has no bricks.
    /// </summary>
    public float currentProgress;
    // The stored best progress as it was before the last SaveProgress, for the results board.
    public int previousBestProgress;

    // pathMarkers[i] shows markersProgress[i].
    public PathMarker[] pathMarkers = new PathMarker[0];
    public int[] markersProgress = { 25, 50, 75, 100 };

    /// <summary>
    /// Depth of the brick the ball last landed on, starting at GameTimer.startStep.
    /// </summary>
    int playerDepth;
    int[] markerDepth = new int[0];
    bool[] markerShown = new bool[0];
    bool[] markerPassed = new bool[0];

    void Start() {
        LevelManager.Instance.OnLevelUnload += HideMarkers;
    }

    /// <summary>
    /// Entries beyond the shorter array are never shown. HideMarkers still hides every path marker.
    /// </summary>
    int MarkersCount {
        get { return Mathf.Min(pathMarkers.Length, markersProgress.Length); }
    }

    // After SceneLookManager has counted the level's bricks.
    public void HandleLevelInit() {
        int bricksCount = SceneLookManager.Instance.levelBricksCount;
        playerDepth = GameTimer.Instance.startStep;
        UpdateCurrentPlayerProgress();

        markerDepth = new int[MarkersCount];
        markerShown = new bool[MarkersCount];
        markerPassed = new bool[MarkersCount];
        for (int i = 0; i < MarkersCount; i++) {
            // With 37 bricks, 25 gives 9.25, which rounds to 9. The 50 marker gives 18.5, which
            // rounds to the even 18, and 100 gives 37.
            markerDepth[i] = Mathf.RoundToInt(bricksCount * markersProgress[i] / 100f);
            // Markers at or behind the starting depth count as passed, so a run started midway
            // never shows them.
            markerPassed[i] = markerDepth[i] <= playerDepth;
        }
        // Clears markers left on screen by the previous run; each shows again only through
        // CheckBrickProgressAtSpawn.
        HideMarkers();
    }

    void HideMarkers() {
        for (int i = 0; i < pathMarkers.Length; i++) {
            pathMarkers[i].Hide();
        }
    }

    public void CheckBrickProgressAtSpawn(Brick brick) {
        for (int i = 0; i < markerDepth.Length; i++) {
            // On short levels several markers can share a depth and all show on the same brick.
            // With 2 bricks, for example, 50 and 75 give depths 1 and 2.
            if (!markerShown[i] && !markerPassed[i] && brick.arrayDepth == markerDepth[i]) {
                markerShown[i] = true;
                LevelColorsDescription colors = GameColorManager.Instance.currentLevelColorsDescription;
                pathMarkers[i].ChangeColor(colors.guiColorPathMarkerText, colors.guiColorPathMarkerBg, colors.guiHiscoreColor);
                pathMarkers[i].Show(brick, markersProgress[i] + "%");
            }
        }
    }

    public void CheckBrickProgressAtPlayerOn(Brick brick) {
        playerDepth = brick.arrayDepth;
        for (int i = 0; i < markerDepth.Length; i++) {
            // The <= test also passes markers whose depth the ball jumped over. Only shown markers
            // play the hide animation.
            if (!markerPassed[i] && markerDepth[i] <= playerDepth) {
                markerPassed[i] = true;
                if (markerShown[i]) {
                    pathMarkers[i].HideWithAnim();
                }
            }
        }
    }

    public void UpdateCurrentPlayerProgress() {
        int bricksCount = SceneLookManager.Instance.levelBricksCount;
        // For example, depth 9 of 37 bricks gives about 24.3. The clamp caps depths past the count
        // at 100.
        currentProgress = bricksCount > 0 ? Mathf.Clamp(100f * playerDepth / bricksCount, 0f, 100f) : 0f;
    }

    public void HidePathMarkersRenderers() {
        for (int i = 0; i < pathMarkers.Length; i++) {
            pathMarkers[i].HideRenderers();
        }
    }

    public void ShowPathMarkersRenderers() {
        for (int i = 0; i < pathMarkers.Length; i++) {
            pathMarkers[i].ShowRenderers();
        }
    }

    // Keeps each of the level's bests only where this run beat it.
    public void SaveProgress() {
        GameDataManager data = GameDataManager.Instance;
        string prefsSuffix = LevelManager.Instance.currentLevelInfo.prefsSuffix;
        PerfectTimeManager perfectTime = PerfectTimeManager.Instance;

        // The cast truncates, so 24.9 is stored as 24.
        int progress = (int)currentProgress;
        // Read before any write, so the results board compares this run against the old best.
        previousBestProgress = data.GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, prefsSuffix, 0);
        if (progress > previousBestProgress) {
            data.SetIntPerLevelPrefs(GameDataManager.PrefsType.progress, prefsSuffix, progress);
            data.UpdateUnlockedLevels();
        }

        int crowns = perfectTime.CrownsCount;
        if (crowns > data.GetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, prefsSuffix, 0)) {
            data.SetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, prefsSuffix, crowns);
        }

        int maxCombo = perfectTime.currentMaxCombo;
        // Assigned on every save, so a true left from an earlier run is cleared. A tie does not
        // count as best.
        perfectTime.currentComboIsBest = maxCombo > data.GetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, prefsSuffix, 0);
        if (perfectTime.currentComboIsBest) {
            data.SetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, prefsSuffix, maxCombo);
        }

        // Only ever set to 1 here, never cleared.
        if (perfectTime.CurrentComboIsPerfect) {
            data.SetIntPerLevelPrefs(GameDataManager.PrefsType.isPerfectCombo, prefsSuffix, 1);
        }
    }
}
