/*
 * Turns game actions into analytics calls on three providers through static methods, so callers
 * need no instance of this MonoBehaviour. TrackEvent maps an EventType to a hand-built name and
 * passes it to FlurryAndroid.logEvent. The TrackGAEvent overloads and the Log*Event methods pass
 * enum names and values to IOSGameAnalyticsProvider. The AppsFlyer methods send one-time
 * milestones. The only state shared across calls is a set of player prefs flags, read and written
 * through GameDataManager, which stop each milestone from being sent twice.
 */
using App;
using UnityEngine;

#region Events

/// <summary>
/// Holds no fields and every member is static; the nested enums supply the names written into
/// events.
/// </summary>
public class EventManager : MonoBehaviour
{
    #region Methods

    /// <summary>
    /// levelName is used only by the level cases, and progress only by level_pass, where the
    /// default -1 produces no event.
    /// </summary>
    public static void TrackEvent(EventType type, string levelName = "", int progress = -1)
    {
        string eventString = string.Empty;

        switch (type)
        {
            case EventType.main_menu_play:      { eventString = "main_menu_play";                               break; }
            case EventType.main_menu_settings:  { eventString = "main_menu_settings";                           break; }
            // "Forest" gives "level_forest_start", while the default empty name gives
            // "level__start". A null levelName throws at ToLower.
            case EventType.level_start:         { eventString = "level_" + levelName.ToLower() + "_start";      break; }
            // The ranges below round down to a multiple of 10 and cap at 100, so 100 and 250 both
            // become 100 and 99 becomes 90.
            case EventType.level_pass:
            {
                //  Cutting off progress down to 10 
                if      (progress >= 100)                               { progress = 100;                                       }
                else if (progress >= 90 && progress < 100)              { progress = 90;                                        }
                else if (progress >= 80 && progress < 90)               { progress = 80;                                        }
                else if (progress >= 70 && progress < 80)               { progress = 70;                                        }
                else if (progress >= 60 && progress < 70)               { progress = 60;                                        }
                else if (progress >= 50 && progress < 60)               { progress = 50;                                        }
                else if (progress >= 40 && progress < 50)               { progress = 40;                                        }
                else if (progress >= 30 && progress < 40)               { progress = 30;                                        }
                else if (progress >= 20 && progress < 30)               { progress = 20;                                        }
                else if (progress >= 10 && progress < 20)               { progress = 10;                                        }
                // Only progress of 10 or more gets a name. Anything below 10, including the
                // default -1, leaves the string empty. For level "Forest" with progress 47 the
                // name is "level_forest_pass_40".
                if      (progress >= 10)                                { eventString = "level_" + levelName.ToLower() + "_pass_" + progress; }
                break;
            }

            // Funnel names keep the upper-case prefix but lower-case the level, so "Forest" gives
            // "LEVEL_START_FUNNEL_forest".
            case EventType.LEVEL_START_FUNNEL_X:  { eventString = "LEVEL_START_FUNNEL_" + levelName.ToLower(); break; }
            case EventType.LEVEL_WON_FUNNEL_X:    { eventString = "LEVEL_WON_FUNNEL_" + levelName.ToLower();   break; }

            default: break;
        }

        // The string is empty here for level_pass under 10 or for a type with no case, and then
        // nothing is sent.
        if (string.IsNullOrEmpty(eventString))
        {
            return;
        }
        FlurryAndroid.logEvent(eventString);
    }
    
    /// <summary>
    /// Every overload puts the GAEventType member name first in the array, so renaming a member
    /// changes the reported event; the other entries follow the parameter order.
    /// </summary>
    public static void TrackGAEvent(GAEventType type)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString() });
    }

    public static void TrackGAEvent(GAEventType type, string levelName)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString(), levelName });
    }
    
    /// <summary>
    /// bool.ToString gives "True" or "False", and that exact word becomes the second entry.
    /// </summary>
    public static void TrackGAEvent(GAEventType type, bool val)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString(), val.ToString() });
    }

    /// <summary>
    /// The number goes to the provider as a separate value, not as a string inside the array as in
    /// the bool and crowns overloads.
    /// </summary>
    public static void TrackGAEvent(GAEventType type, int val)
    {
        IOSGameAnalyticsProvider.LogEventWithValue(new string[] { type.ToString() }, val);
    }

    /// <summary>
    /// For level "Forest", progress 47 and 2 crowns, the array is the type name, "Forest", "47",
    /// "2". The level name keeps its case here, unlike in TrackEvent.
    /// </summary>
    public static void TrackGAEvent(GAEventType type, string levelName, int progress, int crowns)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString(), levelName, progress.ToString(), crowns.ToString() });
    }

    public static void TrackGAEvent(GAEventType type, string levelName, bool finished)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString(), levelName, finished.ToString() });
    }

    public static void TrackGAEvent(GAEventType type, string levelName, int val)
    {
        IOSGameAnalyticsProvider.LogEventWithValue(new string[] { type.ToString(), levelName }, val);
    }

    /// <summary>
    /// The mission type is sent by its enum member name, followed by the mission value and level ID
    /// as decimal strings.
    /// </summary>
    public static void TrackGAEvent(GAEventType type, MissionsManager.MissionType missionType, int missionValue, int levelID)
    {
        IOSGameAnalyticsProvider.LogEvent(new string[] { type.ToString(), missionType.ToString(), missionValue.ToString(), levelID.ToString() });
    }

    /// <summary>
    /// Progression events use a fixed first tier ("level", "mission" or "level_up"), then an ID
    /// string, and always leave the third tier empty.
    /// </summary>
    public static void LogProgressionEvent(GAProgressionStatus status, int levelID)
    {
        IOSGameAnalyticsProvider.LogProgressionEvent(status, "level", levelID.ToString(), string.Empty);
    }

    public static void LogProgressionMissionEvent(MissionsManager.MissionType missionType, GAProgressionStatus status)
    {
        IOSGameAnalyticsProvider.LogProgressionEvent(status, "mission", missionType.ToString(), string.Empty);
    }

    public static void LogProgressionLevelUpEvent()
    {
        IOSGameAnalyticsProvider.LogProgressionEvent(GAProgressionStatus.Complete, "level_up", string.Empty, string.Empty);
    }

    /// <summary>
    /// The arguments are reordered for the provider: flow type first, then currency name, amount,
    /// item type name and item ID name. The enum member names are the strings that get reported.
    /// </summary>
    public static void LogResourcessEvent(GACurrencyDef currency, GAResourceFlowType flowType, ResourceItemType itemType, ResourceItemID itemID, int amunt)
    {
        IOSGameAnalyticsProvider.LogResourcessEvent(flowType, currency.ToString(), amunt, itemType.ToString(), itemID.ToString());
    }

    public static void LogBusinessEvent()
    {
    }

    public static void SetCustomDimensionMusicSettings(bool musicOn)
    {
    }

    public static void SetCustomDimensionLevelTestAB(int value)
    {
    }

    /// <summary>
    /// Each milestone fires only when the completed count is exactly 1 or 2 at the moment of this
    /// call and its flag is still 0. The flag is set after the send, so later wins skip it. If the
    /// count moves past a value without this method being called, that milestone is never sent.
    /// </summary>
    public static void OnLevelWinLogAppsFlyerEventIfNeeded()
    {
        int completedLevelsCount = GameDataManager.Instance.GetCompletedLevelsCount();

        if (completedLevelsCount == 1 && GameDataManager.PlayerPrefsGetInt("AppsFlyerLogTutorial", 0) == 0)
        {
            // The trace line goes through Debug.LogError only when galmelorDebug is set, and it
            // does not change what is sent.
            if (PluginsBinding.Instance.galmelorDebug) Debug.LogError("[GalmeLor] APPSFLYER: TrackTutorial");
            AppsFlyerProvider.TrackTutorial(true, "one level completed");
            
            GameDataManager.PlayerPrefsSetInt("AppsFlyerLogTutorial", 1);
        }

        if (completedLevelsCount == 2 && GameDataManager.PlayerPrefsGetInt("AppsFlyerLog2Levels", 0) == 0)
        {
            if (PluginsBinding.Instance.galmelorDebug) Debug.LogError("[GalmeLor] APPSFLYER: pm_af_af_2_levels_finished");
            AppsFlyerProvider.LogEvent("pm_af_af_2_levels_finished", "two levels completed");
            
            GameDataManager.PlayerPrefsSetInt("AppsFlyerLog2Levels", 1);
        }
    }
    
    /// <summary>
    /// Checks only its own flag, not the player's level, so the caller decides when level 3 is
    /// reached. After the first call the flag stays 1 and later calls return early.
    /// </summary>
    public static void LogAppsFlyerPlayerLevelEvent()
    {
        if (GameDataManager.PlayerPrefsGetInt("AppsFlyerLogPlayerLevel", 0) != 0)
        {
            return;
        }

        if (PluginsBinding.Instance.galmelorDebug) Debug.LogError("[GalmeLor] APPSFLYER: LogAppsFlyerPlayerLevelEvent");
        AppsFlyerProvider.LogEvent("pm_af_af_player_level_3_achieved", string.Empty);
        
        GameDataManager.PlayerPrefsSetInt("AppsFlyerLogPlayerLevel", 1);
    }

    #endregion

    #region Types
    
    /// <summary>
    /// TrackEvent switches on these members explicitly, so the names it sends come from the
    /// literals there, not from these member names.
    /// </summary>
    public enum EventType
    {
        main_menu_play = 0,
        main_menu_settings,
        level_start,
        level_pass,
        LEVEL_START_FUNNEL_X,
        LEVEL_WON_FUNNEL_X,
    }

    /// <summary>
    /// Member names are sent verbatim through ToString, so spelling and case here are the event
    /// names the provider receives.
    /// </summary>
    public enum GAEventType
    {
        GameLaunch = 0,
        ScrMainMenu_PlayGame,
        ScrMainMenu_SettingsButton,
        ScrMainMenu_EnergyButton,
        ScrMainMenu_ChestButton,
        ScrMainMenu_PlayGameShowEnergy,
        ScrSettings_SMBack,
        ScrSettings_SMMusic,
        ScrSettings_SMSounds,
        ScrSettings_SMHints,
        ScrLevelStart_Start,
        ScrLevelStart_Back,
        ScrLevelStart_Energy,
        ScrLevelStart_Chest,
        LevelCompleted,
        ScrEndGame_Replay,
        ScrEndGame_Back,
        ScrEndGame_Energy,
        ScrEndGame_Chest,
        ScrEndGame_CollectMission,
        ScrEndGame_SkipMission,
        ScrEndGame_openChestAvailable,
        ScrEndGame_openChestTap,
        ScrPause_Menu,
        ScrPause_Restart,
        ScrPause_Resume,
        ScrPause_Chest,
        ScrEnergy_Back,
        ScrEnergy_Video_Tap,
        ScrEnergy_Video_Watched,
        ScrEnergy_Buy_Tap,
        ScrEnergy_Buy_Purchased,
        ScrEnergy_Infinite_Tap,
        ScrEnergy_Infinite_Purchased,
        ScrEnergy_Diamonds_Tap,
        ScrEnergy_Diamonds_Purchased,
        FunnelMicro,
        Crowns,
        Retention,
        Session,
        ScrRateMe_Safe_Yes,
        ScrRateMe_Safe_No,
        ScrRateMe_Unsafe_Yes,
        ScrRateMe_Unsafe_No,
        ScrMissionScreen_SkipMission,
        ScrMissionScreen_CollectMission,
        ScrMissionScreen_OpenChestAvailable,
        ScrMissionScreen_OpenChestTap,
        ScrMissionScreen_BackButton,
        MissionSystem_drawn,
        MissionSystem_done,
        MissionSystem_skip,
        MissionSystem_fail,
        MissionSystem_collect_EndScreen,
        MissionSystem_collect_MissionScreen,
        MissionSystem_collect_WithLevelUp,
    }
    
    /// <summary>
    /// LogResourcessEvent sends these values and ResourceItemID through ToString, so the member
    /// spelling is the reported value.
    /// </summary>
    public enum ResourceItemType
    {
        IAP = 0,
        ADS,
        Recorvery,
        Gameplay,
        Diamonds,
        Energy_Buy,
        mission,
        progression,
        level_up,
    }

    public enum ResourceItemID
    {
        Energy_Pack = 0,
        Watch_Video,
        Wait_Time,
        Lost_Game,
        Energy_Buy,
        mission_complete,
        chest_bonus,
        crown_bonus,
        perfect_bonus,
        in_game_diamond_collect,
        level_up,
    }

    #endregion
}

#endregion
