using UnityEngine;

// The game's tunable values from the remote config. Each keeps its default until the plugin manager is ready,
// then takes the remote parameter of the same name where the config has one ("" when it has none).
public static class ParametersFromConfig {

    public static bool SHOW_TEMPORARY_UNLOCK_LEVEL_BY_VIDEO = true;
    public static bool SHOW_ADD_DIAMONDS_BY_VIDEO = true;
    public static bool SHOW_REFILL_BY_VIDEO = true;
    public static bool SHOW_REFILL_BY_DIAMONDS = true;

    // The lives cap: a new player starts with it, and the timer refills up to it.
    public static int GAME_START_ENERGY = 10;
    public static int GAME_ENERGY_INCREASE_INTERVAL_IN_SEC = 600;
    // EnergyManager.AddEnergyBuy5For100Diamonds: 5 lives for 100 diamonds.
    public static int NUMBER_OF_BALLS_REFILL_BY_DIAMONDS = 5;
    public static int PRIZE_FOR_REFILL_WITH_DIAMONDS = 100;
    public static int NUMBER_OF_BALLS_REFILL_BY_VIDEO = 1;
    // Mission skips by video allowed for each set of missions.
    public static int AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER = 1;
    // Time to a new set of missions once the fixed steps of MissionsBoardController (30, 60, 120, 240) are used.
    public static int GAME_NEW_MISSIONS_INTERVAL_IN_MIN = 240;

    static ParametersFromConfig() {
        if (PluginManager.IsPluginManagerReady) {
            ReadRemoteConfig();
        }
        PluginManager.PluginManagerIsReadyEvent += ReadRemoteConfig;
    }

    static void ReadRemoteConfig() {
        SHOW_TEMPORARY_UNLOCK_LEVEL_BY_VIDEO = GetBool("SHOW_TEMPORARY_UNLOCK_LEVEL_BY_VIDEO", SHOW_TEMPORARY_UNLOCK_LEVEL_BY_VIDEO);
        SHOW_ADD_DIAMONDS_BY_VIDEO = GetBool("SHOW_ADD_DIAMONDS_BY_VIDEO", SHOW_ADD_DIAMONDS_BY_VIDEO);
        SHOW_REFILL_BY_VIDEO = GetBool("SHOW_REFILL_BY_VIDEO", SHOW_REFILL_BY_VIDEO);
        SHOW_REFILL_BY_DIAMONDS = GetBool("SHOW_REFILL_BY_DIAMONDS", SHOW_REFILL_BY_DIAMONDS);
        GAME_START_ENERGY = GetInt("GAME_START_ENERGY", GAME_START_ENERGY);
        GAME_ENERGY_INCREASE_INTERVAL_IN_SEC = GetInt("GAME_ENERGY_INCREASE_INTERVAL_IN_SEC", GAME_ENERGY_INCREASE_INTERVAL_IN_SEC);
        NUMBER_OF_BALLS_REFILL_BY_DIAMONDS = GetInt("NUMBER_OF_BALLS_REFILL_BY_DIAMONDS", NUMBER_OF_BALLS_REFILL_BY_DIAMONDS);
        PRIZE_FOR_REFILL_WITH_DIAMONDS = GetInt("PRIZE_FOR_REFILL_WITH_DIAMONDS", PRIZE_FOR_REFILL_WITH_DIAMONDS);
        NUMBER_OF_BALLS_REFILL_BY_VIDEO = GetInt("NUMBER_OF_BALLS_REFILL_BY_VIDEO", NUMBER_OF_BALLS_REFILL_BY_VIDEO);
        AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER = GetInt("AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER", AVAILABLE_MISSION_SKIP_WATCH_AD_COUNTER);
        GAME_NEW_MISSIONS_INTERVAL_IN_MIN = GetInt("GAME_NEW_MISSIONS_INTERVAL_IN_MIN", GAME_NEW_MISSIONS_INTERVAL_IN_MIN);
    }

    static bool GetBool(string key, bool defaultValue) {
        string value = PluginManager.GetRemoteParameter(key).Trim().ToUpper();
        if (value == "TRUE" || value == "1") {
            return true;
        }
        if (value == "FALSE" || value == "0") {
            return false;
        }
        return defaultValue;
    }

    // A missing, malformed or negative number keeps the default.
    static int GetInt(string key, int defaultValue) {
        string text = PluginManager.GetRemoteParameter(key);
        int value;
        if (int.TryParse(text.Trim(), out value) && value >= 0) {
            return value;
        }
        if (text != string.Empty) {
            Debug.LogError("ParametersFromConfig: bad value for " + key + ": " + text);
        }
        return defaultValue;
    }
}
