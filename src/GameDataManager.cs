/*
 * A singleton component that stores game and per-level save data as integer and string entries in
 * ObscuredPrefs, keyed by the names of the PrefsType members. Per-level entries join the member
 * name with a level's prefsSuffix, which comes from LevelManager. Global entries use the member
 * name alone. Each typed getter and setter checks the member against its own switch list and logs
 * an error for any other member. Level helpers build unlock and completion state on these calls. A
 * lazily cached property compares the stored AppVersion with the running version to classify the
 * launch as first, after-update or normal.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

#pragma warning disable 0618

public class GameDataManager : MonoBehaviour {
    /// <summary>
    /// Keys come from each member's name through ToString or string concatenation, never from its
    /// number. Renaming a member changes its key, and values already saved under the old name are
    /// no longer read. The numeric values play no part in the keys.
    /// </summary>
    public enum PrefsType { // used as key prefix. Must be same as variable name!
        //public: (PerLevelPrfefs[levelIndex])
        progress            =       0,          // int
        bestBrickIndex      =       1,          // int
        crowns              =       2,          // int
        levelUnlocked       =       3,          // int
                                            
        //public: (PlayerPrefs)                 
        energyInfinite      =       4,          // int
        currentEnergy       =       5,          // int
        nextEnergyIncreaseTime = 6,             // int
        noAds                 = 7,              // int
        //private:
        temporaryUnlocked     = 8,              // int (PerLevelPrfefs[levelIndex])
        tutorialWasShown      = 9,              // int
        maxCombo              = 10,             // int (PerLevelPrfefs[levelIndex])
        isPerfectCombo        = 11,             // int (PerLevelPrfefs[levelIndex])
        UserTotalGamesPlayed  = 12,             // int
        UserFT_LevelsFinished = 13,             // int
        UserGameWons          = 14,             // int
        UserGameLosts         = 15,             // int
        UserLastGamePlayedDate= 16,             // int
        UserFirstGamePlayedDate=17,             // int
        UserLongestCombo      = 18,             // int
        // AB TESTING
        ABLevelTest           = 19,             // int
        // SERVER SPECIFICITY
        ShowRateMePopupWasShown = 20,           // int
        AppVersion              = 21,           // string
        ABGameDesignTest        = 22,           // int
        FirstLaunchDay          = 23,           // int
        LastRetentionSendDay    = 24,           // int
        SessionNumber           = 25,           // int
        missionsData            = 26,           // string
        lastUsedMissions        = 27,           // string
        playerLevel             = 28,           // int
        nextMissionsChangeTime  = 29,           // int
        diamonds                = 30,           // int
        chestToOpen             = 31,           // int
        exp                     = 32,           // int
        missionChangeIntervalBrickIndex = 33,   // int
    }

    /// <summary>
    /// Cached after the first lookup, so later Instance calls skip the scene search.
    /// </summary>
    private static GameDataManager instance;
    public static GameDataManager Instance {
        // Returns the first GameDataManager found in the scene. If none exists, it creates a
        // GameObject named "GameDataManager" with this component and caches that. Any caller,
        // including the static launch-type property, can therefore create the object as a side
        // effect.
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GameDataManager)) as GameDataManager;
    
                if (instance == null) {
                    GameObject temp = new GameObject("GameDataManager", typeof(GameDataManager));
                    instance = temp.GetComponent<GameDataManager>();
                }
            }
            return instance;
        }
    }
                                        
    private void Start() {
    }

    #region PLAYER PREFS METHODS
       
    /// <summary>
    /// Writes under the key made of the member name plus prefsSuffix. For example, progress with
    /// suffix "4" is stored as "progress4". Only the seven per-level members are accepted. Any
    /// other member is logged as an error and nothing is written.
    /// </summary>
    public void SetIntPerLevelPrefs(PrefsType type, string prefsSuffix, int val) {
        switch (type) {
            case PrefsType.progress:
            case PrefsType.bestBrickIndex:
            case PrefsType.crowns:
            case PrefsType.levelUnlocked:
            case PrefsType.temporaryUnlocked:
            case PrefsType.maxCombo:
            case PrefsType.isPerfectCombo:
            PlayerPrefsSetInt(type + prefsSuffix, val);
            break;
            default:
                Debug.LogError("SetIntPrefs: PrefsType " + type + " missing in switch!");
            break;
        }
    }
    /// <summary>
    /// Reads the key built the same way as in SetIntPerLevelPrefs. defVal is returned only when a
    /// listed member has no stored key. An unlisted member logs an error and returns 0 whatever
    /// defVal is.
    /// </summary>
    public int GetIntPerLevelPrefs(PrefsType type, string prefsSuffix, int defVal = 0) {
        switch (type) {
            case PrefsType.progress:
            case PrefsType.bestBrickIndex:
            case PrefsType.crowns:
            case PrefsType.levelUnlocked:
            case PrefsType.temporaryUnlocked:
            case PrefsType.maxCombo:
            case PrefsType.isPerfectCombo:
            return PlayerPrefsGetInt(type + prefsSuffix, defVal);
            default:
                Debug.LogError("GetIntPrefs: PrefsType " + type + " missing in switch!");
            break;
        }
        return 0;
    }

    // PlayerPrefs
    public static void SetInt(PrefsType type, int val) {
        switch (type) {
            case PrefsType.energyInfinite:
            case PrefsType.currentEnergy:
            case PrefsType.nextEnergyIncreaseTime:
            case PrefsType.noAds:
            case PrefsType.tutorialWasShown:
            case PrefsType.UserTotalGamesPlayed:
            case PrefsType.UserFT_LevelsFinished:
            case PrefsType.UserGameWons:
            case PrefsType.UserGameLosts:
            case PrefsType.UserLastGamePlayedDate:
            case PrefsType.UserFirstGamePlayedDate:
            case PrefsType.UserLongestCombo:
            case PrefsType.ABLevelTest:
            case PrefsType.ShowRateMePopupWasShown:
            case PrefsType.ABGameDesignTest:
            case PrefsType.FirstLaunchDay:
            case PrefsType.LastRetentionSendDay:
            case PrefsType.SessionNumber:
            case PrefsType.playerLevel:
            case PrefsType.nextMissionsChangeTime:
            case PrefsType.diamonds:
            case PrefsType.chestToOpen:
            case PrefsType.exp:
            case PrefsType.missionChangeIntervalBrickIndex:
            PlayerPrefsSetInt(type.ToString(), val);
            break;
            default:
                Debug.LogError("SetInt: PrefsType " + type + " missing in switch!");
            break;
        }
    }
    /// <summary>
    /// Accepts the same members as SetInt, in a different order, and case order has no effect. An
    /// unlisted member logs an error and returns 0, not defVal.
    /// </summary>
    public static int GetInt(PrefsType type, int defVal = 0) {

        switch (type) {
            case PrefsType.energyInfinite:
            case PrefsType.currentEnergy:
            case PrefsType.nextEnergyIncreaseTime:
            case PrefsType.noAds:
            case PrefsType.tutorialWasShown:
            case PrefsType.UserTotalGamesPlayed:
            case PrefsType.UserGameWons:
            case PrefsType.UserGameLosts:
            case PrefsType.UserLastGamePlayedDate:
            case PrefsType.UserFirstGamePlayedDate:
            case PrefsType.UserLongestCombo:
            case PrefsType.ABLevelTest:
            case PrefsType.ShowRateMePopupWasShown:
            case PrefsType.ABGameDesignTest:
            case PrefsType.FirstLaunchDay:
            case PrefsType.LastRetentionSendDay:
            case PrefsType.SessionNumber:
            case PrefsType.playerLevel:
            case PrefsType.nextMissionsChangeTime:
            case PrefsType.diamonds:
            case PrefsType.chestToOpen:
            case PrefsType.exp:
            case PrefsType.missionChangeIntervalBrickIndex:
            case PrefsType.UserFT_LevelsFinished:

            return PlayerPrefsGetInt(type.ToString(), defVal);
            default:
                Debug.LogError("GetInt: PrefsType " + type + " missing in switch!");
            break;
        }
        return 0;
    }
    /// <summary>
    /// Only the three string members are accepted, and each is stored under its bare member name.
    /// </summary>
    public static void SetString(PrefsType type, string val) {

        switch (type) {
            case PrefsType.missionsData:
            case PrefsType.lastUsedMissions:
            case PrefsType.AppVersion:
            PlayerPrefsSetString(type.ToString(), val);
            break;
            default:
                Debug.LogError("SetString: PrefsType " + type + " missing in switch!");
            break;
        }
    }
    /// <summary>
    /// An unlisted member logs an error and returns string.Empty rather than defVal.
    /// </summary>
    public static string GetString(PrefsType type, string defVal = "") {

        switch (type) {
            case PrefsType.missionsData:
            case PrefsType.lastUsedMissions:
            case PrefsType.AppVersion:
            return PlayerPrefsGetString(type.ToString(), defVal);
            default:
                Debug.LogError("GetString: PrefsType " + type + " missing in switch!");
            break;
        }
        return string.Empty;
    }


    // HELPER METHODS FOR SPECIFIC GDM METHODS

    // Level Prefs SPECIFIC HELPER METHODS
    public bool IsLevelUnlocked(int levelID) {
        // A level is unlocked if its index is 0 or 1, or if either its temporary or its permanent
        // unlock flag equals 1. The first two levels by index therefore count as unlocked even
        // with no stored data.
        return LevelManager.Instance.GetLevelIndexFromLevelID(levelID) == 0 || LevelManager.Instance.GetLevelIndexFromLevelID(levelID) == 1 || GetIntPerLevelPrefs(GameDataManager.PrefsType.temporaryUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix) == 1 || GetIntPerLevelPrefs(GameDataManager.PrefsType.levelUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix) == 1;
    }
    public bool IsLevelUnlockedTemporary(int levelID) {
        // Checks only the temporary flag. A permanently unlocked level returns false here unless
        // it is also flagged as temporary.
        return GetIntPerLevelPrefs(GameDataManager.PrefsType.temporaryUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix) == 1;
    }
    public int GetLevelProgress(int levelID) {
        // Returns 0 when nothing has been saved. Values of 100 or more count as completed in
        // GetCompletedLevelsCount and AllLevelsCompleted.
        return GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix);
    }

    public int GetLevelMaxCombo(int levelID) {
        return GetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix);
    }
    public bool IsLevelPerfectCombo(int levelID) {
        return GetIntPerLevelPrefs(GameDataManager.PrefsType.isPerfectCombo, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix) == 1;
    }
    public void TemporaryUnlockLevel(int levelID) {
        // Sets only the temporary flag, which ClearTemporaryUnlocked resets to 0. The permanent
        // levelUnlocked flag is left unchanged.
        SetIntPerLevelPrefs(GameDataManager.PrefsType.temporaryUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix, 1);
    }
    public void ClearTemporaryUnlocked(int levelID) {
        SetIntPerLevelPrefs(GameDataManager.PrefsType.temporaryUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix, 0);
    }
    public void UnlockLevel(int levelID) {
        // There is no matching relock method for this flag. Once set to 1, nothing in this class
        // clears it.
        SetIntPerLevelPrefs(GameDataManager.PrefsType.levelUnlocked, LevelManager.Instance.GetLevelInfoWithID(levelID).prefsSuffix, 1);
    }
    
    /// <summary>
    /// Walks every loop counter from 0 to GetLevelInfoLength - 1 and treats each one as a level ID.
    /// It unlocks each level whose index is at most one past the completed count. For example, with
    /// 3 levels completed, levels at indices 0 through 4 get their permanent flag set. It only ever
    /// sets flags and never clears one.
    /// </summary>
    public void UpdateUnlockedLevels() {
        int completedLevelsCount = GetCompletedLevelsCount();
        for (int i = 0; i < LevelManager.Instance.GetLevelInfoLength; i++) { // update all unlocked levels
            if (LevelManager.Instance.GetLevelIndexFromLevelID(i) <= (completedLevelsCount + 1)) {
                UnlockLevel(i);
            }
        }
    }
    /// <summary>
    /// Counts levels whose stored progress is at least 100. With progress values 100, 40 and 120,
    /// the result is 2.
    /// </summary>
    public int GetCompletedLevelsCount() {
        int val = 0;
        for (int i = 0; i < LevelManager.Instance.GetLevelInfoLength; i++) {
            if (GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.GetLevelInfoWithID(i).prefsSuffix) >= 100) {
                val++;
            }
        }
        return val;
    }
    /// <summary>
    /// Returns false at the first level below 100 progress. With zero levels the loop never runs,
    /// and the result is true.
    /// </summary>
    public bool AllLevelsCompleted () {
        for (int i = 0; i < LevelManager.Instance.GetLevelInfoLength; i++) {
            if (GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.GetLevelInfoWithID(i).prefsSuffix) < 100) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Applies IsLevelUnlocked to each ID, so levels at index 0 or 1 are always counted alongside
    /// flagged ones.
    /// </summary>
    public int GetUnlockedLevelsCount() {
        int val = 0;
        for (int i = 0; i < LevelManager.Instance.GetLevelInfoLength; i++) {
            if (IsLevelUnlocked(i)) {
                val++;
            }
        }
        return val;
    }
    #endregion


    #region Session Info

    /// <summary>
    /// Works out the launch type only while the cached value is notDetermined, so the stored
    /// version is compared once per run. Later calls return the cached result. Assigning
    /// notDetermined to applicationLaunchType makes the next call evaluate again.
    /// </summary>
    public static ApplicationLaunchType GetApplicationLaunchType { get {
            if (applicationLaunchType == ApplicationLaunchType.notDetermined) {
                // A stored version that differs from Application.version, including one never
                // saved, counts as a new version.
                if (GetString(PrefsType.AppVersion) != Application.version) {
                    // new app version. Check if first or update launch:
                    if (Instance.GetIntPerLevelPrefs(PrefsType.progress, "4", -1) == -1) {
                        applicationLaunchType = ApplicationLaunchType.firstLaunch;
                    }
                    else {
                        applicationLaunchType = ApplicationLaunchType.firstLaunchAfterUpdate;
                    }
                    // save new version
                    SetString(PrefsType.AppVersion, Application.version);
                }
                else {
                    applicationLaunchType = ApplicationLaunchType.normalLaunch;
                }
            }
            return applicationLaunchType; 
        } 
    }
    
    #endregion

    #region WRAPPERS AROUND OBSCURED PREFS
    /// <summary>
    /// Clears every ObscuredPrefs entry, not only the keys built from PrefsType.
    /// </summary>
    public static void PlayerPrefsDeleteAll() {
        ObscuredPrefs.DeleteAll();
    }

    /// <summary>
    /// Every write and read in this class goes through these wrappers, so all saved values sit in
    /// ObscuredPrefs rather than being written to PlayerPrefs directly by this code.
    /// </summary>
    public static void PlayerPrefsSetInt(string key, int val) {
        ObscuredPrefs.SetInt(key, val);
    }
    /// <summary>
    /// The second parameter is the default returned when the key is absent, not a value to store.
    /// </summary>
    public static int PlayerPrefsGetInt(string key, int val = 0) {
        return ObscuredPrefs.GetInt(key, val);
    }

    public static void PlayerPrefsSetString(string key, string val) {
        ObscuredPrefs.SetString(key, val);
    }
    public static string PlayerPrefsGetString(string key, string val) {
        return ObscuredPrefs.GetString(key, val);
    }

    #endregion

    /// <summary>
    /// notDetermined is the initial state, and GetApplicationLaunchType replaces it on first
    /// access.
    /// </summary>
    public enum ApplicationLaunchType {
        notDetermined,
        firstLaunch,
        firstLaunchAfterUpdate,
        normalLaunch
    }

    /// <summary>
    /// Public and static, so it is shared by every caller and can be read or reset from outside
    /// without going through the property.
    /// </summary>
    public static ApplicationLaunchType applicationLaunchType = ApplicationLaunchType.notDetermined;
}
