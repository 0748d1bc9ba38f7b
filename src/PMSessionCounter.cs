/*
 * Tracks app sessions in PlayerPrefs: a session number, the total time in game, and the seconds
 * from the session start to the last pause. Initialize first closes a session left from the
 * previous run, using its saved pause offset as its duration. It then starts a new session,
 * raising the events. On pause the offset is saved. A resume after more than endSessionAfterTime
 * seconds ends the session and starts the next one. The getters combine the stored total with the
 * live session.
 */
using System;
using System.Globalization;
using UnityEngine;

public class PMSessionCounter : MonoBehaviour
{

    public event Action SessionFirstRunEvent;
    public event Action SessionStartEvent;
    public event Action SessionEndEvent;

    private DateTime startSessionTime;
    private DateTime startPauseTime;

    private bool sessionActive = false;
    private float duration = 0.0f;
    private float timeInGame = 0.0f;

    /// <summary>
    /// Seconds of pause that end a session. Defaults to 60 and is replaced only by a positive
    /// remote value.
    /// </summary>
    private float endSessionAfterTime = 60.0f;
    /// <summary>
    /// Stays -1 until Initialize runs.
    /// </summary>
    private int sessionNumber = -1;

    public void Initialize(Transform parent)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }

        EndOfSessionOnStartApp();
        StartNewSession();

        // The remote timeout is only applied when this event fires, and until then the default is
        // used.
        PlatformPluginManager.ConfigurationWasChangedEvent += SetConfiguration;
    }

    private void SetConfiguration() 
    { 
        float configSessionTime;
        // Parsed with the invariant culture, so "90.5" reads the same on every device locale.
        // Empty, unparseable, zero and negative values are ignored.
        if (PluginManager.GetRemoteParameter("PM_SESSION_END_TIME") != string.Empty && float.TryParse(PluginManager.GetRemoteParameter("PM_SESSION_END_TIME"), NumberStyles.Float, CultureInfo.InvariantCulture, out configSessionTime) && configSessionTime > 0)
        {
            endSessionAfterTime = configSessionTime;
        }
    }

    /// <summary>
    /// Vytvorenie novej session
    /// </summary>
    private void StartNewSession()
    {
        startSessionTime = DateTime.Now;
        sessionActive = true;
        // Reset to zero, so a session that ends without any pause adds nothing on the next start.
        PlayerPrefs.SetFloat("PM_SESSION_LAST_PAUSE", 0.0f);

        if (PlayerPrefs.HasKey("PM_SESSION_NUMBER"))
        {
            sessionNumber = PlayerPrefs.GetInt("PM_SESSION_NUMBER");
            sessionNumber++;
            PlayerPrefs.SetInt("PM_SESSION_NUMBER", sessionNumber);
            // The stored count is incremented: a stored 4 makes this session 5.
            OnSessionStart();
        }
        else
        {
            //Prvy spustenia aplikacie
            sessionNumber = 1;
            PlayerPrefs.SetInt("PM_SESSION_NUMBER", sessionNumber);
            // On the first run, the first-run event is raised before the start event.
            OnSessionFirstRun();
            OnSessionStart();
        }
    }

    /// <summary>
    /// Uzavretie SessionCounter
    /// </summary>
    private void EndOfSessionAfterPause()
    {
        sessionActive = false;
        // The duration counts from start to pause plus the timeout. A pause 120 s after start with
        // a 60 s timeout adds 180 s.
        duration = (float)(startPauseTime - startSessionTime).TotalSeconds + endSessionAfterTime;
        AddTimeInGame(duration);
        OnSessionEnd();
    }

    /// <summary>
    /// Uzavretie SessionCounter po restarte aplikacie
    /// </summary>
    private void EndOfSessionOnStartApp()
    {
        if (PlayerPrefs.HasKey("PM_SESSION_NUMBER"))
        {
            // Holds the previous session's number while its end event fires. StartNewSession then
            // increments it.
            sessionNumber = PlayerPrefs.GetInt("PM_SESSION_NUMBER");

            sessionActive = false;

            // The previous run's last saved pause offset serves as its duration.
            duration = PlayerPrefs.GetFloat("PM_SESSION_LAST_PAUSE");
            AddTimeInGame(duration);
            OnSessionEnd();
        }
    }

    /// <summary>
    /// Pripocitanie casu travenom v hre
    /// </summary>
    /// <param name="lastDuration"></param>
    private void AddTimeInGame(float lastDuration)
    {
        PlayerPrefs.SetFloat("PM_SESSION_TIME_IN_GAME", PlayerPrefs.GetFloat("PM_SESSION_TIME_IN_GAME", 0.0f) + lastDuration);
    }

    /// <summary>
    /// Cas celkovo travenom v hre
    /// </summary>
    /// <returns></returns>
    private float GetTimeInGame()
    {
        return PlayerPrefs.GetFloat("PM_SESSION_TIME_IN_GAME", 0.0f);
    }

    /// <summary>
    /// Metoda zavolana OS pri pozastaveni a obnoveni aplikacie
    /// </summary>
    /// <param name="pause"></param>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            startPauseTime = DateTime.Now;
            // Saved at every pause, so the latest value survives if the app is killed while
            // paused.
            PlayerPrefs.SetFloat("PM_SESSION_LAST_PAUSE", (float)(DateTime.Now - startSessionTime).TotalSeconds);
        }
        else
        {
            // The default check keeps a resume with no earlier pause from ending the session. With
            // a pause at 10:00:00 and a 60 s timeout, a resume at 10:01:30 (90 s) starts a new
            // session, while a resume at 10:00:45 continues the current one.
            if (startPauseTime != default(DateTime) && (DateTime.Now - startPauseTime).TotalSeconds > endSessionAfterTime)
            {
                EndOfSessionAfterPause();
                StartNewSession();
            }
        }
    }

    /// <summary>
    /// return dlzku session v sekundach
    /// </summary>
    /// <returns></returns>
    public float GetActualDuration()
    {
        if (!sessionActive)
            return duration;
        else
            return (float)(DateTime.Now - startSessionTime).TotalSeconds;
    }

    /// <summary>
    /// return time in game in seconds
    /// </summary>
    /// <returns></returns>
    public float GetActualTimeInGame()
    {
        // The stored total holds only ended sessions, so a live session adds its elapsed seconds.
        if (!sessionActive)
            return GetTimeInGame();
        else
            return GetTimeInGame() + GetActualDuration();
    }

    /// <summary>
    /// Returns number of session
    /// </summary>
    /// <returns></returns>
    public int GetActualSessionCount()
    {
        return sessionNumber;
    }

    //Internal PM event
    private void OnSessionFirstRun()
    {
        if (SessionFirstRunEvent != null)
        {
            SessionFirstRunEvent();
        }
    }

    //Internal PM event
    private void OnSessionStart()
    {
        if (SessionStartEvent != null)
        {
            SessionStartEvent();
        }
    }

    //Internal PM event
    private void OnSessionEnd()
    {
        if (SessionEndEvent != null)
        {
            SessionEndEvent();
        }
    }

}
