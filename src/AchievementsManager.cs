/*
 * Turns game events into platform achievement reports. Init subscribes to level wins on
 * GameManager and level-ups on MissionsManager, and both handlers funnel into ReportAchievement.
 * That method maps the enum value to a key string by position, skips achievements PluginManager
 * already marks as reached, and forwards the progress as a percentage. In the editor a TextMesh
 * briefly shows the name of each fully completed achievement. Init is guarded so that the Instance
 * getter and Start can both call it without subscribing twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// Add new achievements here!
    /// </summary>
    public enum AchievementType
    {
        complete_all_levels ,
        complete_Ocean_level ,
        complete_Island_level ,
        complete_Castle_level ,
        complete_Desert_level ,
        complete_Lava_level ,
        complete_Winter_level ,
        complete_Cave_level ,
        
        get_lvl_50 ,
        get_lvl_10 ,
        
        turn_down_music_in_settings_and_finish_level,
        
        get_3_crowns_in_Ocean_level ,
        get_3_crowns_in_Island_level ,
        get_3_crowns_in_Castle_level ,
        get_3_crowns_in_Desert_level ,
        get_3_crowns_in_Lava_level ,
        get_3_crowns_in_Winter_level ,
        get_3_crowns_in_Cave_level ,
        
        /// <summary>
        /// LENGTH equals the number of achievements, 18, and matches the length of
        /// achievementsKeysInPlist.
        /// </summary>
        LENGTH ,
    }
    
    /// <summary>
    /// Keys are looked up by the integer value of AchievementType, so entry 0 belongs to
    /// complete_all_levels and entry 17 to get_3_crowns_in_Cave_level; adding or reordering enum
    /// members needs the same change here. Because the field is serialized, values saved on the
    /// component in a scene take precedence over this initializer.
    /// </summary>
    [SerializeField]
    private string[] achievementsKeysInPlist = new string[]{ "DancingBall_ACHI_JobDone" , 
                                                            "DancingBall_ACHI_OceanSwimmer" , 
                                                            "DancingBall_ACHI_IslandGetaway" , 
                                                            "DancingBall_ACHI_TheConqueror" , 
                                                            "DancingBall_ACHI_CamelPower" , 
                                                            "DancingBall_ACHI_Hot" , 
                                                            "DancingBall_ACHI_WinterIsComing" , 
                                                            "DancingBall_ACHI_Spelunker" , 
                                                            "DancingBall_ACHI_WalkingMusicBox" , 
                                                            "DancingBall_ACHI_RhythmIinYourSoul" , 
                                                            "DancingBall_ACHI_DeafEar" , 
                                                            "DancingBall_ACHI_PlentyOfFish" , 
                                                            "DancingBall_ACHI_GrainsOfSand" , 
                                                            "DancingBall_ACHI_FlyTheFlag" , 
                                                            "DancingBall_ACHI_WhoNeedsWater" , 
                                                            "DancingBall_ACHI_WarmFeet" , 
                                                            "DancingBall_ACHI_ILikeSnow" , 
                                                            "DancingBall_ACHI_SoUnderground",
                                                            };
    
    static private AchievementsManager instance;
    
    /// <summary>
    /// Editor-only label: Start destroys it outside the editor, and ReportAchievement shows it
    /// inside the editor.
    /// </summary>
    public TextMesh editorDebug;
    
    private int gamesPlayedTodayCounter;
    
    private int gamesPlayedTotalCounter;
    
    private int tapCounter;
    
    private  float startGameTime;
    
    bool initialized;
    
    static Dictionary<string , int> ti;
    
    /// <summary>
    /// Searches the scene for an existing component and initializes it on first resolution;
    /// OnDestroy resets the cache, so the next access searches again.
    /// </summary>
    public static AchievementsManager Instance
    {
        get
        {
            if (instance == null) 
            {
                instance = FindObjectOfType<AchievementsManager>();
                instance.Init();
            }
            
            return instance;
        }
    }
    
    string GetAchievementKey (AchievementType _type)
    {
        // Casts the enum to its index in the key array; for example, complete_Desert_level is 4
        // and yields the fifth key.
        return achievementsKeysInPlist[(int)_type];
    }
        
    void Init()
    {
        // Both the Instance getter and Start call Init, and this guard keeps the handlers from
        // being attached twice, which would report each achievement twice per event.
        if (initialized)
            return;
        
        initialized = true;

        GameManager.Instance.OnGameLevelWin += HandleGameWin;

        MissionsManager.Instance.OnPlayerLevelUp += HandleOnPlayerLevelUp;

        // Catches players who had already completed every level before this component started
        // listening for wins.
        if ( GameDataManager.Instance.AllLevelsCompleted() )
            ReportAchievement ( AchievementType.complete_all_levels , 1.0f );
    }
    
    void Start()
    {
        if ( !Application.isEditor )
            Destroy ( editorDebug.gameObject );
        Init ();
    }
    
    void HandleOnPlayerLevelUp ()
    {
        // The higher threshold is checked first. Level 50 and above reports only get_lvl_50,
        // while levels 10 to 49 report get_lvl_10.
        if ( MissionsManager.Instance.PlayerLevel >= 50 )
        {
            ReportAchievement ( AchievementType.get_lvl_50 , 1.0f );
        }
        else if ( MissionsManager.Instance.PlayerLevel >= 10 )
        {
            ReportAchievement ( AchievementType.get_lvl_10 , 1.0f );
        }
    }

    void HandleGameWin ()
    {
        // One win event can report several achievements: all levels completed, the current level's
        // completion with its three-crown variant, and the music-off one.
        if ( GameDataManager.Instance.AllLevelsCompleted() )
        {
            ReportAchievement ( AchievementType.complete_all_levels , 1.0f );
        }
        
        // The level achievements also require levelWin; the level name picks which pair to report,
        // and names outside the seven listed report nothing here.
        if ( GameManager.Instance.levelWin == true )
        {
            switch ( LevelManager.Instance.currentLevelInfo.levelName )
            {
                case "Ocean":
                {
                    ReportAchievement ( AchievementType.complete_Ocean_level , 1.0f );
                    // Only a count of exactly 3 qualifies, and the crown achievement is reported
                    // right after that level's completion.
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Ocean_level , 1.0f );
                }
                break;
                
                case "Island":
                {
                    ReportAchievement ( AchievementType.complete_Island_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Island_level , 1.0f );
                }
                break;
                
                case "Castle":
                {
                    ReportAchievement ( AchievementType.complete_Castle_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Castle_level , 1.0f );
                }
                break;
                
                case "Desert":
                {
                    ReportAchievement ( AchievementType.complete_Desert_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Desert_level , 1.0f );
                }
                break;
                
                case "Lava":
                {
                    ReportAchievement ( AchievementType.complete_Lava_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Lava_level , 1.0f );
                }
                break;
                
                case "Winter":
                {
                    ReportAchievement ( AchievementType.complete_Winter_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Winter_level , 1.0f );
                }
                break;
                
                case "Cave":
                {
                    ReportAchievement ( AchievementType.complete_Cave_level , 1.0f );
                    if ( PerfectTimeManager.Instance.CrownsCount == 3 )
                        ReportAchievement ( AchievementType.get_3_crowns_in_Cave_level , 1.0f );
                }
                break;
            }
        }
        
        // Checked outside the levelWin test, so any win event with music off reports it.
        if ( SoundManager.Instance.music_on == false )
        {
            ReportAchievement ( AchievementType.turn_down_music_in_settings_and_finish_level , 1.0f );
        }
    }
    
    void EditorClearDebug()
    {
        editorDebug.gameObject.SetActive ( false );
    }
    
    public void ReportAchievement(AchievementType type , float progress = 1.0f)
    {
        // The label appears only for full progress; cancelling the pending clear restarts the
        // two-second timer, so back-to-back reports keep the newest name visible.
        if ( Application.isEditor && progress == 1.0f )
        {
            editorDebug.gameObject.SetActive ( true );
            editorDebug.text = type.ToString ();
            CancelInvoke ( "EditorClearDebug" );
            Invoke ( "EditorClearDebug" , 2.0f );
        }

        // Achievements already marked as reached are not sent again, although the editor label
        // above still shows them.
        if ( PluginManager.IsAchievementReached ( GetAchievementKey(type) ) )
        {
            Debug.Log ( "IsAchievementReached == true, type = " + type );
            return;
        }

        if ( PM.Utils.PMLogger.DEBUG == true || PluginsBinding.Instance.galmelorDebug == true )
            Debug.Log ( "[GalmeLor] ReportAchievement: " + type + ", progress = " + progress*100 );
        
        
        // Progress is clamped to 0..1 and sent as a percentage, so 0.5 goes out as 50 and 1.3 as
        // 100.
        PluginManager.ReportAchievement ( GetAchievementKey(type) , Mathf.Clamp01( progress ) * 100f );
    }

    private void OnDestroy ()
    {
        // Clears the static cache so that a later Instance access does not return a destroyed
        // component.
        instance = null;
    }
}
