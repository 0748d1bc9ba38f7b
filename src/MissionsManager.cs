/*
 * Keeps a fixed set of four player missions, plus the experience, level and diamond bookkeeping
 * tied to them. PrepareRandomMissions either rebuilds the set from a pipe-separated saved string
 * or draws a new one: a per-level progress or crowns mission, then global count missions or a
 * combo mission. Each mission type's target values come from missionParameters, and each draw
 * moves a stored per-type or per-level index forward. Gameplay code feeds counters through
 * AddMissionCounter or SetMissionCounter. Completion, collection, skipping and regeneration each
 * end in SaveMissionsData, which writes the set back and refreshes the mission board.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Random = UnityEngine.Random;

public class MissionsManager : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by the Instance getter; stays null while no MissionsManager exists in the
    /// scene.
    /// </summary>
    private static MissionsManager instance = null;
	
	/// <summary>
	/// Searches the scene only while the cached reference is null, and returns null when no manager
	/// is present.
	/// </summary>
	public static MissionsManager Instance
	{
		get
		{
			// If the instance reference has not been set, yet, 
			if (instance == null) {            
				// Get the instance reference the hard way.
				instance = GameObject.FindObjectOfType (typeof(MissionsManager))as MissionsManager;
				
				// If it is still null, there is no manager in the scene
				if (instance == null) {
					instance = null;
				}				
			}	
			
			return instance;
		}	
	}
	/// <summary>
	/// Raised only through InvokeLevelUpEvent; a null delegate is skipped there.
	/// </summary>
	public Action OnPlayerLevelUp;
	
    public MissionsBoardController missionBoardController;

    /// <summary>
    /// Always reallocated with constMissionsCount slots by PrepareRandomMissions; slots may stay
    /// null when a saved entry is empty or generation stops early.
    /// </summary>
    public ActiveMission[] currentActiveMissions;

    /// <summary>
    /// Slot index into currentActiveMissions, used by UnlockMissionByVideoAd and
    /// GetMissionToUnlockByVideoAdName; it must be below constMissionsCount.
    /// </summary>
    public int missionToUnlockByVideoAd = 0;

    /// <summary>
    /// -1 marks "not loaded yet"; the PlayerLevel getter replaces it with the stored value (default
    /// 1) on first read.
    /// </summary>
    private ObscuredInt playerLevel = -1;
    /// <summary>
    /// Experience needed per player level; the level-progress properties assume level N starts at
    /// (N-1) * expForLevelUp points.
    /// </summary>
    public ObscuredInt expForLevelUp = 400;

    /// <summary>
    /// Same -1 lazy-load sentinel as playerLevel, read through ExperiencePoints (default 0).
    /// </summary>
    private ObscuredInt experiencePoints = -1;

    /// <summary>
    /// Slot count for every generated set; PrepareRandomMissions gives slot 0 and slot 1 special
    /// rules.
    /// </summary>
    public static int constMissionsCount = 4;
    
    /// <summary>
    /// The integer values index missionParameters and both description tables, and they are
    /// persisted as plain ints, so reordering members breaks saved data and table lookups. COUNT is
    /// the exclusive upper bound for random global draws.
    /// </summary>
    public enum MissionType
    {
		Finish_Level_X_for_at_least_Y_percent,//procent
		Get_exctatly_X_crowns_in_level_Y,//crown
		Turn_down_music_in_settings_and_finish_level_Y,//level //muzyka
		Make_at_least_combo_Y_in_level_X,//combo
		Make_X_turns_in_total,//zakrety
		Travel_X_tiles_in_total,//klocki
		Make_X_perfect_gold_taps_in_total,//dokladne taps
		Make_X_bad_red_taps_in_total,//taps zle
		Make_X_medium_orange_taps_in_total,//taps srednie
		Make_X_jumps_in_total,//skoki
		Make_X_teleports_in_total,//teleporty

        COUNT//do not touch
    }

    /// <summary>
    /// Stored as an int in each serialized mission: perLevel is 0 and binds the mission to levelID;
    /// global is 1 and uses levelID -1.
    /// </summary>
    public enum MissionScope
    {
        perLevel,
        //has id
        global
        //no id

    };

    /// <summary>
    /// Chooses the comparison in ActiveMission.CheckIfIsDone; persisted as its int value.
    /// </summary>
    public enum TriggerType
    {
        exactly,
        exactlyOrBiggerThan,
        exactlyOrLowerThan
    };

    /// <summary>
    /// Per-type target values, with optional unbounded growth once the listed values run out.
    /// </summary>
    private class MissionParameters
    {
        public int[] missionValues;
        public bool isInfinite;
        public int infiniteStep;
        public MissionScope missionScope;
        public TriggerType triggerType;

        /// <summary>
        /// Finite variant: indices past the end of values keep returning the last value, because
        /// infiniteStep is 0.
        /// </summary>
        public MissionParameters(int[] values, MissionScope scope, TriggerType trigger_Type)
        {
            missionValues = values;
            isInfinite = false;
            infiniteStep = 0;
            missionScope = scope;
            triggerType = trigger_Type;
        }

        /// <summary>
        /// Infinite variant: each index past the end of values adds step to the last listed value.
        /// </summary>
        public MissionParameters(int[] values, int step, MissionScope scope, TriggerType trigger_Type)
        {
            missionValues = values;
            isInfinite = true;
            infiniteStep = step;
            missionScope = scope;
            triggerType = trigger_Type;
        }

        /// <summary>
        /// Returns the listed value while index is in range, otherwise extrapolates linearly.
        /// Example with turns {60..500} (8 values, step 100): index 8 gives 500 + 100 * 1 = 600,
        /// and index 10 gives 500 + 100 * 3 = 800.
        /// </summary>
        public int GetMissionValueForIndex(int index)
        {
            if (missionValues.Length > index)
            {
                return missionValues[index];
            }

            // A negative index is never produced by callers, since stored indices start at 0 and
            // are decremented only while above 0.
            return missionValues[missionValues.Length - 1] + infiniteStep*((index + 1) - missionValues.Length);
        }
    }

    /// <summary>
    /// Indexed by (int)MissionType, so entry order must match the enum; both description tables
    /// below rely on the same ordering.
    /// </summary>
    private MissionParameters[] missionParameters = new MissionParameters[]
	{
		//Finish_Level_X_for_at_least_Y_percent
		new MissionParameters(new[]{ 20, 40, 60, 80, 100, }, MissionScope.perLevel, TriggerType.exactlyOrBiggerThan),
		//Get_exctatly_X_crowns_in_level_Y
		new MissionParameters(new[]{ 3, }, MissionScope.perLevel, TriggerType.exactly),
		// Turn_down_music_in_settings_and_finish_level_Y
		new MissionParameters(new[]{ 1, }, MissionScope.perLevel, TriggerType.exactly),
		// Make_at_least_combo_Y_in_level_X
		new MissionParameters(new[]{ 20, 40, 60, 80, 100, }, MissionScope.perLevel, TriggerType.exactlyOrBiggerThan),
		//Make_X_turns_in_total,//zakrety
		new MissionParameters(new[]{ 60, 120, 180, 240, 300, 360, 420, 500, }, 100, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Travel_X_tiles_in_total
		new MissionParameters(new[]{ 300, 500, 700, 900, 1100, 1300, 1500, 1700, }, 200, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Make_X_perfect_gold_taps_in_total
		new MissionParameters(new[]{ 5, 10, 20, 30, 40, 50, 60, 80, 100, }, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Make_X_bad_red_taps_in_total
		new MissionParameters(new[]{ 5, 10, 20, 30, 40, 50, 60, 80, 100, }, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Make_X_medium_orange_taps_in_total
		new MissionParameters(new[]{ 5, 10, 20, 30, 40, 50, 60, 80, 100, }, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Make_X_jumps_in_total,//skoki
		new MissionParameters(new[]{ 5, 10, 20, 30, 40, 50, 60, 80, 100, }, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan),
		//Make_X_teleports_in_total
		new MissionParameters(new[]{ 5, 10, 20, 30, 40, 50, 60, 80, 100, }, 50, MissionScope.global, TriggerType.exactlyOrBiggerThan),
        
        //NIE zaprzeczac kolejnosci z enuma MissionType
	};

    //nei tlumacz nic!
    private static string[] missionDescriptionKeys = new string[] {
		"GetToIn",//MissionType.Finish_Level_X_for_at_least_Y_percent
		"GetCrownsIn",//MissionType.Get_exctatly_X_crowns_in_level_Y
		"FinishWithoutMusic",//MissionType.Turn_down_music_in_settings_and_finish_level_Y
		"MakeAComboIn",//MissionType.Make_at_least_combo_Y_in_level_X
		"MakeTurns",//MissionType.Make_X_turns_in_total
		"TravelTiles",//MissionType.Travel_X_tiles_in_total
		"MakePerfectTaps",//MissionType.Make_X_perfect_gold_taps_in_total
		"MakeBadTaps",//MissionType.Make_X_bad_red_taps_in_total
		"MakeMediumTaps",//MissionType.Make_X_medium_orange_taps_in_total
		"MakeJumps",//MissionType.Make_X_jumps_in_total
		"MakeTeleports",//MissionType.Make_X_teleports_in_total
		//NIE zaprzeczac kolejnosci z enuma MissionType
	};

    //nie tlumacz
	private static string[] missionDescription = new string[] {
		"Get to _VALUE_% in \"_LEVEL_NAME_\"",//MissionType.Finish_Level_X_for_at_least_Y_percent
		"Get _VALUE_ crowns in \"_LEVEL_NAME_\"",//MissionType.Get_exctatly_X_crowns_in_level_Y
		"Finish \"_LEVEL_NAME_\" without music",//MissionType.Turn_down_music_in_settings_and_finish_level_Y
		"Make a combo _VALUE_ in \"_LEVEL_NAME_\"",//MissionType.Make_at_least_combo_Y_in_level_X
		"Make _VALUE_ turns",//MissionType.Make_X_turns_in_total
		"Travel _VALUE_ tiles",//MissionType.Travel_X_tiles_in_total
		"Make _VALUE_ perfect (gold) taps",//MissionType.Make_X_perfect_gold_taps_in_total
		"Make _VALUE_ bad (red) taps",//MissionType.Make_X_bad_red_taps_in_total
		"Make _VALUE_ medium (orange) taps",//MissionType.Make_X_medium_orange_taps_in_total
		"Make _VALUE_ jumps",//MissionType.Make_X_jumps_in_total
		"Make _VALUE_ teleports",//MissionType.Make_X_teleports_in_total		
		//NIE zaprzeczac kolejnosci z enuma MissionType
	};

	/// <summary>
	/// Token replaced in the description templates by the level name; only perLevel missions
	/// substitute it.
	/// </summary>
	private static string levelPlaceholder = "_LEVEL_NAME_";
	/// <summary>
	/// Token replaced by triggerValue in both the translated and the plain descriptions.
	/// </summary>
	private static string valuePlaceholder = "_VALUE_";

    /// <summary>
    /// The setter persists the value, reports the user level through analytics, and fires a one-off
    /// tracking event when the level becomes exactly 3.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            if ((int) playerLevel == -1)
            {
                playerLevel = GameDataManager.GetInt(GameDataManager.PrefsType.playerLevel, 1);    
            }
            
            return playerLevel;
        }
        set
        {
            playerLevel = value;
            GameDataManager.SetInt(GameDataManager.PrefsType.playerLevel, playerLevel);

            ExponeaManager.Instance.UpdateGameState(ExponeaManager.GameStateParameters.user_level, playerLevel);

            if ((int)playerLevel == 3)
            {
                EventManager.LogAppsFlyerPlayerLevelEvent();
            }
        }
    }

    /// <summary>
    /// Fraction of the current level already earned, clamped to 0..1. Example: 1000 exp at level 3
    /// with 400 per level gives (1000 - 800) / 400 = 0.5.
    /// </summary>
    public float PlayerLevelUpProgres
        
    {
        get { return Mathf.Clamp01((float) (ExperiencePoints - ((PlayerLevel-1))*expForLevelUp)/expForLevelUp);}
    }

    /// <summary>
    /// Unclamped, so it can be negative or exceed expForLevelUp when experience and level are out
    /// of step.
    /// </summary>
    public int ExpSinceLastLevelUp {
        get { return ExperiencePoints - ((PlayerLevel-1))*expForLevelUp; }
    }
    
    /// <summary>
    /// With the 1000-exp, level-3 example this gives 400 - 200 = 200.
    /// </summary>
    public int ExpToNextLevelUp {
        get { return expForLevelUp - ExpSinceLastLevelUp; }
    }

    /// <summary>
    /// Skipped missions count as done, because UnlockMissionByVideoAd also sets isDone; an empty
    /// array returns true.
    /// </summary>
    public bool AllMissionsAreDone {
        get
        {
	        for (int i = 0; i < currentActiveMissions.Length; i++) {
	            if (!currentActiveMissions[i].isDone) {
	                return false;
	            }
	        }

	        return true;
        }
    }

    /// <summary>
    /// Ignores skipped slots; every other slot has to be both done and collected.
    /// </summary>
    public bool AllMissionsAreCollected {
        get {
	        for (int i = 0; i < currentActiveMissions.Length; i++) {
	            if (currentActiveMissions[i].isSkipped) {
	            	continue;
	            }

	        	if (!currentActiveMissions[i].isDone) {
	                return false;
	        	}
	            if (!currentActiveMissions[i].isCollected) {
	                return false;
	            }
	        }

	        return true;
        }
    }

    /// <summary>
    /// Number of rewards waiting to be claimed: done, not collected and not skipped.
    /// </summary>
    public int UncollectedMissionsCount {
        get {
			int count = 0;
	        for (int i = 0; i < currentActiveMissions.Length; i++) {
	            if (currentActiveMissions[i].isSkipped) {
	            	continue;
	            }
	            if (currentActiveMissions[i].isDone && !currentActiveMissions[i].isCollected) {
	                count++;
	            }
	        }

	        return count;
        }
    }
    
    /// <summary>
    /// Unlike UncollectedMissionsCount, skipped missions are counted here because they are flagged
    /// as done.
    /// </summary>
    public int DoneMissionsCount {
	    get {
		    int count = 0;
		    for (int i = 0; i < currentActiveMissions.Length; i++)
		    {
			    if (currentActiveMissions[i].isDone)
			    {
				    count++;
			    }
		    }

		    return count;
	    }
    }
    
    private MissionsManager.TriggerType GetMissionTriggerType(int missionID) {
		return missionParameters[missionID].triggerType;
    }

    private MissionScope GetMissionScope(int missionID)
    {
        return missionParameters[missionID].missionScope;
    }

    /// <summary>
    /// Chooses a per-level target from a stored per-mission, per-level index and advances that
    /// index for the next draw. Mission 0 uses the level's saved progress and mission 3 the level's
    /// best combo; the other per-level types just read the stored slot.
    /// </summary>
    private int GetMissionValueForMissionPerLevel(int missionID, int levelID)
    {
        // Key has the form "missionValueIndex{missionID}level{levelID}", separate from the global
        // key used by GetMissionValue.
        int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID + "level" + levelID, 0);

        Debug.Log("___MissionsManager___GetMissionValue: " + (MissionType) missionID + ": missionValueIndex = " + missionValueIndex + ", level" + levelID);

        int toReturn;

	    // Progress mission: the target is the first listed percentage not below current progress.
	    // Example: stored index 0 and progress 45 steps past 20 and 40 and returns 60, then index
	    // 3 is stored.
	    if (missionID == 0)
	    {//Finish_Level_X_for_at_least_Y_percent
		    int levelProgress = GameDataManager.Instance.GetLevelProgress(levelID);
		    // A level already at 100% always gets the 100 target, whatever the stored index.
		    if (levelProgress >= 100)
		    {//finished in 100%
			    toReturn = 100;
		    }
		    else
		    {
					// Loop guard: the scan stops after about 100 steps and logs instead of
					// spinning forever.
					int _mutex = 0;
			    while (missionParameters[missionID].missionValues[missionValueIndex] < levelProgress)
			    {
				    if (_mutex++ > 100)
				    {
					    Debug.LogError("[GalmeLor] wd exp");
					    break;
				    }
				    missionValueIndex++;
			    }
			    toReturn = missionParameters[missionID].missionValues[missionValueIndex];
		    }
	    }
	    else
	    if (missionID == 3)
	    {//MakeAComboIn - Make_at_least_combo_Y_in_level_X
		    // A level already at perfect combo gets the level's full maxCombo as the target.
		    if (GameDataManager.Instance.IsLevelPerfectCombo(levelID))
		    {//perfect combo->100%
			    toReturn = LevelManager.Instance.levelsInfo[levelID].maxCombo;
			    Debug.LogError("levelID = " + levelID + " IsLevelPerfectCombo!!!");
		    }
		    else
		    {
			    // Best combo as a whole percentage of the level's maxCombo, e.g. best 22 of 50
			    // gives 44.
			    int levelMaxComboPercentage = (int)((float)(GameDataManager.Instance.GetLevelMaxCombo(levelID) * 100) / LevelManager.Instance.levelsInfo[levelID].maxCombo);
			    Debug.Log("levelID = " + levelID + ", levelMaxComboPercentage = " + levelMaxComboPercentage + ", maxCombo = " + LevelManager.Instance.levelsInfo[levelID].maxCombo);
			    
			    int _mutex = 0;
				// Moves to the first listed percentage at or above the player's best; the index
				// stops at the last entry, and the 1000-step guard ends the loop.
				while (missionParameters[missionID].missionValues[missionValueIndex] < levelMaxComboPercentage)
			    {//nie trafiliśmy w przedział
				    if (_mutex++ > 1000)
				    {
					    Debug.LogError("[GalmeLor] wd exp");
					    break;
				    }
				    if (missionParameters[missionID].missionValues.Length > missionValueIndex + 1)
				    {
						missionValueIndex = missionValueIndex + 1;
				    }
			    }

			    // Converts the chosen percentage back to a combo count: 60% of maxCombo 50 gives
			    // 30.
			    toReturn = (int)(missionParameters[missionID].missionValues[missionValueIndex] * 0.01f * LevelManager.Instance.levelsInfo[levelID].maxCombo);
		    }
	    }
	    else
	    {
		    // Other per-level types read the stored slot directly; crowns and music have one value
		    // each, so their index stays 0.
		    toReturn = missionParameters[missionID].missionValues[missionValueIndex];
	    }

		// Stores the next index only when another listed value exists, so per-level targets stop
		// at the last entry instead of extrapolating.
		if (missionParameters[missionID].missionValues.Length > missionValueIndex + 1) {
			GameDataManager.PlayerPrefsSetInt("missionValueIndex" + missionID + "level" + levelID, missionValueIndex + 1);
		}

        Debug.Log("GetMissionValue: " + (MissionType) missionID + ": toReturn = " + toReturn + ", missionValueIndex = " + missionValueIndex + ", level" + levelID);
		return toReturn;
    }
    
    /// <summary>
    /// Reads the global index for the type, stores index + 1 at once, and returns the value for the
    /// index it read. The first draw is therefore values[0], and later draws extrapolate through
    /// GetMissionValueForIndex.
    /// </summary>
    private int GetMissionValue(int missionID)
    {
        int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID, 0);
		GameDataManager.PlayerPrefsSetInt("missionValueIndex" + missionID, missionValueIndex + 1);

        Debug.Log("___MissionsManager___ GetMissionValue for mission " + (MissionType)missionID + " (global): " 
                  + missionParameters[missionID].GetMissionValueForIndex(missionValueIndex));

        return missionParameters[missionID].GetMissionValueForIndex(missionValueIndex);
    }
    
    /// <summary>
    /// Reads the per-level index without changing it; the draw code subtracts one to decide whether
    /// to send the drawn event.
    /// </summary>
    private int GetMissionIndexForMissionPerLevel(int missionID, int levelID) {
		return GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID + "level" + levelID, 0);
	}
	    
	private int GetMissionIndex(int missionID) {
		return GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID, 0);
	}

	/// <summary>
	/// Undoes one GetMissionValue advance so the next draw offers the same target again; it never
	/// goes below 0.
	/// </summary>
	private void ReverseMissionValueIndex(int missionID) {
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID, 0);
		if (missionValueIndex > 0) {
			GameDataManager.PlayerPrefsSetInt("missionValueIndex" + missionID, missionValueIndex - 1);
		}
	}

	/// <summary>
	/// Per-level counterpart of ReverseMissionValueIndex, working on the "missionValueIndex…level…"
	/// key.
	/// </summary>
	private void ReverseMissionValueIndexForMissionPerLevel(int missionID, int levelID) {
		int missionValueIndex = GameDataManager.PlayerPrefsGetInt("missionValueIndex" + missionID + "level" + levelID, 0);
		if (missionValueIndex > 0) {
			GameDataManager.PlayerPrefsSetInt("missionValueIndex" + missionID + "level" + levelID, missionValueIndex - 1);
		}
	}

	/// <summary>
	/// Gameplay events routed into ApplyAddCounter; each value matches exactly one MissionType
	/// there.
	/// </summary>
	public enum CounterType {
        tapPerfect,
        tapGood,
        tabBad,
        combo,
        turn,
        brick,
        jump,
        crowns,
        finishPercent,
        winWithoutMusic,
        teleport,

        COUNT
    }
    

    /// <summary>
    /// Adds val to the counter of every mission that is not yet done. Newly completed missions get
    /// a notification, analytics and a save. Experience itself is not added here; only the current
    /// value is re-persisted.
    /// </summary>
    public void AddMissionCounter(CounterType type, int val = 1)
    {
        bool somethingChanged = false;
        for (int i = 0; i < currentActiveMissions.Length; i++)
        {
            // Finished missions are skipped so their counters stay clamped at the target.
            if (!currentActiveMissions[i].isDone)
            {
                // The current level id lets per-level missions ignore events coming from other
                // levels.
                currentActiveMissions[i].ApplyAddCounter(type, val, GameManager.Instance.currentLevelID, false);
                // isDone changing after the call means this event completed the mission.
                if (currentActiveMissions[i].isDone)
                {
                    somethingChanged = true;
                    MissionsManager.Instance.missionBoardController.ShowGameplayNotification(currentActiveMissions[i]);
                    EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, 100);
					
					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_done, currentActiveMissions[i].type, currentActiveMissions[i].triggerValue, currentActiveMissions[i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(
						 currentActiveMissions[i].type.ToString()
						,currentActiveMissions[i].GetDescription()
						,currentActiveMissions[i].triggerValue
						,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
						,currentActiveMissions[i].reward
						,ExponeaManager.MissionActionType.complete
					);
                }
            }
        }
        // Saving happens only when at least one mission completed, so ordinary counter updates are
        // not written to prefs here.
        if (somethingChanged)
        {
            SaveMissionsData();
            GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);
            // Raises the stored chest flag once every slot is done; WaitingForOpenChest reads that
            // flag.
            if (AllMissionsAreDone)
            {
                GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
            }
        }
    }
    
    /// <summary>
    /// Same flow as AddMissionCounter, but the counter is overwritten with val. Absolute values
    /// such as crowns or finish percent need this, because the exact trigger compares the whole
    /// count.
    /// </summary>
    public void SetMissionCounter(CounterType type, int val)
    {
        bool somethingChanged = false;
        for (int i = 0; i < currentActiveMissions.Length; i++)
        {
            if (!currentActiveMissions[i].isDone)
            {
                currentActiveMissions[i].ApplyAddCounter(type, val, GameManager.Instance.currentLevelID, true);
                if (currentActiveMissions[i].isDone)
                {
                    somethingChanged = true;
                    MissionsManager.Instance.missionBoardController.ShowGameplayNotification(currentActiveMissions[i]);
                    EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, 100);
					
					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_done, currentActiveMissions[i].type, currentActiveMissions[i].triggerValue, currentActiveMissions[i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(
						 currentActiveMissions[i].type.ToString()
						,currentActiveMissions[i].GetDescription()
						,currentActiveMissions[i].triggerValue
						,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
						,currentActiveMissions[i].reward
						,ExponeaManager.MissionActionType.complete
					);
                }
            }
        }
        if (somethingChanged)
        {
            SaveMissionsData();
            GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);
            if (AllMissionsAreDone)
            {
                GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
            }
        }
    }
    
    

    /// <summary>
    /// Lazily loaded from prefs, and the setter persists at once, so every change through the
    /// property is saved.
    /// </summary>
    public int ExperiencePoints
    {
        get
        {
            if ((int) experiencePoints == -1)
            {
                experiencePoints = GameDataManager.GetInt(GameDataManager.PrefsType.exp,0);    
            }
            
            return experiencePoints;
        }
        set
        {
            experiencePoints = value;
            GameDataManager.SetInt(GameDataManager.PrefsType.exp, experiencePoints);
        }
    }

    /// <summary>
    /// Hooks level load, game win/over and language change, then builds or loads the set before the
    /// board icons refresh. PrepareRandomMissions needs LevelManager and GameDataManager to be
    /// ready at this point.
    /// </summary>
    private void Start()
    {
	    Translator.LanguageChanged += HandleLanguageChange;
		LevelManager.Instance.OnLevelLoadIsDone += HandleOnLevelLoadIsDone;
		GameManager.Instance.OnGameLevelWin += HandleOnGameEnd;
	    GameManager.Instance.OnGameOver += HandleOnGameEnd;
	    
        PrepareRandomMissions();

        missionBoardController.UpdateMissionsIcons();
    }

    /// <summary>
    /// Only the language handler is removed here.
    /// </summary>
    private void OnDestroy()
    {
        Translator.LanguageChanged -= HandleLanguageChange;
    }

    private void HandleOnLevelLoadIsDone(int levelID)
    {
    }

    /// <summary>
    /// Both win and game over persist counters that changed without completing a mission.
    /// </summary>
    private void HandleOnGameEnd()
    {
        SaveMissionsData();
    }

    private void HandleLanguageChange(string langName)
    {
    }

    /// <summary>
    /// Draws random level ids until one is unlocked, trying at most 1001 times. After that it logs
    /// and returns the last draw, which may be a locked level.
    /// </summary>
    private int GetUnlockedLevelRandomID()
    {
        int tmpLevelID = -1;
        int _mutex = 0;
		
        while (_mutex ++ <= 1000)
        {
            tmpLevelID = Random.Range(0, LevelManager.Instance.LevelsCount);
            if (GameDataManager.Instance.IsLevelUnlocked(tmpLevelID))
            {
                return tmpLevelID;
            }
        }

        Debug.LogError("[GalmeLor] wd exp");
        return tmpLevelID;
    }
    
    /// <summary>
    /// Draws any level id without checking whether it is unlocked.
    /// </summary>
    private int GetLevelRandomID()
    {
        int tmpLevelID = -1;
		
		tmpLevelID = Random.Range(0, LevelManager.Instance.LevelsCount);
		
        return tmpLevelID;
    }

    /// <summary>
    /// Combo missions need some unlocked level that is not yet perfect-combo. Jump and teleport
    /// missions need the levels named "Castle" and "Desert" unlocked. Every other type is always
    /// allowed.
    /// </summary>
    private bool CanShowMission(int missionID)
    {
        if (missionID == (int)MissionType.Make_at_least_combo_Y_in_level_X)
        {
            for (int i = 0; i < LevelManager.Instance.LevelsCount; i++)
            {
                if (GameDataManager.Instance.IsLevelUnlocked(i) && !GameDataManager.Instance.IsLevelPerfectCombo(i))
                {
                    Debug.Log("___MissionsManager___ CanShowComboMission TRUE (i = " + i + ")");
                    return true;
                }
            }
            Debug.LogError("___MissionsManager___ CanShowComboMission false_____!");
            return false;
        }
        else
        {
            if (missionID == (int) MissionType.Make_X_jumps_in_total)
            {
                return GameDataManager.Instance.IsLevelUnlocked(
                    LevelManager.Instance.GetLevelIDWithName("Castle"));
            }
            else if (missionID == (int) MissionType.Make_X_teleports_in_total)
            {
                return GameDataManager.Instance.IsLevelUnlocked(
                    LevelManager.Instance.GetLevelIDWithName("Desert"));
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Flag key "mu{missionID}-{levelID}" holds 1 when set by SetMissionAsUsed.
    /// </summary>
    private bool MissionWasUsed(int missionID, int levelID)
    {
        return GameDataManager.PlayerPrefsGetInt("mu" + missionID + "-" + levelID, 0) == 1;
    }

    private void SetMissionAsUsed(int missionID, int levelID)
    {
        GameDataManager.PlayerPrefsSetInt("mu" + missionID + "-" + levelID, 1);
    }

    /// <summary>
    /// Creates the active set: it loads saved data unless forceNew, and otherwise draws new
    /// missions. New draws avoid the global types of the previous set. The new list is then stored,
    /// passed through Randomize and saved. Both paths end by logging descriptions and updating the
    /// board.
    /// </summary>
    private void PrepareRandomMissions(bool forceNew = false)
    {
		// A fresh array every time, so missions not restored or drawn below stay null.
		currentActiveMissions = new ActiveMission[constMissionsCount];

        string missionsData = string.Empty;

        // GenerateNewMissions passes true so that a saved set cannot be reloaded.
        if (!forceNew)
        {
            missionsData = LoadMissionsData();    
        }

        if(String.IsNullOrEmpty(missionsData))
        {//new array
			// Called only when a new set is drawn, not when one is restored.
			missionBoardController.IncrementMissionChangeIntervalIndex();
			
			Debug.Log("___MissionsManager___ 0 forceNew = " + forceNew);
			
			List<int> lastUsedMissions = new List<int>();
			List<int> newMissionsList = new List<int>();
            
			// Stored as "id|id|…|", the global types used by the previous set; they are excluded
			// from the next draw.
			string lastUsedMissionsData = GameDataManager.GetString(GameDataManager.PrefsType.lastUsedMissions, string.Empty);
            Debug.Log("lastUsedMissionsData GetString: " + lastUsedMissionsData);
			if (string.IsNullOrEmpty(lastUsedMissionsData)) {
				Debug.Log("lastUsedMissionsData id NULL or empty");
				//new mission array
			} else {
                Debug.Log("lastUsedMissionsData = " + lastUsedMissionsData);
                // The trailing separator yields an empty last element, which the null-or-empty
                // check drops.
                string[] tab = lastUsedMissionsData.Split('|');
                for (int i = 0; i < tab.Length; i++) {
                    if (!String.IsNullOrEmpty(tab[i])) {
                        lastUsedMissions.Add(int.Parse(tab[i]));
                    }
                }
			}
            
            // Marks levels already given a mission in this set, so slots pick distinct levels
            // where possible.
            bool[] usedLevels = new bool[LevelManager.Instance.LevelsCount];
			int unlockedLevelsCount = GameDataManager.Instance.GetUnlockedLevelsCount();

			try {
				// i advances only when a slot was filled; if the inner loop fails, the same slot
				// is retried.
				for (int i = 0; i < currentActiveMissions.Length; )
				{
					int _mutex = 0;
					bool missionCreated = false;
					// Up to 1001 attempts to fill slot i before logging and retrying the outer
					// loop.
					while (_mutex ++ <= 1000) {
						int tmpLevelID = GetUnlockedLevelRandomID();
						// When fewer levels are unlocked than the slot index, the distinct-level
						// check is skipped, so a level can repeat.
						if (unlockedLevelsCount <= i) {
							if (PluginsBinding.Instance.galmelorDebug) {
								Debug.LogError("[GalmeLor] !(unlockedLevelsCount<i); unlockedLevelsCount = " + unlockedLevelsCount + ", i = " + i);
							}
						}
						else			
							if (usedLevels[tmpLevelID]) {
							continue;
						}
					    usedLevels[tmpLevelID] = true;

                        MissionType missionType;
                        // Slot 0 becomes a per-level mission on its random level unless the music
                        // mission is flagged as used there. A level finished at 100% gets the
                        // crowns mission, any other the progress mission.
                        if (i < 1 && !MissionWasUsed((int)MissionType.Turn_down_music_in_settings_and_finish_level_Y, tmpLevelID))
                        {//the first mission is bound to a level: crowns or progress
                            bool levelIsFinishedInHundredPercents = (GameDataManager.Instance.GetLevelProgress(tmpLevelID) == 100);
                            
                            int missionValue;
                            if (levelIsFinishedInHundredPercents)//Get_exctatly_X_crowns_in_level_Y
                            {
                                missionType = MissionType.Get_exctatly_X_crowns_in_level_Y;
                                missionValue = GetMissionValueForMissionPerLevel((int) missionType, tmpLevelID);
                                currentActiveMissions[i] = new ActiveMission(missionType,
                                                                    missionValue,
                                                                    tmpLevelID, 
                                                                    GetMissionTriggerType((int)missionType));
                            }
                            else//Finish_Level_X_for_at_least_Y_percent
                            {
                                missionType = MissionType.Finish_Level_X_for_at_least_Y_percent;
                                missionValue = GetMissionValueForMissionPerLevel((int) missionType, tmpLevelID);
                                currentActiveMissions[i] = new ActiveMission(missionType,
                                    missionValue,
                                    tmpLevelID, 
                                    GetMissionTriggerType((int)missionType));
                            }
							// The stored index minus one; the drawn event is tracked only while
							// this is 10 or less.
							int missionIndex = GetMissionIndexForMissionPerLevel((int)missionType, tmpLevelID) - 1;
							if (missionIndex <= 10) {
								EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, missionType, missionValue, tmpLevelID);
							}
						    ExponeaManager.Instance.TrackMissionEvent(
							     currentActiveMissions[i].type.ToString()
							    ,currentActiveMissions[i].GetDescription()
							    ,currentActiveMissions[i].triggerValue
							    ,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
							    ,currentActiveMissions[i].reward
							    ,ExponeaManager.MissionActionType.receive
						    );
                            
                            Debug.Log("___MissionsManager___ i==" + i + " >>> tmpLevelID = " + tmpLevelID + ", missionType = " + missionType + ", triggerValue = " + currentActiveMissions[i].triggerValue + ", levelIsFinishedIn100Percent = " + levelIsFinishedInHundredPercents);
                        }
                        else
                        {
							MissionType tmpMissionType;
							bool globalMissionCreated = false;
							// Slot 1 goes straight to the combo mission when some level can take
							// it. Any other slot, or slot 1 with no eligible level, draws a global
							// type.
							if (! (i == 1 && CanShowMission((int)MissionType.Make_at_least_combo_Y_in_level_X)))
							{
								int _mutex2 = 0;
								while (_mutex2++ <= 1000)
								{
									// Random.Range with ints excludes its maximum, so this draws
									// from Make_X_turns_in_total up to the last real type and
									// never COUNT.
									tmpMissionType = (MissionType) UnityEngine.Random.Range((int)MissionType.Make_X_turns_in_total,
									                                                        (int)MissionType.COUNT);

									// Rejects types from the previous set, types already in this
									// set, and types whose required level is locked.
									if (!lastUsedMissions.Contains((int) tmpMissionType))
									{
										if (!newMissionsList.Contains((int)tmpMissionType) && CanShowMission((int)tmpMissionType))
										{
											// Advances the global index for this type;
											// GenerateNewMissions reverses it if the mission is
											// left undone.
											int missionValue = GetMissionValue((int) tmpMissionType);
											int missionLevelID = -1;
											MissionScope missionScope = GetMissionScope((int)tmpMissionType); 
											
											// Every type in the drawn range is configured as
											// global, so the perLevel branch below is a fallback.
											if (missionScope == MissionScope.global)
											{
												currentActiveMissions[i] = new ActiveMission(tmpMissionType,
													missionValue, 
													GetMissionTriggerType((int)tmpMissionType));
											}
											else if (missionScope == MissionScope.perLevel)
											{
												missionLevelID = GetUnlockedLevelRandomID();
                                                
												currentActiveMissions[i] = new ActiveMission(tmpMissionType,
														missionValue,
														missionLevelID, 
														GetMissionTriggerType((int)tmpMissionType));
											}
											
											// Recorded so later slots in this set avoid the type,
											// and saved afterwards as the next set's exclusion
											// list.
											newMissionsList.Add((int)tmpMissionType);
											int missionIndex = GetMissionIndex((int)tmpMissionType) - 1;
											if (missionIndex <= 10) {
												EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, tmpMissionType, missionValue, missionLevelID);
											}
											ExponeaManager.Instance.TrackMissionEvent(
												 currentActiveMissions[i].type.ToString()
												,currentActiveMissions[i].GetDescription()
												,currentActiveMissions[i].triggerValue
												,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
												,currentActiveMissions[i].reward
												,ExponeaManager.MissionActionType.receive
											);
											
											Debug.Log("___MissionsManager___ i==" + i + " >>> GLOBAL MISSION, missionType = " + tmpMissionType + ", triggerValue = " + currentActiveMissions[i].triggerValue);
											globalMissionCreated = true;
											break;
										}
									}
								}
								if (!globalMissionCreated) {
									Debug.LogError("[GalmeLor] wd exp");
								}
							}

							// Fallback and slot-1 path: a combo mission on a level that is not yet
							// perfect-combo.
							if (!globalMissionCreated)
							{
								int _mutex3 = 0;
								// Re-rolls the level while it is already perfect-combo, giving up
								// after about 1000 tries.
								while (GameDataManager.Instance.IsLevelPerfectCombo(tmpLevelID)) {
									if (_mutex3++ > 1000) {
										Debug.LogError("[GalmeLor] wd exp");
										break;
									}
	                                tmpLevelID = GetUnlockedLevelRandomID();
	                            }
								tmpMissionType = MissionType.Make_at_least_combo_Y_in_level_X;
								int missionValue = GetMissionValueForMissionPerLevel((int) tmpMissionType, tmpLevelID);
							
								currentActiveMissions[i] = new ActiveMission(tmpMissionType,
									missionValue,
									tmpLevelID, 
									GetMissionTriggerType((int)tmpMissionType));
							
								int missionIndex = GetMissionIndexForMissionPerLevel((int)tmpMissionType, tmpLevelID) - 1;
								if (missionIndex <= 10) {
									EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_drawn, tmpMissionType, missionValue, tmpLevelID);
								}
							    ExponeaManager.Instance.TrackMissionEvent(
								     currentActiveMissions[i].type.ToString()
								    ,currentActiveMissions[i].GetDescription()
								    ,currentActiveMissions[i].triggerValue
								    ,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
								    ,currentActiveMissions[i].reward
								    ,ExponeaManager.MissionActionType.receive
							    );
							}
                        }

						// Reached after every branch that does not hit the continue above, so the
						// slot counts as filled.
						missionCreated = true;
						break;
					}
					if (missionCreated) {
						i++;
					} else {
						Debug.LogError("[GalmeLor] wd exp, i = " + i + ", usedLevels.Length = " + usedLevels.Length);
					}
				}

			}
			catch (Exception ex) {
				Debug.LogError("[GalmeLor] Eeeexception! Message = " + ex.Message + ", Data = " + ex.Data + ", StackTrace = " + ex.StackTrace);
			}
			
			
			
			// Rebuilt from scratch, so only this set's global types are excluded next time.
			lastUsedMissionsData = string.Empty;
			for (int i = 0; i < newMissionsList.Count; i++) {
				lastUsedMissionsData = lastUsedMissionsData + newMissionsList[i] + "|";
            }
			GameDataManager.SetString(GameDataManager.PrefsType.lastUsedMissions, lastUsedMissionsData);
            Debug.Log("lastUsedMissionsData SetString: " + lastUsedMissionsData);
            
			// Done after all draws and before saving, so the saved order is the order after
			// Randomize.
			currentActiveMissions.Randomize();

			// Persists the new set and the board state straight away, so a restart reloads it
			// rather than drawing again.
			SaveMissionsData();
        }
        else
        {//load array from missionsData

			Debug.Log("___MissionsManager___ 1 forceNew = " + forceNew);
			
			// SaveMissionsData ends every entry with "|", so four missions split into five
			// elements with an empty last one; only the first constMissionsCount are read.
			string[] missionsDataTab = missionsData.Split('|');

            for (int i = 0; i < currentActiveMissions.Length; i++)
            {
				if (!string.IsNullOrEmpty(missionsDataTab[i])) {
					   currentActiveMissions[i] = new ActiveMission(missionsDataTab[i]);
				}
            }
        }

        // Builds a numbered debug list of the active descriptions.
        string tmpString = string.Empty;
        for (int i = 0; i < currentActiveMissions.Length; i++)
        {
            tmpString = tmpString + i + ". " + currentActiveMissions[i].GetDescription() + "\n";
        }
        Debug.Log("__\n" + tmpString);

        missionBoardController.UpdateBoard();
    }

    
    /// <summary>
    /// Serializes each slot with GetDataString followed by "|", writes the result to the
    /// missionsData pref, then refreshes icons, the board and the saved timer prefs. Every
    /// mission-changing method in this class ends here.
    /// </summary>
    public void SaveMissionsData()
    {
        string dataString = string.Empty;
        for(int i =0; i <currentActiveMissions.Length; i++)
        {
            dataString += currentActiveMissions[i].GetDataString() + "|";
        }

        GameDataManager.SetString(GameDataManager.PrefsType.missionsData, dataString);

        if (PluginsBinding.Instance.galmelorDebug) {
            Debug.LogError("[GalmeLor] ___MissionsManager___ SaveMissionsData: " + dataString);
        }
        missionBoardController.UpdateMissionsIcons();

        missionBoardController.UpdateBoard();

        missionBoardController.SaveTimePrefs();
    }

    /// <summary>
    /// An empty string here is what makes PrepareRandomMissions draw a new set.
    /// </summary>
    private string LoadMissionsData()
    {
        string dataString = GameDataManager.GetString(GameDataManager.PrefsType.missionsData, string.Empty);

        if (PluginsBinding.Instance.galmelorDebug) {
            Debug.LogError("[GalmeLor] ___MissionsManager___ LoadMissionsData: " + dataString);
        }

        return dataString;
    }

    /// <summary>
    /// Marks one slot collected, refreshes its two board frames and saves. Then it grants a fixed
    /// 100 experience and the mission's diamond reward, and tracks the collection. Nothing here
    /// checks isDone or an earlier collection.
    /// </summary>
    public void CollectMission(int missionIndex)
    {
        currentActiveMissions[missionIndex].isCollected = true;
        missionBoardController.missionFrames[missionIndex].UpdateView(currentActiveMissions[missionIndex]);
        missionBoardController.gameOverMissionFrames[missionIndex].UpdateView(currentActiveMissions[missionIndex]);

        // The board is saved after every collection, the last one included; a new set is drawn
        // only when the missions timer runs out (MissionsBoardController.Update).
        SaveMissionsData();

        // Experience is added through the property, so it is persisted on its own as well.
        ExperiencePoints = ExperiencePoints + 100;

        missionBoardController.UpdateMissionsIcons();


        // Diamonds live on the board controller, whose setter holds the stored balance.
        missionBoardController.Diamonds = missionBoardController.Diamonds +
                                          currentActiveMissions[missionIndex].reward;


        EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, 
            EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete,
            currentActiveMissions[missionIndex].reward);
		
		ExponeaManager.Instance.TrackMissionEvent(
			 currentActiveMissions[missionIndex].type.ToString()
			,currentActiveMissions[missionIndex].GetDescription()
			,currentActiveMissions[missionIndex].triggerValue
			,LevelManager.Instance.GetLevelName(currentActiveMissions[missionIndex].levelID)
			,currentActiveMissions[missionIndex].reward
			,ExponeaManager.MissionActionType.collect
		);

		ExponeaManager.Instance.TrackRewardEvent(
			 ExponeaManager.RewardName.diamonds
			,ExponeaManager.RewardCauseType.mission_collect
			,currentActiveMissions[missionIndex].reward
		);
    }

    /// <summary>
    /// Rolls back the value index of each undone mission before drawing a new set. The same target
    /// then comes back the next time that type, or that type and level, is drawn. Example: a turns
    /// mission drawn at index 2 (180) stored 3; rollback returns it to 2, so the next turns mission
    /// asks for 180 again.
    /// </summary>
    public void GenerateNewMissions()
    {
	    // When every mission is done, no index is rolled back and no fail event is sent.
	    if (!AllMissionsAreDone)
	    {
	        for (int i = 0; i < currentActiveMissions.Length; i++) {
	            if (!currentActiveMissions[i].isDone) {
	            	// Scope picks which stored index key is rolled back: per-level or global.
	            	switch (currentActiveMissions[i].missionScope) {
					case MissionScope.perLevel: {
	            		ReverseMissionValueIndexForMissionPerLevel((int) currentActiveMissions[i].type, currentActiveMissions[i].levelID);
	            		break;
					}
					case MissionScope.global: {
	            		ReverseMissionValueIndex((int) currentActiveMissions[i].type);
						break;
					}
					default:break;
	            	}
					
					EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_fail, currentActiveMissions[i].type,
						currentActiveMissions[i].triggerValue, currentActiveMissions[i].levelID);
					ExponeaManager.Instance.TrackMissionEvent(
						 currentActiveMissions[i].type.ToString()
						,currentActiveMissions[i].GetDescription()
						,currentActiveMissions[i].triggerValue
						,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
						,currentActiveMissions[i].reward
						,ExponeaManager.MissionActionType.fail
					);
	            }
	        }
	    }

        // Forces a new draw even if saved mission data exists.
        PrepareRandomMissions(true);       
    }
    

    /// <summary>
    /// Marks the chosen slot done and skipped, so it no longer blocks AllMissionsAreDone and
    /// AllMissionsAreCollected but pays no reward through AddUncollectedMissionsReward.
    /// </summary>
    public void UnlockMissionByVideoAd()
    {
	    currentActiveMissions[missionToUnlockByVideoAd].isDone = true;
	    currentActiveMissions[missionToUnlockByVideoAd].isSkipped = true;
	    
	    EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_skip, currentActiveMissions[missionToUnlockByVideoAd].type, currentActiveMissions[missionToUnlockByVideoAd].triggerValue, currentActiveMissions[missionToUnlockByVideoAd].levelID);
		ExponeaManager.Instance.TrackMissionEvent(
			 currentActiveMissions[missionToUnlockByVideoAd].type.ToString()
			,currentActiveMissions[missionToUnlockByVideoAd].GetDescription()
			,currentActiveMissions[missionToUnlockByVideoAd].triggerValue
			,LevelManager.Instance.GetLevelName(currentActiveMissions[missionToUnlockByVideoAd].levelID)
			,currentActiveMissions[missionToUnlockByVideoAd].reward
			,ExponeaManager.MissionActionType.skip
		);
		
	    // Re-persists the current experience; no experience is granted for a skipped mission.
	    GameDataManager.SetInt(GameDataManager.PrefsType.exp, ExperiencePoints);
	    
	    // Skipping the last open mission can raise the chest flag the same way completion does.
	    if (AllMissionsAreDone)
	    {
		    GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen, 1);
	    }
        
	    missionBoardController.UnlockMissionByVideoAd();

        SaveMissionsData();
    }

    public string GetMissionToUnlockByVideoAdName()
    {
        return currentActiveMissions[missionToUnlockByVideoAd].GetDescription();
    }

    /// <summary>
    /// The setter only clears the flag; assigning true has no effect, since the flag is raised
    /// elsewhere.
    /// </summary>
    public bool WaitingForOpenChest
    {
        get
        {
            return GameDataManager.GetInt(GameDataManager.PrefsType.chestToOpen) >= 1;
        }
        set
        {
            if (!value)
            {
                GameDataManager.SetInt(GameDataManager.PrefsType.chestToOpen,0);
            }
        }
    }

    /// <summary>
    /// Grants the chest bonus: 100 experience and 100 diamonds, with a particle animation at the
    /// chest position. It does not clear WaitingForOpenChest.
    /// </summary>
    public void CollectRewardForChest()
    {
        ExperiencePoints = ExperiencePoints + 100;
        EventManager.LogResourcessEvent(GACurrencyDef.exp, GAResourceFlowType.Source, 
            EventManager.ResourceItemType.mission, EventManager.ResourceItemID.chest_bonus, 100);

            int diamonds = 100;
            missionBoardController.Diamonds = missionBoardController.Diamonds + diamonds;
            ParticlesManager.Instance.ShowDiamondsAnim(missionBoardController.openChestParticlesTransform.position,
                diamonds, true);
            EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, 
            EventManager.ResourceItemType.mission, EventManager.ResourceItemID.chest_bonus,
            diamonds);
		
		ExponeaManager.Instance.TrackRewardEvent(
			 ExponeaManager.RewardName.diamonds
			,ExponeaManager.RewardCauseType.chest_open
			,diamonds
		);

        missionBoardController.UpdateMissionsIcons();
    }
    
    
    /// <summary>
    /// Sums the rewards of done, uncollected, non-skipped missions and pays them in one diamond
    /// update. The isCollected flags are not changed here.
    /// </summary>
    public void AddUncollectedMissionsReward()
    {
        int tmpReward = 0;
        for (int i = 0; i < currentActiveMissions.Length; i++)
        {
            if (currentActiveMissions[i].isDone && !currentActiveMissions[i].isCollected &&
                !currentActiveMissions[i].isSkipped)
            {
                tmpReward += currentActiveMissions[i].reward;
                EventManager.LogResourcessEvent(GACurrencyDef.diamonds, GAResourceFlowType.Source, 
                    EventManager.ResourceItemType.mission, EventManager.ResourceItemID.mission_complete, currentActiveMissions[i].reward);
			    EventManager.TrackGAEvent(EventManager.GAEventType.MissionSystem_collect_WithLevelUp);
				
                ExponeaManager.Instance.TrackMissionEvent(
                     currentActiveMissions[i].type.ToString()
                    ,currentActiveMissions[i].GetDescription()
                    ,currentActiveMissions[i].triggerValue
                    ,LevelManager.Instance.GetLevelName(currentActiveMissions[i].levelID)
                    ,currentActiveMissions[i].reward
                    ,ExponeaManager.MissionActionType.collect
                );

                ExponeaManager.Instance.TrackRewardEvent(
                     ExponeaManager.RewardName.diamonds
                    ,ExponeaManager.RewardCauseType.mission_collect
                    ,currentActiveMissions[i].reward
                );
            }
        }

        missionBoardController.Diamonds = missionBoardController.Diamonds + tmpReward;
    }

    /// <summary>
    /// Invokes the level-up delegate only when something is subscribed.
    /// </summary>
    public void InvokeLevelUpEvent()
    {
        if (OnPlayerLevelUp != null)
        {
            OnPlayerLevelUp();
        }
    }

    public void BuySmallDiamondsPack()
	{
        PluginsBinding.Instance.BuyProduct(PluginsBinding.ProductName.smallDiamondsPack);
    }
    
    public void BuyMediumDiamondsPack()
	{
        PluginsBinding.Instance.BuyProduct(PluginsBinding.ProductName.mediumDiamondsPack);
    }
    
    public void BuyBigDiamondsPack()
	{
        PluginsBinding.Instance.BuyProduct(PluginsBinding.ProductName.bigDiamondsPack);
    }

    public void BuyDiamondsForVideo()
    {
	    PluginsBinding.Instance.ShowVideo(PluginsBinding.BonusType.addDiamonds, 0.01f);
    }

    /// <summary>
    /// Pack amounts are added to the board's diamond balance; each Add method matches a Buy method
    /// above.
    /// </summary>
    public void AddSmallDiamondsPack()
    {
        missionBoardController.Diamonds = missionBoardController.Diamonds + 7500;
    }
    
    public void AddMediumDiamondsPack()
    {
        missionBoardController.Diamonds = missionBoardController.Diamonds + 15000;
    }
    
    public void AddBigDiamondsPack()
    {
        missionBoardController.Diamonds = missionBoardController.Diamonds + 75000;
    }

    public void AddDiamondsForVideo()
    {
        missionBoardController.Diamonds = missionBoardController.Diamonds + 10;
    }

    /// <summary>
    /// True when the board balance covers the cost, the full balance included.
    /// </summary>
    public bool HasMoney(int diamonds)
    {
        return missionBoardController.Diamonds >= diamonds;
    }

    /// <summary>
    /// No balance check here; callers are expected to use HasMoney first.
    /// </summary>
    public void SpendMoney(int diamonds)
    {
        missionBoardController.Diamonds = missionBoardController.Diamonds - diamonds;
    }
    
    
    /// <summary>
    /// One slot of the active set, persisted as a ';'-separated record by GetDataString and
    /// restored by the string constructor.
    /// </summary>
    [System.Serializable]
    public class ActiveMission
    {
        public MissionType type;
        public int triggerValue;
        public bool isDone;
        public bool isCollected;
        public bool isSkipped;
        public int levelID;
        public int counter;
        /// <summary>
        /// Not part of the saved record, so a restored mission always has the initializer value of
        /// 25.
        /// </summary>
        public int reward = 25;
        public MissionScope missionScope;
        public TriggerType triggerType;

        /// <summary>
        /// Per-level constructor: scope is set to perLevel here, not taken from missionParameters.
        /// isSkipped stays false.
        /// </summary>
        public ActiveMission(MissionType missionType, int val, int level_ID, TriggerType trigger_Type)
        {
            type = missionType;
            triggerValue = val;
            isDone = false;
            isCollected = false;
            levelID = level_ID;
            counter = 0;
            missionScope = MissionScope.perLevel;
            triggerType = trigger_Type;
        }

        /// <summary>
        /// Global constructor: levelID -1 means any level's events count.
        /// </summary>
        public ActiveMission(MissionType missionType, int val, TriggerType trigger_Type)
        {
            type = missionType;
            triggerValue = val;
            isDone = false;
            isCollected = false;
            levelID = -1;
            counter = 0;
            missionScope = MissionScope.global;
            triggerType = trigger_Type;
        }

        /// <summary>
        /// Parses the nine fields in the order GetDataString writes them. On a parse error it logs,
        /// keeps the fields already parsed and leaves the rest at their defaults.
        /// </summary>
        public ActiveMission(string data)
        {
            string[] tabData = data.Split(';');

            try
            {
                type = (MissionType) int.Parse(tabData[0]);
                triggerValue= int.Parse(tabData[1]);
                isDone = bool.Parse(tabData[2]);
                isCollected = bool.Parse(tabData[3]);
                levelID = int.Parse(tabData[4]);
                counter = int.Parse(tabData[5]);
                missionScope = (MissionScope) int.Parse(tabData[6]);
                triggerType = (TriggerType) int.Parse(tabData[7]);
                // The ninth field is required; a record with only eight fields throws on this
                // index and ends in the catch, with the first eight fields already set.
                isSkipped = bool.Parse(tabData[8]);
            }
            catch (Exception ex)
            {
                Debug.LogError("___MissionsManager___ ActiveMission constructor Exception " + ex.Message + ", data = " + data + ", dataTab.Length = " + tabData.Length);
            }
        }

        /// <summary>
        /// Example: an unfinished global turns mission with target 60 gives
        /// "4;60;False;False;-1;0;1;1;False". Enums are written as ints and bools as True/False,
        /// which bool.Parse reads back.
        /// </summary>
        public string GetDataString()
        {
            return ((int) type) + ";" +
                   triggerValue + ";" +
                   isDone + ";" +
                   isCollected + ";" +
                   levelID + ";" +
                   counter + ";" +
                   (int) missionScope + ";" +
                   (int) triggerType + ";" +
                   isSkipped;
        }

		/// <summary>
		/// Looks up the translated template by the mission type index, then fills the placeholders.
		/// Global missions have no level, so only the value is filled.
		/// </summary>
		public string GetTranslatedDescription()
		{
			switch(missionScope) {
			case MissionScope.perLevel: {//something for current level
				return Translator.GetValidatedString(missionDescriptionKeys[(int) type])
					.Replace(levelPlaceholder, LevelManager.Instance.GetTranslatedLevelName(levelID))
						.Replace(valuePlaceholder, triggerValue.ToString());
			}
			case MissionScope.global: {//something for each level like mission to jump
				return Translator.GetValidatedString(missionDescriptionKeys[(int) type])
					.Replace(valuePlaceholder, triggerValue.ToString());
			}
			default: {
				Debug.LogError("[GalmeLor] Assert error: ActiveMission.GetTranslatedDescription; missionScope = " + missionScope);
				return string.Empty;
			}
			}//switch
		}

        /// <summary>
        /// Same as GetTranslatedDescription but uses the untranslated English templates, indexed by
        /// (int)type, and the untranslated level name; analytics and debug logs use this form.
        /// </summary>
        public string GetDescription()
        {
            switch(missionScope) {
            case MissionScope.perLevel: {//something for current level
                return missionDescription[(int) type]
                    .Replace(levelPlaceholder, LevelManager.Instance.GetLevelName(levelID))
                        .Replace(valuePlaceholder, triggerValue.ToString());
            }
            case MissionScope.global: {//something for each level like mission to jump
                return missionDescription[(int) type]
                    .Replace(valuePlaceholder, triggerValue.ToString());
            }
            default: {
                Debug.LogError("[GalmeLor] Assert error: ActiveMission.GetDescription; missionScope = " + missionScope);
                return string.Empty;
            }
            }//switch
        }

        /// <summary>
        /// Changes the counter only when the event belongs to this mission: a per-level mission
        /// needs the same level and the counter type must match the mission type. hardSet replaces
        /// the counter, otherwise val is added. Every accepted event then re-checks completion.
        /// </summary>
        public void ApplyAddCounter(CounterType counterType, int val, int _levelID, bool hardSet)
        {
            // A per-level mission ignores events from other levels; global missions accept events
            // from every level.
            if (missionScope == MissionScope.perLevel && levelID != _levelID)
            {
                if (counterType == CounterType.winWithoutMusic)
                {
                    Debug.LogError("KURWA: missionScope = " + missionScope + ", levelID = " + levelID + ", _levelID = " + _levelID);
                }
                return;
            }

            // Each case lets exactly one mission type through; every other type returns unchanged.
            switch (counterType)
            {
                case CounterType.tapPerfect:
                    if (type != MissionType.Make_X_perfect_gold_taps_in_total) {
                        return;
                    }
                    break;
                case CounterType.tapGood:
                    if (type != MissionType.Make_X_medium_orange_taps_in_total) {
                        return;
                    }
                    break;
                case CounterType.tabBad:
                    if (type != MissionType.Make_X_bad_red_taps_in_total) {
                        return;
                    }
                    break;
                case CounterType.combo:
                    if (type != MissionType.Make_at_least_combo_Y_in_level_X) {
                        return;
                    }
                    break;
                case CounterType.turn:
                    if (type != MissionType.Make_X_turns_in_total) {
                        return;
                    }
                    break;
                case CounterType.brick:
                    if (type != MissionType.Travel_X_tiles_in_total) {
                        return;
                    }
                    break;
                case CounterType.jump:
                    if (type != MissionType.Make_X_jumps_in_total) {
                        return;
                    }
                    break;
                case CounterType.crowns:
                    if (type != MissionType.Get_exctatly_X_crowns_in_level_Y) {
                        return;
                    }
                    break;
                case CounterType.finishPercent:
                    if (type != MissionType.Finish_Level_X_for_at_least_Y_percent) {
                        return;
                    }
                    break;
                case CounterType.winWithoutMusic:
                    if (type != MissionType.Turn_down_music_in_settings_and_finish_level_Y) {
                        return;
                    }
                    break;
                case CounterType.teleport:
                    if (type != MissionType.Make_X_teleports_in_total) {
                        return;
                    }
                    break;
            }
            
            if (hardSet)
            {
                counter = val;
            }
            else
            {
                counter += val;
            }

            CheckIfIsDone();
        }

        /// <summary>
        /// Sets isDone according to triggerType. For the range triggers the counter is clamped to
        /// the target, so progress never shows past 100%. isCollected is reset on every check.
        /// </summary>
        private void CheckIfIsDone()
        {
            switch(triggerType) {
            // An exact trigger completes only on an equal count. Example: a crowns target of 3
            // completes when the counter is set to 3, and not when it is set to 2 or 4.
            case TriggerType.exactly: {
                if (counter == triggerValue)
                {
                    isDone = true;
                }
                break;
            }
            
            // Example: target 60 with the counter reaching 65 is stored as 60 and done.
            case TriggerType.exactlyOrBiggerThan: {
                if (counter >= triggerValue)
                {
                    counter = triggerValue;
                    isDone = true;
                }
                break;
            }
                
            
            case TriggerType.exactlyOrLowerThan: {
                if (counter <= triggerValue)
                {
                    counter = triggerValue;
                    isDone = true;
                }
                break;
            }
            
            default:break;
            }
            
            // Runs on every accepted event, whether or not the mission just completed.
            isCollected = false;
        }
        
        /// <summary>
        /// Whole percent toward the target for "at least" missions only, e.g. 30 of 60 gives 50;
        /// the other trigger types always report 0.
        /// </summary>
        public int GetMissionProgress()
        {
            if (triggerType == TriggerType.exactlyOrBiggerThan)
            {
                return (int) (((float)counter/triggerValue) * 100);
            }

            return 0;
        }
        
        /// <summary>
        /// "counter/target" text for "at least" missions, otherwise an empty string.
        /// </summary>
        public string GetMissionProgressString()
        {
            if (triggerType == TriggerType.exactlyOrBiggerThan)
            {
                return counter + "/" + triggerValue;
            }

            return string.Empty;
        }
    }
}
