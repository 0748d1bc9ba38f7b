using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One level of the list. levelsInfo is indexed by level ID; indexOnList is the level's place on the
/// level select board. levelName is also the name of the level's scene.
/// </summary>
[Serializable]
public class LevelInfo {
    public string levelName;
    public int indexOnList;
    public string prefsSuffix;
    public int pathLength;
    public int maxCombo;
    public int showBricksAheadCounter = 5;
    public float perfectMarkerYOffset;
    public int strokeIndex;
}

/// <summary>
/// Loads each level as an additive scene beside the main scene, starts and unloads it, and answers the
/// lookups between level IDs, list indexes and names.
/// </summary>
public class LevelManager : MonoBehaviour {

    public static string mainSceneName = "Main";

    private static LevelManager instance;

    public static LevelManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(LevelManager)) as LevelManager;
            }
            return instance;
        }
    }

    public LevelInfo[] levelsInfo = new LevelInfo[0];
    public LevelInfo currentLevelInfo;
    public bool isLevelLoaded;
    // Seconds between a finished load and the start of play; CancelLevelStart stops a pending start.
    public float levelStartDelay = 1f;

    // Fields, not events: other scripts combine them with Delegate.Combine.
    public Action<int> OnLevelLoadStarts;
    public Action<int> OnLevelLoadIsDone;
    public Action<int> OnLevelStarts;
    public Action OnLevelUnload;

    int currentLevelID = -1;
    bool levelStarted;
    Coroutine pendingStart;

    public int GetLevelInfoLength {
        get { return levelsInfo.Length; }
    }

    public int LevelsCount {
        get { return levelsInfo.Length; }
    }

    public LevelInfo GetLevelInfoWithID(int levelID) {
        return levelsInfo[levelID];
    }

    public LevelInfo GetLevelInfoWithIndex(int listIndex) {
        return levelsInfo[GetLevelIDFromLevelIndex(listIndex)];
    }

    public int GetLevelIDFromLevelIndex(int listIndex) {
        for (int i = 0; i < levelsInfo.Length; i++) {
            if (levelsInfo[i].indexOnList == listIndex) {
                return i;
            }
        }
        return -1;
    }

    public int GetLevelIndexFromLevelID(int levelID) {
        return levelsInfo[levelID].indexOnList;
    }

    // Global missions have no level and pass -1.
    public string GetLevelName(int levelID) {
        if (levelID < 0 || levelID >= levelsInfo.Length) {
            return string.Empty;
        }
        return levelsInfo[levelID].levelName;
    }

    public string GetTranslatedLevelName(int levelID) {
        string levelName = GetLevelName(levelID);
        return levelName == string.Empty ? levelName : Translator.GetValidatedString(levelName);
    }

    public int GetLevelIDWithName(string levelName) {
        for (int i = 0; i < levelsInfo.Length; i++) {
            if (levelsInfo[i].levelName == levelName) {
                return i;
            }
        }
        return -1;
    }

    public bool CanShowNextLevelButton() {
        return currentLevelInfo != null && currentLevelInfo.indexOnList < levelsInfo.Length - 1;
    }

    /// <summary>
    /// The play tap on the level select: a locked level does not start, and with no lives left the
    /// energy board opens instead.
    /// </summary>
    public void StartLevelButtonPressed(int levelID) {
        if (levelID < 0 || isLevelLoaded || pendingStart != null) {
            return;
        }
        if (!GameDataManager.Instance.IsLevelUnlocked(levelID)) {
            return;
        }
        if (!EnergyManager.Instance.HasEnergy()) {
            GameManager.Instance.ShowEnergyPanel(true);
            return;
        }
        LoadLevel(levelID, true);
    }

    public void LoadLevel(int levelID) {
        LoadLevel(levelID, false);
    }

    void LoadLevel(int levelID, bool startAfterLoad) {
        currentLevelID = levelID;
        currentLevelInfo = levelsInfo[levelID];
        levelStarted = false;
        pendingStart = StartCoroutine(LoadLevelCor(levelID, startAfterLoad));
    }

    IEnumerator LoadLevelCor(int levelID, bool startAfterLoad) {
        if (OnLevelLoadStarts != null) {
            OnLevelLoadStarts(levelID);
        }
        AsyncOperation loading = SceneManager.LoadSceneAsync(levelsInfo[levelID].levelName, LoadSceneMode.Additive);
        while (!loading.isDone) {
            if (FadePlaneAndLoadingInfoControler.Instance) {
                FadePlaneAndLoadingInfoControler.Instance.ShowProgress(loading.progress);
            }
            yield return null;
        }
        if (FadePlaneAndLoadingInfoControler.Instance) {
            FadePlaneAndLoadingInfoControler.Instance.HideProgress();
        }
        isLevelLoaded = true;
        if (OnLevelLoadIsDone != null) {
            OnLevelLoadIsDone(levelID);
        }
        if (!startAfterLoad) {
            pendingStart = null;
            yield break;
        }
        // HandAnim may open the tutorial board on the load; the start waits until it is closed.
        while (BoardManager.Instance.currentBoard == BoardManager.Board.tutorial) {
            yield return null;
        }
        yield return new WaitForSeconds(levelStartDelay);
        pendingStart = null;
        StartLevelGameplay();
    }

    public void StartLevelGameplay() {
        if (!isLevelLoaded || levelStarted) {
            return;
        }
        levelStarted = true;
        if (OnLevelStarts != null) {
            OnLevelStarts(currentLevelID);
        }
    }

    public void CancelLevelStart() {
        if (pendingStart != null) {
            StopCoroutine(pendingStart);
            pendingStart = null;
        }
    }

    public void UnloadLoadedLevel() {
        CancelLevelStart();
        if (!isLevelLoaded) {
            return;
        }
        isLevelLoaded = false;
        levelStarted = false;
        GameManager.Instance.ClearPauseFlag();
        if (OnLevelUnload != null) {
            OnLevelUnload();
        }
        PlayerMovingTowards.Instance.ResetTrans();
        SceneManager.UnloadSceneAsync(currentLevelInfo.levelName);
    }

    public void ReloadLevel() {
        if (currentLevelID >= 0) {
            LoadLevel(currentLevelID, true);
        }
    }
}
