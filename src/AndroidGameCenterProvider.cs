/*
 * Bridges the game to Google Play Games through the Play Games plugin and Unity's Social API, and
 * turns each asynchronous plugin callback into a C# event that the rest of the game subscribes to.
 * Initialize must run first: it builds the client configuration, with or without saved games, and
 * activates the platform so that Social calls reach Play Games. Showing leaderboards or
 * achievements while signed out starts a login, then retries through a success handler that
 * removes itself. Cloud saves run as open then commit, and loads as open then read. Between those
 * asynchronous steps, the pending bytes and cover image wait in fields. When the game resumes
 * after an external screen was opened, a delayed check for sign-in runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using PM.Settings;
using PM.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Must sit on a GameObject, because OnApplicationPause and StartCoroutine rely on the
/// MonoBehaviour lifecycle.
/// </summary>
public class AndroidGameCenterProvider : MonoBehaviour
{
    /// <summary>
    /// Raised only from LogIn's callback. Besides outside subscribers, the show methods attach
    /// one-shot handlers here so they can retry after a successful login.
    /// </summary>
    public event AdAction LoginInGCSuccessfullEvent;
    public event AdAction LoginInGCFailEvent;
    public event AdAction SignOutEvent;
    public event AdActionDoubleString GetWorldRankWithLeaderboardKeyEvent;
    public event AdActionDoubleString GetBestRankWithLeaderboardEvent;
    public event AdActionString GetWorldRankSucesfullEvent;
    public event AdAction GetWorldRankFailEvent;
    /// <summary>
    /// Raised just before the leaderboard, achievement and saved-game selection screens are opened.
    /// </summary>
    public event AdAction FalseBackFromBackgroundEvent;

    public event AdActionString GetBestRankSuccessEvent;
    public event AdAction GetBestRankFailEvent;

    /// <summary>
    /// Carries the number of saved games found by CheckCloudSaves.
    /// </summary>
    public event AdActionInt CheckCloudSuccessEvent;
    public event AdAction CheckCloudFailEvent;
    /// <summary>
    /// Carries the raw bytes read from the opened saved game, as the service returned them.
    /// </summary>
    public event AdAction<byte[]> LoadCloudSuccessEvent;
    public event AdAction LoadCloudFailEvent;
    public event AdAction SaveCloudSuccessEvent;
    public event AdAction SaveCloudFailEvent;
    public event AdAction DeleteCloudFailEvent;
    public event AdAction DeleteCloudSuccessEvent;
    /// <summary>
    /// Carries the filename of the save picked in the selection screen.
    /// </summary>
    public event AdActionString SelectCloudSuccessEvent;
    public event AdAction SelectCloudFailEvent;



    /// <summary>
    /// Writes the outcome to PlayerPrefs under GPGS_ENABLED before notifying listeners, so a
    /// listener that reads the key sees the new value. The value is 1 here and 0 on failure or
    /// sign-out. AndroidUtilitiesManager.Instance.DataSeat runs after either outcome.
    /// </summary>
    protected void OnLoginInGCSuccessfull()
    {
        PMLogger.Log("GPGS LogIN SUCCESS");
        PlayerPrefs.SetInt("GPGS_ENABLED", 1);
        if (LoginInGCSuccessfullEvent != null)
        {
            LoginInGCSuccessfullEvent();
        }
     
        AndroidUtilitiesManager.Instance.DataSeat();
    }

    protected void OnLoginInGCFail()
    {
        PMLogger.Log("GPGS LogIN FAILED");
        PlayerPrefs.SetInt("GPGS_ENABLED", 0);
        LoginInGCSuccessfullEvent -= HandleShowLeaderboardsLoginInGCSuccessfullEvent;
        LoginInGCSuccessfullEvent -= HandleShowLeaderboardLoginInGCSuccessfullEvent;
        LoginInGCSuccessfullEvent -= HandleShowAchievementsLoginInGCSuccessfullEvent;
        if (LoginInGCFailEvent != null)
        {
            LoginInGCFailEvent();
        }
    
        AndroidUtilitiesManager.Instance.DataSeat();
    }

    /// <summary>
    /// Clears GPGS_ENABLED without touching the platform. LogOut calls it after SignOut, and the
    /// resume check calls it when authentication is found missing.
    /// </summary>
    protected void OnSignedOut()
    {
        PMLogger.Log("PLAYER SIGNED OUT");
        PlayerPrefs.SetInt("GPGS_ENABLED", 0);
        if (SignOutEvent != null)
        {
            SignOutEvent();
        }
    }

    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }

    /// <summary>
    /// Fires two events for one result. One carries only the score; the other also carries the
    /// leaderboard converted with PluginManager.GetLocalParameterKey, so listeners can take
    /// whichever form they need.
    /// </summary>
    protected void OnGetWorldRankSucesfull(string score, string leaderboard)
    {
        if (GetWorldRankSucesfullEvent != null)
        {
            GetWorldRankSucesfullEvent(score);
        }

        if( GetWorldRankWithLeaderboardKeyEvent != null )
        {
            GetWorldRankWithLeaderboardKeyEvent(score, PluginManager.GetLocalParameterKey(leaderboard));
        }
    }

    protected void OnGetWorldRankFail()
    {
        if( GetWorldRankFailEvent != null )
        {
            GetWorldRankFailEvent();
        }
    }

    /// <summary>
    /// Uses the same two-event pattern as the world rank result, here for the best rank.
    /// </summary>
    protected void OnGetBestRankSuccess(string score, string leaderboard)
    {
        if (GetBestRankSuccessEvent != null)
        {
            GetBestRankSuccessEvent(score);
        }

        if (GetBestRankWithLeaderboardEvent != null)
        {
            GetBestRankWithLeaderboardEvent(score, PluginManager.GetLocalParameterKey (leaderboard));
        }
    }

    protected void OnGetBestRankFail()
    {
        if (GetBestRankFailEvent != null)
        {
            GetBestRankFailEvent();
        }
    }

    /// <summary>
    /// Checks Instance for null before asking, so it returns false rather than throwing when the
    /// platform has no instance.
    /// </summary>
    public bool IsSignedIn()
    {
        return PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// Set when an external leaderboard or achievement screen is opened. OnApplicationPause reads
    /// it on resume, and the coroutine clears it after its single check.
    /// </summary>
    bool shouldCheckIfUserIsLoggedIn;

    /// <summary>
    /// Waits one second after the resume before checking, then reports a lost session through
    /// OnSignedOut. The flag is cleared either way, so later resumes do not check again until
    /// another screen is opened.
    /// </summary>
    IEnumerator CheckIfUserLoggedOutManualy()
    {
        yield return StartCoroutine(PMUtils.WaitForSecondsRealTime (1f));

        if (!IsSignedIn())
        {
            OnSignedOut();
        }

        shouldCheckIfUserIsLoggedIn = false;
    }

    /// <summary>
    /// Must run before any other call, since every method here goes through
    /// PlayGamesPlatform.Instance or the Social API. A null parent leaves the object where it is in
    /// the hierarchy.
    /// </summary>
    public void Initialize( Transform parent )
    {
        if( parent != null )        
            this.transform.parent = parent;

        bool useCloudSave = false;

        // When the manifest asset is present, it alone decides cloud saving. The PM_USE_CLOUD_SAVE
        // parameter is consulted only when the asset is missing or of another type, because the
        // as-cast then yields null.
        AndroidManifestDefinition manifest = Resources.Load("AndroidManifestDefinition") as AndroidManifestDefinition;

        if (manifest != null)
        {
            PMLogger.Log("AndroidManifestDefinition OK - using it");
            useCloudSave = manifest.isUsingCloudSave;
        }
        else
        {
            PMLogger.Log("AndroidManifestDefinition INVALID - using PM_USE_CLOUD_SAVE");
            // ToUpper makes the match case-insensitive, so "true", "True" and "TRUE" all enable
            // cloud saving. Any other value leaves it off.
            if (PluginManager.GetParameter("PM_USE_CLOUD_SAVE").ToUpper() == "TRUE")
            {
                useCloudSave = true;
            }
        }

        if (useCloudSave)
        {
            PMLogger.Log("[PM] [PGP] Start Initialization of Google Play Games Services with Cloud Save");
            // The saved-game calls in the cloud-save region depend on the configuration having
            // saved games enabled here.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(config);
        }
        else
        {
            PMLogger.Log("[PM] [PGP] Start Initialization of Google Play Games Services without Cloud Save");
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
        }

        if (PMLogger.DEBUG)
        {
            PlayGamesPlatform.DebugLogEnabled = true;
        }
        else
        {
            PlayGamesPlatform.DebugLogEnabled = false;
        }
        
        // Activate makes Play Games the active Social platform, so the Social.ReportScore,
        // Authenticate and Show UI calls below are handled by it.
        PlayGamesPlatform.Activate();
    }

    public void Initialize()
    {
        Initialize(null);   
    }

    /// <summary>
    /// The leaderboardId is a local parameter key, not a service ID. It is mapped through
    /// PluginManager.GetLocalParameter before reporting, and the report's result is ignored.
    /// </summary>
    public void ReportScore( int score, string leaderboardId ) //report score to a leaderboard
    {
        string leaderboard = PluginManager.GetLocalParameter(leaderboardId);

        Social.ReportScore(score, leaderboard, success => { });
    }

    public string GetGameCenterPlayerName()
    {
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    /// <summary>
    /// Authenticate is asynchronous. The outcome arrives later in the callback, which passes it to
    /// the success or failure handler and from there to the events.
    /// </summary>
    public void LogIn()//login to Android 
    {
        PMLogger.Log("AndroidGameCenterProvider LogIn Android");
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                OnLoginInGCSuccessfull();
            }
            else
            {
                OnLoginInGCFail();
            }
        });
    }

    /// <summary>
    /// Does nothing when not signed in, so SignOutEvent is raised only for an actual sign-out.
    /// </summary>
    public void LogOut() // logout from Android 
    {
        if (IsSignedIn())
        {
            PMLogger.Log("AndroidGameCenterProvider LogOut Android");
            PlayGamesPlatform.Instance.SignOut();
            OnSignedOut();
        }
    }

    public void GetWorldRank(string leaderboard)
    {
        PMLogger.Log("AndroidGameCenterProvider GetWorldRank");
    }

    public bool IsAchievementReached(string achievementId)
    {
        PMLogger.Log("AndroidGameCenterProvider IsAchievementReached");
        return false;
    }

    /// <summary>
    /// When signed out, this stores the time scope, attaches a one-shot handler to the success
    /// event and starts a login. After a successful login, the handler calls back in, now on the
    /// signed-in branch.
    /// </summary>
    public void ShowLeaderboards(LeaderboardTimeScope timeScope)
    {
        if (IsSignedIn())
        {
            PMLogger.Log("SHOWING LEADERBOARDS. PLAYER LOGGED IN");
            OnFalseBackFromBackground();
            // Arms the check that OnApplicationPause runs when the game resumes after this screen.
            shouldCheckIfUserIsLoggedIn = true;

            Social.ShowLeaderboardUI();
        }
        else
        {
            PMLogger.Log("SHOWING LEADERBOARDS. PLAYER NOT LOGGED IN");
            _tempTimeScope = timeScope;
            LoginInGCSuccessfullEvent -= HandleShowLeaderboardsLoginInGCSuccessfullEvent;
            LoginInGCSuccessfullEvent += HandleShowLeaderboardsLoginInGCSuccessfullEvent;
            LogIn();
        }
        
    }

    void HandleShowLeaderboardsLoginInGCSuccessfullEvent()
    {
        // Removes itself before retrying, so a later, unrelated login does not open the screen
        // again.
        LoginInGCSuccessfullEvent -= HandleShowLeaderboardsLoginInGCSuccessfullEvent;
        ShowLeaderboards(_tempTimeScope);
    }

    /// <summary>
    /// Works like ShowLeaderboards but for one board. An ID with no local parameter mapping shows
    /// nothing and is logged only in debug builds.
    /// </summary>
    public void ShowLeaderboard(string leaderboardID, LeaderboardTimeScope timeScope)
    {
        if (IsSignedIn())
        {
            PMLogger.Log("SHOWING LEADERBOARDS. PLAYER LOGGED IN");
            string leaderboardIDFinal;

            if (TryGetLeaderboard(leaderboardID, out leaderboardIDFinal))
            {
                OnFalseBackFromBackground();
                shouldCheckIfUserIsLoggedIn = true;

                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardIDFinal);
            }
        }
        else
        {
            PMLogger.Log("SHOWING LEADERBOARDS. PLAYER NOT LOGGED IN");
            _tempLeaderboardID = leaderboardID;
            _tempTimeScope = timeScope;
            LoginInGCSuccessfullEvent -= HandleShowLeaderboardLoginInGCSuccessfullEvent;
            LoginInGCSuccessfullEvent += HandleShowLeaderboardLoginInGCSuccessfullEvent;
            LogIn();
        }


    }

    /// <summary>
    /// Uses the same self-removing retry as the all-leaderboards handler, with the ID and scope
    /// saved before the login.
    /// </summary>
    void HandleShowLeaderboardLoginInGCSuccessfullEvent()
    {
        LoginInGCSuccessfullEvent -= HandleShowLeaderboardLoginInGCSuccessfullEvent;
        ShowLeaderboard(_tempLeaderboardID, _tempTimeScope);
    }

    public void GetLeaderboardBestScore(string leaderboardId, LeaderboardTimeScope timeScope)
    {
        PMLogger.Log("NOT IMPLEMENTED ON ANDROID: GetLeaderboardBestScore");
    }

    /// <summary>
    /// A percent of exactly 100 unlocks the achievement through ReportProgress. Any other value is
    /// truncated to an int and sent as an increment, so 42.7 becomes 42 steps, not a share of the
    /// total. IDs without a mapping are ignored.
    /// </summary>
    public void ReportAchievement(string achevemenetId, float percent)
    {
        string achievement;

        if (TryGetAchievement(achevemenetId, out achievement))
        {    
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Try report achievement " + achievement + " with percent=" + percent);
            }

            if (percent == 100f)
            {
                Social.ReportProgress(achievement, percent, 
                    (bool success) =>
                    {
                        PMLogger.Log(success ? "Succesfully reported achievement" :
                        "Failed to report achievement");
                    });
            }
            else
            {
                // The cast truncates toward zero: 99.9 gives 99, and 0.5 gives 0.
                int step = (int) percent;
                PlayGamesPlatform.Instance.IncrementAchievement(achievement, step,
                    (bool success) =>
                    {
                        PMLogger.Log(success ? "Succesfully reported progress in achievement" :
                        "Failed to report progress");
                    });
            }
        }
       
    }

    /// <summary>
    /// Sends the step count as an increment of the achievement and discards the callback result.
    /// </summary>
    public void ReportAchievement(string achievementID, int step)
    {
        string achievement;
 
        if (TryGetAchievement(achievementID, out achievement))
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Try report achievement " + achievement + " with step=" + step);
            }

            PlayGamesPlatform.Instance.IncrementAchievement(achievement, step, success =>
                {
                });
        }
     
    }

    public void ResetAchievements()
    {
        PMLogger.Log("NOT IMPLEMENTED ON ANDROID: ResetAchievements");
    }

    public void ShowAchievements()
    {
        if (IsSignedIn())
        {
            PMLogger.Log("SHOWING ACHIEVEMENTS. PLAYER LOGGED IN");
            OnFalseBackFromBackground();
            shouldCheckIfUserIsLoggedIn = true;
            Social.ShowAchievementsUI();
        }
        else
        {
            PMLogger.Log("SHOWING ACHIEVEMENTS. PLAYER NOT LOGGED IN");
            // No arguments need saving here, so after login the handler simply calls
            // ShowAchievements again.
            LoginInGCSuccessfullEvent -= HandleShowAchievementsLoginInGCSuccessfullEvent;
            LoginInGCSuccessfullEvent += HandleShowAchievementsLoginInGCSuccessfullEvent;
            LogIn();
        }
    }

    void HandleShowAchievementsLoginInGCSuccessfullEvent()
    {
        LoginInGCSuccessfullEvent -= HandleShowAchievementsLoginInGCSuccessfullEvent;
        ShowAchievements();
    }

    #region GooglePlayGames CloudSave

    /// <summary>
    /// Requests every saved game, answered from the cache when possible, and the count arrives in
    /// OnSavedCallback. The catch covers only exceptions the call throws synchronously, not
    /// failures reported later through the callback status.
    /// </summary>
    public void CheckCloudSaves()
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        
        try
        {
            savedGameClient.FetchAllSavedGames(DataSource.ReadCacheOrNetwork,
                      OnSavedCallback);
        }
        catch (Exception ex)
        {
                PMLogger.Log("CheckCloudSaves: ex.Message = " + ex.Message);
                if (CheckCloudFailEvent != null)
                {
                    CheckCloudFailEvent();
                }
        }
    }

    /// <summary>
    /// Only Success counts; every other status raises CheckCloudFailEvent. The list is read only on
    /// success.
    /// </summary>
    public void OnSavedCallback(SavedGameRequestStatus status, List<ISavedGameMetadata> listSaveGames)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if ( PMLogger.DEBUG )
                PMLogger.Log("-----> OnSavedCallback SUCCESS " + listSaveGames.Count);
                       

            if (CheckCloudSuccessEvent != null)
            {
                CheckCloudSuccessEvent(listSaveGames.Count);
            }
        }
        else
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> OnSavedCallback FAILED OR CANCELED");

            if (CheckCloudFailEvent != null)
            {
                CheckCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Shows at most five saves, with creating and deleting disabled in the screen itself, so
    /// deleting goes through DeleteSaveGame. The chosen filename comes back through
    /// OnSavedGameSelected.
    /// </summary>
    public void ShowSelectUI()
    {
        // allow 5 saved Game associated account
        uint maxNumToDisplay = 5;
        bool allowCreateNew = false;
        bool allowDelete = false;

        OnFalseBackFromBackground();

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        savedGameClient.ShowSelectSavedGameUI("Select saved game",
                                              maxNumToDisplay,
                                              allowCreateNew,
                                              allowDelete,
                                              OnSavedGameSelected);
    }

    /// <summary>
    /// Deleting needs opened metadata, so the file is opened first, reading only from the network
    /// and keeping the original version on conflict. The delete itself happens in
    /// OnDeletedGameOpened.
    /// </summary>
    public void DeleteSaveGame(string fileName)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        savedGameClient.OpenWithAutomaticConflictResolution(fileName,
            DataSource.ReadNetworkOnly,
            ConflictResolutionStrategy.UseOriginal,
            OnDeletedGameOpened);
    }

    public void OnDeletedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        if (status == SavedGameRequestStatus.Success)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> DELETED GAME OPENED SUCCESS");

            

            // Delete takes no callback, so the success event below means the delete was issued,
            // not confirmed.
            savedGameClient.Delete(game);

            if (DeleteCloudSuccessEvent != null)
            {
                DeleteCloudSuccessEvent();
            }
        }
        else
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> DELETED GAME SELECTED FAILED");

            if (DeleteCloudFailEvent != null)
            {
                DeleteCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Any status other than a selection, including the player backing out, raises
    /// SelectCloudFailEvent.
    /// </summary>
    public void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
        if (status == SelectUIStatus.SavedGameSelected)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME SELECTED SUCCESS");

            
            if (SelectCloudSuccessEvent != null)
            {
                SelectCloudSuccessEvent(game.Filename);
            }
        }
        else
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME SELECTED FAILED OR CANCELED");

            if (SelectCloudFailEvent != null)
            {
                SelectCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Holds the bytes for the save in progress between OpenSavedGame and OnSavedGameOpened, since
    /// the open callback does not carry them.
    /// </summary>
    byte[] dataSave;

    public void SaveGame(string fileName, byte[] data)
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("-----> Call SaveGame");

        dataSave = data;

        OpenSavedGame(fileName);

    }

    /// <summary>
    /// Optional cover image for the next commit. It stays null unless the three-argument SaveGame
    /// sets it, and the commit clears it after use.
    /// </summary>
    private byte[] _texData;

    public void SaveGame(string fileName, byte[] data, byte[] texture)
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("-----> Call SaveGame");

        dataSave = data;
        // Copies the texture bytes, so later changes to the caller's array do not alter the image
        // sent with the commit.
        _texData = new byte[texture.Length];
        Array.Copy(texture, _texData, texture.Length);
        OpenSavedGame(fileName);

    }

    /// <summary>
    /// Opens with network-only reads and UseOriginal conflict resolution, then continues the save
    /// in OnSavedGameOpened.
    /// </summary>
    void OpenSavedGame(string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        byte[] data = dataSave;

        savedGameClient.OpenWithAutomaticConflictResolution(filename,
            DataSource.ReadNetworkOnly,
            ConflictResolutionStrategy.UseOriginal,
            (status, game) => { dataSave = data; OnSavedGameOpened(status, game); });
    }

    /// <summary>
    /// On success, the stored dataSave is committed. If the open fails, the save ends with
    /// SaveCloudFailEvent and nothing is written.
    /// </summary>
    public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME OPENED SUCCESS");

            SaveGame(game, dataSave);

        }
        else
        {
            // handle error
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME SELECTED FAILED");

            _texData = null;

            if (SaveCloudFailEvent != null)
            {
                SaveCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Builds the metadata change: a description stamped with the local time and, only when
    /// _texData is set, the PNG cover. CommitUpdate is asynchronous and reports through
    /// OnSavedGameWritten.
    /// </summary>
    public void SaveGame(ISavedGameMetadata game, byte[] savedData)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
            .WithUpdatedDescription("Saved game at " + DateTime.Now);


        if (_texData != null)
        {
            builder = builder.WithUpdatedPngCoverImage(_texData);
        }

        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);

        // Cleared right after the commit is issued, so a cover is used for one save only, and a
        // later two-argument SaveGame commits without an image.
        _texData = null;
    }

    /// <summary>
    /// Final step of a save. SaveCloudSuccessEvent fires only here, so listeners hear of success
    /// only once the write is reported as done.
    /// </summary>
    public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME WRITTEN SUCCESS");

            if (SaveCloudSuccessEvent != null)
            {
                SaveCloudSuccessEvent();
            }
        }
        else
        {
            // handle error
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME WRITTEN FAILED");

            if (SaveCloudFailEvent != null)
            {
                SaveCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Creates a 1024 by 700 texture and reads screen pixels into it. The read area starts at the
    /// bottom-left corner and is clipped to both the screen and the texture size.
    /// </summary>
    public Texture2D getScreenshot()
    {
        Texture2D screenShotTexture = new Texture2D(1024, 700);
        screenShotTexture.ReadPixels(new Rect(0f, 0f, Mathf.Min(Screen.width, screenShotTexture.width), Mathf.Min(Screen.height, screenShotTexture.height)), 0, 0);

        return screenShotTexture;
    }

    Texture2D _screenshot;


    /// <summary>
    /// Starts a load by filename: the file is opened, read in OnLoadGameOpened, and its bytes are
    /// delivered through LoadCloudSuccessEvent.
    /// </summary>
    public void LoadGameData(string fileName)
    {
        if (PMLogger.DEBUG)
            PMLogger.Log("-----> Call LoadGameData");

        OpenLoadGame(fileName);

    }


    void OpenLoadGame(string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        savedGameClient.OpenWithAutomaticConflictResolution(filename,
            DataSource.ReadNetworkOnly,
            ConflictResolutionStrategy.UseOriginal,
            OnLoadGameOpened);
    }

    /// <summary>
    /// If the open fails, LoadCloudFailEvent is raised without attempting a read, and the status is
    /// added to the debug log.
    /// </summary>
    public void OnLoadGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME OPENED SUCCESS");

            LoadGameData(game);


        }
        else
        {
            // handle error
            if (PMLogger.DEBUG)
                PMLogger.Log("-----> SAVED GAME SELECTED FAILED" + status);

            if (LoadCloudFailEvent != null)
            {
                LoadCloudFailEvent();
            }
        }
    }

    /// <summary>
    /// Reads the whole saved payload of opened metadata, and the result comes back in
    /// OnLoadGameDataRead.
    /// </summary>
    public void LoadGameData(ISavedGameMetadata game)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        savedGameClient.ReadBinaryData(game, OnLoadGameDataRead);
    }

    /// <summary>
    /// Open and read failures both end in the same LoadCloudFailEvent, so listeners cannot tell
    /// which step failed.
    /// </summary>
    public void OnLoadGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (LoadCloudSuccessEvent != null)
            {
                LoadCloudSuccessEvent(data);
            }
        }
        else
        {
            if (LoadCloudFailEvent != null)
            {
                LoadCloudFailEvent();
            }
            PMLogger.Log("read game error");
        }
    }

    #endregion

    /// <summary>
    /// A null lookup means the key is absent from the local parameters file. Any other value counts
    /// as found and is passed to the service unchanged.
    /// </summary>
    bool TryGetLeaderboard(string leaderboardId, out string leaderboard)
    {
        leaderboard = PluginManager.GetLocalParameter(leaderboardId);

        if (leaderboard == null)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Plugin Manager dont have leaderboard=" + leaderboardId + " in file with local parameters, please add this tag to local parameters file");
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Does the same lookup as TryGetLeaderboard for achievement keys. Both leave null in the out
    /// value when the key is missing.
    /// </summary>
    bool TryGetAchievement(string achievementId, out string achievement)
    {
        achievement = PluginManager.GetLocalParameter(achievementId);

        if (achievement == null)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Plugin Manager dont have achievement=" + achievementId + " in file with local parameters, please add this tag to local parameters file");
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unity calls this with false on resume. Only a resume after an external screen armed the flag
    /// starts the delayed sign-in check.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (shouldCheckIfUserIsLoggedIn)
            {
                StartCoroutine(CheckIfUserLoggedOutManualy());
            }
        }
    }

    /// <summary>
    /// These hold the arguments of a show call across the asynchronous login, so the retry handler
    /// can repeat it.
    /// </summary>
    LeaderboardTimeScope _tempTimeScope;

    string _tempLeaderboardID;
}
