/*
 * Gathers gameplay, economy and per-level history values from other game singletons and sends them
 * as named events through the static Exponea calls. A shared dictionary of player state is
 * refreshed from those singletons before every event. It is then copied and extended with the
 * event's own keys, and enum member names, turned into strings with ToString, serve as both event
 * names and keys. GameManager start, game-over and win events drive the level_start and level_end
 * events, while other game code calls the public Track and tap methods directly.
 * StartLevelParameters keeps per-level history in player prefs across sessions, and
 * EndLevelParameters counts taps for the current run only, being reset at each level start.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using PM;
using BRANODEX;

/// <summary>
/// Other code reaches this component through Instance; Start wires it to GameManager events, so
/// level events are sent without further calls.
/// </summary>
public class ExponeaManager : MonoBehaviour
{
    #region Private vars
    /// <summary>
    /// Cache for the Instance getter; it stays null until a lookup finds a component in the scene.
    /// </summary>
    private static ExponeaManager instance;
    /// <summary>
    /// State values shared by every event, filled by UpdateGameStateParameters and UpdateGameState
    /// and copied into each event's own dictionary, so per-event keys never land here. It is null
    /// until one of those two methods runs.
    /// </summary>
    private Dictionary<string, object> currentGameStateParameters;
    #endregion

    #region Privar vars. Level Start
    /// <summary>
    /// Holds the current run's start time and start cause; the level history it reports (wins,
    /// losses, attempts, time spent) lives in player prefs, not in this object.
    /// </summary>
    public StartLevelParameters startLevelParameters = new StartLevelParameters();
    #endregion

    #region Privar vars. Level end

    /// <summary>
    /// Tap counters and death cause for the run in progress; HandleOnGameStart resets them after
    /// the level_start event has been sent.
    /// </summary>
    public EndLevelParameters endLevelParameters = new EndLevelParameters();
    #endregion

    #region PublicEnums
    /// <summary>
    /// Member names are sent as the event names, e.g. Event.level_end becomes "level_end".
    /// TrackEvent only builds the level_start, level_end and run_out_of_lives cases; the others go
    /// out only through the dedicated Track methods, which pass the name themselves.
    /// </summary>
    public enum Event
    {
        level_start,
        level_end,
        mission_interaction,
        virtual_payment,
        reward,
        run_out_of_lives,
        ad_watched,
        ad_skipped,
        ad_failed,
        interstitial_shown,
        offer_interaction
    };

    /// <summary>
    /// Names become state keys exactly as spelled, so the mixed casing (gems_balance beside
    /// Unlocked_balls) reaches the receiver unchanged; UpdateGameStateParameters writes every one
    /// of the fourteen members.
    /// </summary>
    public enum GameStateParameters
    {
        gems_balance,
        life_balance,
        user_level,
        xp_balance,
        xp_overall,
        xp_next_level,
        Unlocked_balls,
        Unlocked_hats,
        Last_unlocked_ball,
        Last_unlocked_hat,
        Total_spend_for_balls,
        Total_spend_for_hats,
        current_ball,
        current_hat
    };


    /// <summary>
    /// Its member name is sent as the "type" value of virtual_payment events.
    /// </summary>
    public enum TypeOfResourcesSpend{
        diamonds        
    };

    /// <summary>
    /// Its member name is sent as the "cause" value of virtual_payment events.
    /// </summary>
    public enum CauseOfResourcesSpend{
        energy_board,
        diamond_store,
        ball_store,
        hat_store
    };

    /// <summary>
    /// Its member name is sent as both "name" and "type" of reward events.
    /// </summary>
    public enum RewardName
    {
        diamonds
    };

    /// <summary>
    /// Its member name is sent as the "cause" value of reward events.
    /// </summary>
    public enum RewardCauseType
    {
        level_progression,
        level_crown,
        level_perfect_combo,
        mission_collect,
        chest_open
    };

    /// <summary>
    /// Its member name is sent as the "action_type" value of mission_interaction events.
    /// </summary>
    public enum MissionActionType
    {
        skip,
        receive,
        complete,
        collect,
        fail
    };

    /// <summary>
    /// Its member name is sent as the "source" value of video ad events.
    /// </summary>
    public enum VideoAdSource
    {
        skip_mission,
        get_lives,
        unlock_level,
        add_diamonds
    };
    #endregion
    #region Public methonds
    /// <summary>
    /// Lazily finds the component in the loaded scene and caches it; if none exists it returns null
    /// and searches again on the next access, so callers must handle a null result.
    /// </summary>
    public static ExponeaManager Instance
    {
        get
        {
            if (instance == null)
            {
                // FindObjectOfType scans the scene, so the result is cached in instance and the
                // scan repeats only while nothing has been found.
                instance = FindObjectOfType(typeof(ExponeaManager)) as ExponeaManager;

                if (instance == null)
                    return null;
            }

            return instance;
        }
    }

    /// <summary>
    /// Subscribes the three level handlers and the parameter-refresh event, then pushes an initial
    /// state snapshot before any event is sent. GameManager.Instance and every manager read by
    /// UpdateGameStateParameters must already exist when this runs.
    /// </summary>
    void Start()
    {
        GameManager.Instance.OnGameStart += HandleOnGameStart;
        GameManager.Instance.OnGameOver += HandleOnGameOver;
        GameManager.Instance.OnGameLevelWin += HandleOnGameLevelWin;
        // Lets the Exponea side request a state refresh; the same method then pushes the refreshed
        // dictionary back through Exponea.UpdateExponeaParemeters.
        Exponea.UpdateExpineaParametersEvent += UpdateGameStateParameters;
        UpdateGameStateParameters();
    }

    /// <summary>
    /// Overwrites all fourteen state keys with current values read from the missions, energy and
    /// board managers, then hands the whole dictionary to Exponea.UpdateExponeaParemeters. Every
    /// Track method calls this first, so events carry fresh state, and it also runs whenever
    /// Exponea.UpdateExpineaParametersEvent fires.
    /// </summary>
    private void UpdateGameStateParameters()
    {
        if (currentGameStateParameters == null)
        {
            // Either this method or UpdateGameState may be the first to touch the field, so each
            // creates it on demand.
            currentGameStateParameters = new Dictionary<string, object>();
        }
        // Keys come from ToString on the enum, so GameStateParameters.gems_balance is stored under
        // "gems_balance"; assigning through the indexer replaces an earlier value instead of
        // throwing on a duplicate key.
        currentGameStateParameters[GameStateParameters.gems_balance.ToString()] = MissionsManager.Instance.missionBoardController.Diamonds;
        currentGameStateParameters[GameStateParameters.life_balance.ToString()] = EnergyManager.Instance.CurrentEnergy;
        currentGameStateParameters[GameStateParameters.user_level.ToString()] = MissionsManager.Instance.PlayerLevel;
        currentGameStateParameters[GameStateParameters.xp_balance.ToString()] = MissionsManager.Instance.ExpSinceLastLevelUp;
        currentGameStateParameters[GameStateParameters.xp_next_level.ToString()] = MissionsManager.Instance.ExpToNextLevelUp;
        currentGameStateParameters[GameStateParameters.xp_overall.ToString()] = MissionsManager.Instance.ExperiencePoints;
        // The ball and hat figures are read from BoardManager.Instance.shop, so that shop object
        // must be set whenever any event is tracked.
        currentGameStateParameters[GameStateParameters.Unlocked_balls.ToString()] = BoardManager.Instance.shop.GetUnlockedBallsCount();
        currentGameStateParameters[GameStateParameters.Unlocked_hats.ToString()] = BoardManager.Instance.shop.GetUnlockedHatsCount();
        currentGameStateParameters[GameStateParameters.Last_unlocked_ball.ToString()] = BoardManager.Instance.shop.LastUnlockedBallName();
        currentGameStateParameters[GameStateParameters.Last_unlocked_hat.ToString()] = BoardManager.Instance.shop.LastUnlockedHatName();
        currentGameStateParameters[GameStateParameters.Total_spend_for_balls.ToString()] = BoardManager.Instance.shop.TotalSpendForBalls();
        currentGameStateParameters[GameStateParameters.Total_spend_for_hats.ToString()] = BoardManager.Instance.shop.TotalSpendForHats();
        currentGameStateParameters[GameStateParameters.current_ball.ToString()] = BoardManager.Instance.shop.CurrentBallName();
        currentGameStateParameters[GameStateParameters.current_hat.ToString()] = BoardManager.Instance.shop.CurrentHatName();
        // Uses Debug.LogError, so when galmelorDebug is on these lines appear in the console at
        // error level.
        if (PluginsBinding.Instance.galmelorDebug)
        {
            Debug.LogError("[GalmeLor] HandleUpdateExpineaParametersEvent: currentGameStateParameters.Count = " + currentGameStateParameters.Count + ", Time = " + Time.time);
        }
        // Passes the shared dictionary object itself; the event methods copy it before adding
        // their own keys.
        Exponea.UpdateExponeaParemeters(currentGameStateParameters);
    }
    #endregion

    #region Private methonds
    /// <summary>
    /// OnStartGame records the start time and resets the consecutive-attempt counters on a level or
    /// session change before level_start reads them. The tap counters are cleared only after the
    /// event, which does not report them.
    /// </summary>
    private void HandleOnGameStart()
    {
        startLevelParameters.OnStartGame();
        TrackEvent(Event.level_start);
        endLevelParameters.OnStartGame();
    }

    /// <summary>
    /// OnEndGame first stores this run's time and attempt count, so level_end already includes
    /// them. losses_before is raised only after the event, which is why level_end adds one to
    /// total_fails itself when deathCause is not level_completed. Example: with 2 stored losses the
    /// event reports losses_before 2 and total_fails 3, then the stored value becomes 3.
    /// </summary>
    private void HandleOnGameOver()
    {
        startLevelParameters.OnEndGame();
        TrackEvent(Event.level_end);
        startLevelParameters.losses_before++;
    }

    /// <summary>
    /// Same order as HandleOnGameOver, but for wins: the stored win count is raised after the event
    /// is sent. Which total the event bumps depends on deathCause, not on which handler ran.
    /// </summary>
    private void HandleOnGameLevelWin()
    {
        startLevelParameters.OnEndGame();
        TrackEvent(Event.level_end);
        startLevelParameters.wins_before++;
    }
    #endregion


    #region Update events parameters
    /// <summary>
    /// Writes one state key under the enum member's name, creating the shared dictionary if needed;
    /// it does not call Exponea.UpdateExponeaParemeters itself.
    /// </summary>
    public void UpdateGameState(GameStateParameters parameter, int val)
    {
        if (currentGameStateParameters == null)
        {
            currentGameStateParameters = new Dictionary<string, object>();
        }
        currentGameStateParameters[parameter.ToString()] = val;
    }
    //============Update EndLevel counters (for level ending event)=================
    #region Taps event - End Level
    public void AddBadTapTurn()
    {
        // Each of the twelve Add...Tap methods fixes one quality and obstacle pair for
        // AddTapCounter, so gameplay callers need no reference to the EndLevelParameters enums.
        // Counts accumulate until the next level start resets them.
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.bad, EndLevelParameters.TapObstacle.turn);
    }

    public void AddGoodTapTurn()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.good, EndLevelParameters.TapObstacle.turn);
    }

    public void AddPerfectTapTurn()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.perfect, EndLevelParameters.TapObstacle.turn);
    }
    public void AddBadTapJump()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.bad, EndLevelParameters.TapObstacle.jump);
    }

    public void AddGoodTapJump()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.good, EndLevelParameters.TapObstacle.jump);
    }

    public void AddPerfectTapJump()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.perfect, EndLevelParameters.TapObstacle.jump);
    }
    public void AddBadTapTeleport()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.bad, EndLevelParameters.TapObstacle.teleport);
    }

    public void AddGoodTapTeleport()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.good, EndLevelParameters.TapObstacle.teleport);
    }

    public void AddPerfectTapTeleport()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.perfect, EndLevelParameters.TapObstacle.teleport);
    }

    public void AddBadTapBarrier()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.bad, EndLevelParameters.TapObstacle.barrier);
    }

    public void AddGoodTapBarrier()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.good, EndLevelParameters.TapObstacle.barrier);
    }

    public void AddPerfectTapBarrier()
    {
        endLevelParameters.AddTapCounter(EndLevelParameters.TapQuality.perfect, EndLevelParameters.TapObstacle.barrier);
    }
    #endregion
    #endregion

    #region Events
    /// <summary>
    /// Refreshes state, copies it into a new dictionary and adds keys for the chosen event before
    /// sending. Only level_start, level_end and run_out_of_lives have cases; any other Event value
    /// matches nothing and nothing is sent, so mission, reward, payment and ad events must go
    /// through their own methods.
    /// </summary>
    public void TrackEvent(Event eventType)
    {
        UpdateGameStateParameters();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Copying into a fresh dictionary keeps event-only keys such as level_name out of the
        // shared state; because dict starts empty, Add cannot meet a duplicate key here.
        currentGameStateParameters.ToList().ForEach(x => dict.Add(x.Key, x.Value));
        switch (eventType)
        {
            case Event.level_start:
                {
                    #region Event: level_start
                    // Prefs-backed counts of wins and losses on the current level from runs before
                    // this one.
                    dict[StartLevelParameters.Type.losses_before.ToString()] = startLevelParameters.losses_before;
                    dict[StartLevelParameters.Type.wins_before.ToString()] = startLevelParameters.wins_before;
                    // Sends the enum name; a field never assigned reads as menu, the zero member.
                    dict[StartLevelParameters.Type.start_cause.ToString()] = startLevelParameters.startCause.ToString();
                    dict[StartLevelParameters.Type.level_name.ToString()] = LevelManager.Instance.currentLevelInfo.levelName;
                    // Adds one to indexOnList, so an index of 0 is reported as level_number 1.
                    dict[StartLevelParameters.Type.level_number.ToString()] = LevelManager.Instance.currentLevelInfo.indexOnList + 1;
                    dict[StartLevelParameters.Type.consecutive_attempts.ToString()] = startLevelParameters.consecutive_attempts;
                    dict[StartLevelParameters.Type.consecutive_attempts_session.ToString()] = startLevelParameters.consecutive_attempts_session;
                    // The three highscore values are read from per-level prefs using the level's
                    // prefsSuffix, giving the stored bests at the moment the event is built.
                    dict[StartLevelParameters.Type.highscore_percent.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.highscore_crowns.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.highscore_combo.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.attempts_total.ToString()] = startLevelParameters.attempts_total;
                    // In level_start the totals simply equal wins_before and losses_before;
                    // level_end instead adjusts them by the run's outcome.
                    dict[StartLevelParameters.Type.total_wins.ToString()] = startLevelParameters.wins_before;
                    dict[StartLevelParameters.Type.total_fails.ToString()] = startLevelParameters.losses_before;
                    // level_taps carries the level's maxCombo value, and the turn, jump, teleport
                    // and barrier counts are queried from SceneLookManager for the loaded scene.
                    dict[StartLevelParameters.Type.level_taps.ToString()] = LevelManager.Instance.currentLevelInfo.maxCombo;
                    dict[StartLevelParameters.Type.level_turns.ToString()] = SceneLookManager.Instance.GetTurnsCount();
                    dict[StartLevelParameters.Type.level_jumps.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.jump);
                    dict[StartLevelParameters.Type.level_teleports.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.teleport);
                    dict[StartLevelParameters.Type.level_barriers.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.barrier);
                    dict[StartLevelParameters.Type.time_spent_before.ToString()] = startLevelParameters.time_spent_before;
                    // Sends "temporary" when GameDataManager reports the current level as
                    // temporarily unlocked, otherwise "constant".
                    dict[StartLevelParameters.Type.level_unlocked_method.ToString()] = GameDataManager.Instance.IsLevelUnlockedTemporary(GameManager.Instance.currentLevelID) ? "temporary" : "constant";
                    if (PluginsBinding.Instance.galmelorDebug)
                    {
                        EditorDebugLogEvent(eventType.ToString(), dict);
                    }
                    Exponea.TrackEvent(eventType.ToString(), dict);
                    #endregion
                    break;
                }
            // Repeats the level_start keys except total_wins and total_fails, which are set below
            // by outcome, then adds run results and tap counters. Both handlers call OnEndGame
            // first, so attempts_total and time_spent_before here already count the run that just
            // ended.
            case Event.level_end:
                {
                    #region Event: level_end
                    dict[StartLevelParameters.Type.losses_before.ToString()] = startLevelParameters.losses_before;
                    dict[StartLevelParameters.Type.wins_before.ToString()] = startLevelParameters.wins_before;
                    dict[StartLevelParameters.Type.start_cause.ToString()] = startLevelParameters.startCause.ToString();
                    dict[StartLevelParameters.Type.level_name.ToString()] = LevelManager.Instance.currentLevelInfo.levelName;
                    dict[StartLevelParameters.Type.level_number.ToString()] = LevelManager.Instance.currentLevelInfo.indexOnList + 1;
                    dict[StartLevelParameters.Type.consecutive_attempts.ToString()] = startLevelParameters.consecutive_attempts;
                    dict[StartLevelParameters.Type.consecutive_attempts_session.ToString()] = startLevelParameters.consecutive_attempts_session;
                    dict[StartLevelParameters.Type.highscore_percent.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.progress, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.highscore_crowns.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.crowns, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.highscore_combo.ToString()] = GameDataManager.Instance.GetIntPerLevelPrefs(GameDataManager.PrefsType.maxCombo, LevelManager.Instance.currentLevelInfo.prefsSuffix);
                    dict[StartLevelParameters.Type.attempts_total.ToString()] = startLevelParameters.attempts_total;
                    dict[StartLevelParameters.Type.level_taps.ToString()] = LevelManager.Instance.currentLevelInfo.maxCombo;
                    dict[StartLevelParameters.Type.level_turns.ToString()] = SceneLookManager.Instance.GetTurnsCount();
                    dict[StartLevelParameters.Type.level_jumps.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.jump);
                    dict[StartLevelParameters.Type.level_teleports.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.teleport);
                    dict[StartLevelParameters.Type.level_barriers.ToString()] = SceneLookManager.Instance.GetBricksOfTypeCount(Brick.BehaviourType.barrier);
                    dict[StartLevelParameters.Type.time_spent_before.ToString()] = startLevelParameters.time_spent_before;
                    dict[StartLevelParameters.Type.level_unlocked_method.ToString()] = GameDataManager.Instance.IsLevelUnlockedTemporary(GameManager.Instance.currentLevelID) ? "temporary" : "constant";
                    // Seconds since startTime, rounded to two decimals: a start at 12.3456 and an
                    // end at 57.0 give 44.6544, sent as 44.65. By contrast, time_spent_before is
                    // accumulated in whole seconds.
                    dict[EndLevelParameters.Type.run_duration.ToString()] = Math.Round(Time.time - startLevelParameters.startTime, 2);
                    // levelResult is not reset by EndLevelParameters.OnStartGame, so it carries
                    // whatever value was last assigned to it.
                    dict[EndLevelParameters.Type.level_result.ToString()] = endLevelParameters.levelResult.ToString();
                    // Crowns, progress percent and best combo are read from the live gameplay
                    // singletons at the moment the handler runs.
                    dict[EndLevelParameters.Type.level_result_crowns.ToString()] = PerfectTimeManager.Instance.CrownsCount;
                    dict[EndLevelParameters.Type.level_result_percent.ToString()] = GameplayProgressController.Instance.currentProgress;
                    dict[EndLevelParameters.Type.level_result_best_combo.ToString()] = PerfectTimeManager.Instance.currentMaxCombo;
                    // Counters accumulated by AddTapCounter since the last level start.
                    dict[EndLevelParameters.Type.bad_taps.ToString()] = endLevelParameters.badTaps;
                    dict[EndLevelParameters.Type.bad_turns.ToString()] = endLevelParameters.badTapsTurn;
                    dict[EndLevelParameters.Type.bad_jumps.ToString()] = endLevelParameters.badTapsJump;
                    dict[EndLevelParameters.Type.bad_teleports.ToString()] = endLevelParameters.badTapsTeleport;
                    dict[EndLevelParameters.Type.bad_barriers.ToString()] = endLevelParameters.badTapsBarrier;
                    dict[EndLevelParameters.Type.good_taps.ToString()] = endLevelParameters.goodTaps;
                    dict[EndLevelParameters.Type.good_turns.ToString()] = endLevelParameters.goodTapsTurn;
                    dict[EndLevelParameters.Type.good_jumps.ToString()] = endLevelParameters.goodTapsJump;
                    dict[EndLevelParameters.Type.good_teleports.ToString()] = endLevelParameters.goodTapsTeleport;
                    dict[EndLevelParameters.Type.good_barriers.ToString()] = endLevelParameters.goodTapsBarrier;
                    dict[EndLevelParameters.Type.perfect_taps.ToString()] = endLevelParameters.perfectTaps;
                    dict[EndLevelParameters.Type.perfect_turns.ToString()] = endLevelParameters.perfectTapsTurn;
                    dict[EndLevelParameters.Type.perfect_jumps.ToString()] = endLevelParameters.perfectTapsJump;
                    dict[EndLevelParameters.Type.perfect_teleports.ToString()] = endLevelParameters.perfectTapsTeleport;
                    dict[EndLevelParameters.Type.perfect_barriers.ToString()] = endLevelParameters.perfectTapsBarrier;
                    dict[EndLevelParameters.Type.taps_total.ToString()] = endLevelParameters.tapsTotalCount;
                    dict[EndLevelParameters.Type.turns_total.ToString()] = endLevelParameters.turnsTotalCount;
                    dict[EndLevelParameters.Type.jumps_total.ToString()] = endLevelParameters.jumpsTotalCount;
                    dict[EndLevelParameters.Type.teleports_total.ToString()] = endLevelParameters.teleportsTotalCount;
                    dict[EndLevelParameters.Type.barriers_total.ToString()] = endLevelParameters.barriersTotalCount;
                    // Outcome is decided by deathCause alone. level_completed sends an empty
                    // death_cause and counts this run as a win; any other value, including none,
                    // sends its name and counts a loss. Example: wins_before 4, losses_before 1
                    // and missed_jump give total_wins 4, total_fails 2.
                    if (endLevelParameters.deathCause == EndLevelParameters.DeathCause.level_completed)
                    {
                        dict[EndLevelParameters.Type.death_cause.ToString()] = string.Empty;
                        dict[StartLevelParameters.Type.total_wins.ToString()] = startLevelParameters.wins_before + 1;
                        dict[StartLevelParameters.Type.total_fails.ToString()] = startLevelParameters.losses_before;
                    }
                    else
                    {
                        dict[EndLevelParameters.Type.death_cause.ToString()] = endLevelParameters.deathCause.ToString();
                        dict[StartLevelParameters.Type.total_wins.ToString()] = startLevelParameters.wins_before;
                        dict[StartLevelParameters.Type.total_fails.ToString()] = startLevelParameters.losses_before + 1;
                    }
                    if (PluginsBinding.Instance.galmelorDebug)
                    {
                        EditorDebugLogEvent(eventType.ToString(), dict);
                    }
                    Exponea.TrackEvent(eventType.ToString(), dict);
                    #endregion
                    break;
                }
            // Sends only the refreshed state snapshot, with no extra keys.
            case Event.run_out_of_lives:
                {
                    #region Event: Event.run_out_of_lives
                    if (PluginsBinding.Instance.galmelorDebug)
                    {
                        EditorDebugLogEvent(eventType.ToString(), dict);
                    }
                    Exponea.TrackEvent(eventType.ToString(), dict);
                    #endregion
                    break;
                }
        }
    }

    /// <summary>
    /// Debug logger function
    /// </summary>
    void EditorDebugLogEvent(string eventName, Dictionary<string, object> dict)
    {
        // Keys and Values of the same unmodified Dictionary enumerate in matching order, so index
        // i pairs each key with its value. The text gets one line per pair, such as
        // ["gems_balance"] = 120, each ending in a comma.
        List<string> keyDebugList = new List<string>(dict.Keys);
        List<object> valueDebugList = new List<object>(dict.Values);
        string str = string.Empty;
        for (int i = 0; i < keyDebugList.Count; i++)
        {
            str = str + "\n[ \"" + keyDebugList[i] + "\" ] \t=\t " + valueDebugList[i] + ",";
        }
        // Logged at error level, together with the key count and Time.time.
        if (PluginsBinding.Instance.galmelorDebug)
        {
            Debug.LogError("[GalmeLor] __<< " + eventName + " >>__ Exponea.TrackEvent: dict.Count = " + dict.Count + ", dict = " + str + ", Time = " + Time.time);
        }
    }

    /// <summary>
    /// Sends a mission_interaction event with the refreshed state plus the mission fields.
    /// mission_name must not be null, since Replace is called on it; the other strings are stored
    /// as given.
    /// </summary>
    public void TrackMissionEvent(
        string mission_id,
        string mission_name,
        int mission_value,
        string mission_level,
        int mission_reward,
        MissionActionType action_type
        )
    {
        UpdateGameStateParameters();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        currentGameStateParameters.ToList().ForEach(x => dict.Add(x.Key, x.Value));
        dict["mission_id"] = mission_id;
        // Double quote characters are removed, so a name written as My "Best" Run is sent as My
        // Best Run.
        dict["mission_name"] = mission_name.Replace("\"", string.Empty);
        dict["mission_value"] = mission_value;
        dict["mission_level"] = mission_level;
        dict["mission_reward"] = mission_reward;
        // Carries the member name, such as "collect".
        dict["action_type"] = action_type.ToString();
        if (PluginsBinding.Instance.galmelorDebug)
        {
            EditorDebugLogEvent(Event.mission_interaction.ToString(), dict);
        }
        Exponea.TrackEvent(Event.mission_interaction.ToString(), dict);
    }

    /// <summary>
    /// Sends a reward event; the reward name is written under both "name" and "type", so with
    /// RewardName's one member each key carries "diamonds". The amount stays an int.
    /// </summary>
    public void TrackRewardEvent(
        RewardName name,
        RewardCauseType cause,
        int amount
        )
    {
        UpdateGameStateParameters();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        currentGameStateParameters.ToList().ForEach(x => dict.Add(x.Key, x.Value));
        dict["name"] = name.ToString();
        dict["cause"] = cause.ToString();
        dict["amount"] = amount;
        dict["type"] = name.ToString();
        if (PluginsBinding.Instance.galmelorDebug)
        {
            EditorDebugLogEvent(Event.reward.ToString(), dict);
        }
        Exponea.TrackEvent(Event.reward.ToString(), dict);
    }

    /// <summary>
    /// Sends a virtual_payment event. Unlike the reward event, amount is stored as text, so 150
    /// arrives as "150"; purchasedItem is passed through unchanged.
    /// </summary>
    public void TrackVirtualPaymentEvent(
        string purchasedItem,
        CauseOfResourcesSpend cause,
        int amount,
        TypeOfResourcesSpend type)
    {
        UpdateGameStateParameters();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        currentGameStateParameters.ToList().ForEach(x => dict.Add(x.Key, x.Value));
        dict["purchased_item"] = purchasedItem;
        dict["cause"] = cause.ToString();
        dict["amount"] = amount.ToString();
        dict["type"] = type.ToString();
        if (PluginsBinding.Instance.galmelorDebug)
        {
            EditorDebugLogEvent(Event.virtual_payment.ToString(), dict);
        }
        Exponea.TrackEvent(Event.virtual_payment.ToString(), dict);
    }

    /// <summary>
    /// The caller picks the event name through eventType, for example ad_watched, ad_skipped or
    /// ad_failed. Every call is labeled with ad_type "reward video" whatever the event, and
    /// mission_name and level_name are stored as given.
    /// </summary>
    public void TrackVideoAdEvents(
        Event eventType,
        VideoAdSource source,
        string mission_name,
        string level_name
        )
    {
        UpdateGameStateParameters();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        currentGameStateParameters.ToList().ForEach(x => dict.Add(x.Key, x.Value));
        dict["source"] = source.ToString();
        dict["mission_name"] = mission_name;
        dict["level_name"] = level_name;
        dict["ad_type"] = "reward video";
        if (PluginsBinding.Instance.galmelorDebug)
        {
            EditorDebugLogEvent(eventType.ToString(), dict);
        }
        Exponea.TrackEvent(eventType.ToString(), dict);
    }
    #endregion

    #region Classes
    /// <summary>
    /// Class <c>StartLevelParameters</c> contains parameters for <c>level_start</c>
    /// </summary>
    public class StartLevelParameters
    {
        #region Enums
        /// <summary>
        /// Member name sent as start_cause in both level events.
        /// </summary>
        public enum StartCause
        {
            menu,
            retry
        }

        /// <summary>
        /// Key names for the level history and level layout values, shared by level_start and
        /// level_end.
        /// </summary>
        public enum Type
        {
            losses_before,
            wins_before,
            start_cause,
            level_name,
            level_number,
            consecutive_attempts,
            consecutive_attempts_session,
            highscore_percent,
            highscore_crowns,
            highscore_combo,
            attempts_total,
            total_wins,
            total_fails,
            level_taps,
            level_turns,
            level_jumps,
            level_teleports,
            level_barriers,
            time_spent_before,
            level_unlocked_method,
        }
        #endregion
        #region Private vars
        public StartCause startCause;
        /// <summary>
        /// Time.time captured by OnStartGame; OnEndGame and level_end measure the run from it. It
        /// is not persisted, so it has meaning only within one app run.
        /// </summary>
        public float startTime;
        #endregion

        #region PlayerPrefs functions
        /// <summary>
        /// Loss count per level, kept in player prefs under "levelFailCount" plus the level ID,
        /// e.g. "levelFailCount7" for level 7. The key is built from
        /// GameManager.Instance.currentLevelID on each access, so reads and increments apply to
        /// whichever level is current at that moment.
        /// </summary>
        public int losses_before
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("levelFailCount" + GameManager.Instance.currentLevelID);
            }
            set
            {
                GameDataManager.PlayerPrefsSetInt("levelFailCount" + GameManager.Instance.currentLevelID, value);
            }
        }
        /// <summary>
        /// Win count per level, stored the same way under "levelWinCount" plus the level ID; the
        /// handlers raise it after level_end has been sent.
        /// </summary>
        public int wins_before
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("levelWinCount" + GameManager.Instance.currentLevelID);
            }
            set
            {
                GameDataManager.PlayerPrefsSetInt("levelWinCount" + GameManager.Instance.currentLevelID, value);
            }
        }
        #endregion

        #region Public methonds
        /// <summary>
        /// Marks the start of a run and maintains two streak counters in prefs. A level other than
        /// the stored one resets consecutive_attempts and becomes the stored level; a level change
        /// or a new session number resets consecutive_attempts_session. Example: last stored level
        /// 3 in session 5, then starting level 3 in session 6 keeps consecutive_attempts and zeroes
        /// only the session count.
        /// </summary>
        public void OnStartGame()
        {
            startTime = Time.time;

            // The -1 defaults make a first-ever start look like a change of level and session, so
            // both counters begin at 0.
            int lastAttemptLevelID = GameDataManager.PlayerPrefsGetInt("lastAttemptLevelID", -1);
            int lastAttemptSessionNr = GameDataManager.PlayerPrefsGetInt("lastAttemptSessionNr", -1);
            int currentSessionNr = Exponea.GetSessionNumber();
            if (lastAttemptLevelID != GameManager.Instance.currentLevelID)
            {
                GameDataManager.PlayerPrefsSetInt("lastAttemptLevelID", GameManager.Instance.currentLevelID);
                GameDataManager.PlayerPrefsSetInt("consecutive_attempts", 0);
            }
            if ((lastAttemptLevelID != GameManager.Instance.currentLevelID) || (lastAttemptSessionNr != currentSessionNr))
            {
                GameDataManager.PlayerPrefsSetInt("lastAttemptSessionNr", currentSessionNr);
                GameDataManager.PlayerPrefsSetInt("consecutive_attempts_session", 0);
            }
        }

        /// <summary>
        /// Closes a run: adds its duration to the level's time_spent_before, raises the level's
        /// attemptTotal, and raises the streak counters that OnStartGame kept. Duration is rounded
        /// to whole seconds per run, so 44.6 seconds adds 45.
        /// </summary>
        public void OnEndGame()
        {
            GameDataManager.PlayerPrefsSetInt("time_spent_before" + GameManager.Instance.currentLevelID, time_spent_before + Mathf.RoundToInt(Time.time - startTime));
            int lastAttemptLevelID = GameDataManager.PlayerPrefsGetInt("lastAttemptLevelID", -1);
            int lastAttemptSessionNr = GameDataManager.PlayerPrefsGetInt("lastAttemptSessionNr", -1);
            int consecutive_attempts_val = GameDataManager.PlayerPrefsGetInt("consecutive_attempts", 0);
            int consecutive_attempts_session_val = GameDataManager.PlayerPrefsGetInt("consecutive_attempts_session", 0);
            int attemptTotal = GameDataManager.PlayerPrefsGetInt("attemptTotal" + GameManager.Instance.currentLevelID, 0);
            attemptTotal++;
            GameDataManager.PlayerPrefsSetInt("attemptTotal" + GameManager.Instance.currentLevelID, attemptTotal);
            int currentSessionNr = Exponea.GetSessionNumber();
            // After OnStartGame stored the current level, these checks normally pass, so a first
            // run on a new level goes from 0 to 1 and the next level_start reports
            // consecutive_attempts 1. A level or session change between start and end skips the
            // matching increment.
            if (lastAttemptLevelID == GameManager.Instance.currentLevelID)
            {
                consecutive_attempts_val++;
                GameDataManager.PlayerPrefsSetInt("consecutive_attempts", consecutive_attempts_val);
            }
            if ((lastAttemptLevelID == GameManager.Instance.currentLevelID) && (lastAttemptSessionNr == currentSessionNr))
            {
                consecutive_attempts_session_val++;
                GameDataManager.PlayerPrefsSetInt("consecutive_attempts_session", consecutive_attempts_session_val);
            }
        }
        #endregion

        #region getters start_level event
        /// <summary>
        /// The default of 1 applies only if the key was never written; OnStartGame writes 0
        /// whenever the level differs from the stored one.
        /// </summary>
        public int consecutive_attempts
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("consecutive_attempts", 1);
            }
        }

        /// <summary>
        /// Same as consecutive_attempts, but also reset when Exponea.GetSessionNumber returns a new
        /// session number.
        /// </summary>
        public int consecutive_attempts_session
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("consecutive_attempts_session", 1);
            }
        }

        /// <summary>
        /// Total finished runs on the current level across sessions, raised by OnEndGame.
        /// </summary>
        public int attempts_total
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("attemptTotal" + GameManager.Instance.currentLevelID, 0);
            }
        }

        /// <summary>
        /// Accumulated whole seconds on the current level across runs; read during level_end it
        /// already includes the run just finished.
        /// </summary>
        public int time_spent_before
        {
            get
            {
                return GameDataManager.PlayerPrefsGetInt("time_spent_before" + GameManager.Instance.currentLevelID, 0);
            }
        }
        #endregion
    }

    /// <summary>
    /// Class <c>EndLevelParameters</c> contains parameters for <c>level_end</c>
    /// </summary>
    public class EndLevelParameters
    {
        #region Enums
        /// <summary>
        /// Member names are sent as death_cause. level_completed is the only value that makes
        /// level_end count a win, and none is what OnStartGame resets to.
        /// </summary>
        public enum DeathCause
        {
            none,
            missed_turn,
            missed_jump,
            missed_teleport,
            missed_barrier,
            unnecessary_tap,
            level_completed
        }

        /// <summary>
        /// Member name sent as level_result.
        /// </summary>
        public enum LevelResult
        {
            win,
            loss,
            quit
        }

        /// <summary>
        /// Selects which per-obstacle counter and obstacle total AddTapCounter raises.
        /// </summary>
        public enum TapObstacle
        {
            turn,
            jump,
            teleport,
            barrier
        }

        /// <summary>
        /// Selects which quality total and per-quality counter AddTapCounter raises.
        /// </summary>
        public enum TapQuality
        {
            bad,
            good,
            perfect
        }

        /// <summary>
        /// Key names for the run results and tap counters added to level_end; the inline comments
        /// give each key's meaning.
        /// </summary>
        public enum Type
        {
            /*Run duration*/run_duration,
            /*Result*/level_result,
            /*Crowns*/level_result_crowns,
            /*Level progress percent*/level_result_percent,
            /*Best combo*/level_result_best_combo,
            /*Bad taps*/ bad_taps,
            /*Bad turns*/ bad_turns,
            /*Bad jumps*/ bad_jumps,
            /*Bad teleports*/ bad_teleports,
            /*Bad barriers*/ bad_barriers,
            /*Good taps*/ good_taps,
            /*Good turns*/ good_turns,
            /*Good jumps*/ good_jumps,
            /*Good teleports*/ good_teleports,
            /*Good barriers*/ good_barriers,
            /*Perfect taps*/ perfect_taps,
            /*Perfect turns*/ perfect_turns,
            /*Perfect jumps*/ perfect_jumps,
            /*Perfect teleports*/ perfect_teleports,
            /*Perfect barriers*/ perfect_barriers,
            /*All taps*/ taps_total,
            /*All turns*/ turns_total,
            /*All jumps*/ jumps_total,
            /*All teleports*/ teleports_total,
            /*All barriers*/ barriers_total,
            /*Cause of level fail*/ death_cause,
        }
        #endregion

        #region Private vars
        /// <summary>
        /// Counters are written by AddTapCounter and cleared by OnStartGame; levelResult and
        /// deathCause are not assigned in this class, and level_end reads whatever they hold.
        /// </summary>
        public LevelResult levelResult;
        public int badTaps;
        public int goodTaps;
        public int perfectTaps;
        public int badTapsTurn;
        public int goodTapsTurn;
        public int perfectTapsTurn;
        public int badTapsJump;
        public int goodTapsJump;
        public int perfectTapsJump;
        public int badTapsTeleport;
        public int goodTapsTeleport;
        public int perfectTapsTeleport;
        public int badTapsBarrier;
        public int goodTapsBarrier;
        public int perfectTapsBarrier;
        public int tapsTotalCount;
        public int turnsTotalCount;
        public int jumpsTotalCount;
        public int teleportsTotalCount;
        public int barriersTotalCount;
        public DeathCause deathCause;
        #endregion
        #region Public methonds
        /// <summary>
        /// Raises the quality total, the quality-and-obstacle counter, the obstacle total and
        /// tapsTotalCount. Example: a good jump tap raises goodTaps, goodTapsJump, jumpsTotalCount
        /// and tapsTotalCount by one each. While both arguments are defined members, the bad, good
        /// and perfect totals sum to tapsTotalCount, and each obstacle total equals its three
        /// quality counters added.
        /// </summary>
        public void AddTapCounter(TapQuality tapQuality, TapObstacle tapObstacle)
        {
            switch (tapQuality)
            {
                case TapQuality.bad:
                    {
                        badTaps++;
                        switch (tapObstacle)
                        {
                            case TapObstacle.turn:
                                {
                                    badTapsTurn++;
                                    turnsTotalCount++;
                                    break;
                                }
                            case TapObstacle.jump:
                                {
                                    badTapsJump++;
                                    jumpsTotalCount++;
                                    break;
                                }
                            case TapObstacle.teleport:
                                {
                                    badTapsTeleport++;
                                    teleportsTotalCount++;
                                    break;
                                }
                            case TapObstacle.barrier:
                                {
                                    badTapsBarrier++;
                                    barriersTotalCount++;
                                    break;
                                }
                        }
                        break;
                    }
                case TapQuality.good:
                    {
                        goodTaps++;
                        switch (tapObstacle)
                        {
                            case TapObstacle.turn:
                                {
                                    goodTapsTurn++;
                                    turnsTotalCount++;
                                    break;
                                }
                            case TapObstacle.jump:
                                {
                                    goodTapsJump++;
                                    jumpsTotalCount++;
                                    break;
                                }
                            case TapObstacle.teleport:
                                {
                                    goodTapsTeleport++;
                                    teleportsTotalCount++;
                                    break;
                                }
                            case TapObstacle.barrier:
                                {
                                    goodTapsBarrier++;
                                    barriersTotalCount++;
                                    break;
                                }
                        }
                        break;
                    }
                case TapQuality.perfect:
                    {
                        perfectTaps++;
                        switch (tapObstacle)
                        {
                            case TapObstacle.turn:
                                {
                                    perfectTapsTurn++;
                                    turnsTotalCount++;
                                    break;
                                }
                            case TapObstacle.jump:
                                {
                                    perfectTapsJump++;
                                    jumpsTotalCount++;
                                    break;
                                }
                            case TapObstacle.teleport:
                                {
                                    perfectTapsTeleport++;
                                    teleportsTotalCount++;
                                    break;
                                }
                            case TapObstacle.barrier:
                                {
                                    perfectTapsBarrier++;
                                    barriersTotalCount++;
                                    break;
                                }
                        }
                        break;
                    }
            }
            // Runs after the switch, so it is raised on every call, even one whose values match no
            // case.
            tapsTotalCount++;
        }

        /// <summary>
        /// Zeroes every tap counter and sets deathCause to none, leaving levelResult as it was;
        /// HandleOnGameStart calls this after level_start is sent.
        /// </summary>
        public void OnStartGame()
        {
            badTaps = 0;
            goodTaps = 0;
            perfectTaps = 0;
            badTapsTurn = 0;
            goodTapsTurn = 0;
            perfectTapsTurn = 0;
            badTapsJump = 0;
            goodTapsJump = 0;
            perfectTapsJump = 0;
            badTapsTeleport = 0;
            goodTapsTeleport = 0;
            perfectTapsTeleport = 0;
            badTapsBarrier = 0;
            goodTapsBarrier = 0;
            perfectTapsBarrier = 0;
            tapsTotalCount = 0;
            turnsTotalCount = 0;
            jumpsTotalCount = 0;
            teleportsTotalCount = 0;
            barriersTotalCount = 0;
            deathCause = DeathCause.none;
        }
        #endregion
    }
    #endregion
}
