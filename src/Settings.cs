/*
 * Drives the settings screen: sound and music toggles that are saved through GameDataManager prefs
 * and kept in step with SoundManager's flags, plus debug toggles for fps display, debug text,
 * silent autoplay, a GC.Collect interval and in-game GUI visibility. Each public Switch method is
 * a button handler that flips one piece of state and then calls UpdateTxts. UpdateTxts rebuilds
 * every label and icon from the current state, so no label holds state of its own. Start
 * subscribes to Translator.LanguageChanged and OnDestroy unsubscribes, so translated labels
 * refresh when the language changes. HandleShow and HandleHide also start and stop the
 * SettingsDebug prefs-clear gesture check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    /// <summary>
    /// Cached by the Instance getter after the first successful scene search.
    /// </summary>
    private static Settings instance;

    /// <summary>
    /// Companion that watches for the prefs-clear gesture while the panel is visible.
    /// </summary>
    public SettingsDebug settDeb;

    public Text soundsButtonTxt;
    public Text musicButtonTxt;

    public GuiImageAnim settingsBg;

    public GameObject soundsIconOn;
    public GameObject soundsIconOff;
    public GameObject musicIconOn;
    public GameObject musicIconOff;

    // debug
    public static bool hideDebugOn = true;
    /// <summary>
    /// Cached copy only; the ShowFps getter reloads it from prefs on every read.
    /// </summary>
    private bool showFps;

    public Text hideDebugButtonTxt;
    public Text showFpsButtonTxt;
    public Text silentAutoplayButtonTxt;
    public Text gcCollectButtonTxt;

    public GameObject gpgsLoginButton;
    public GameObject restoreButton;

    /// <summary>
    /// Frame intervals for the GC.Collect debug option; LENGTH is not an option but the count
    /// SwitchGCCollect uses to wrap around.
    /// </summary>
    public enum GCCollectOption { off, _1, _5, _15, _30, _45, _60, _120, _240,
        LENGTH
    }
    public GCCollectOption currentGCCollectOption;
    /// <summary>
    /// Not saved; the SilentAutoplay setter mirrors it into PlayerMovingTowards.autoplay.
    /// </summary>
    private bool silentAutoplay;

    /// <summary>
    /// Switched on or off together with the ShowFps state in UpdateTxts.
    /// </summary>
    public GameObject[] fpsObjects;

    public Text debugGUIButtonText;
    public bool debugEnabledGUI = true;

    /// <summary>
    /// Roots whose Image and Text components, on inactive children too, are enabled or disabled by
    /// SwitchInGameGUI_Debug.
    /// </summary>
    public GameObject[] parentsOfGUIInGame;

    public Image startGameplayButton;

    public Text debugEffectsButtonText;
    public bool debugEnabledEffects = true;

    public Text settingsTutorialButtonText;

    /// <summary>
    /// Searches the loaded scene for a Settings component on first access and caches it; if none
    /// exists it returns null and searches again on the next access.
    /// </summary>
    public static Settings Instance
    {
        get
        {

            if (instance == null)
            {
                instance = FindObjectOfType(typeof (Settings)) as Settings;
                if (instance == null)
                {
                    return null;
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// The getter has a side effect: it reads the "sfx_on" pref (default 1, on) and writes the
    /// result into SoundManager. The setter acts only when the value differs from the live flag; it
    /// toggles via SwitchSfxState, then saves the resulting state as 1 or 0.
    /// </summary>
    private bool Sounds
    {
        get
        {
            SoundManager.Instance.sfx_on = GameDataManager.PlayerPrefsGetInt("sfx_on", 1) == 1;
            return SoundManager.Instance.sfx_on;

        }
        set
        {
            if (SoundManager.Instance.sfx_on != value)
            {
                SoundManager.Instance.SwitchSfxState();

                // save setting
                if (SoundManager.Instance.sfx_on)
                {
                    GameDataManager.PlayerPrefsSetInt("sfx_on", 1);
                }
                else
                {
                    GameDataManager.PlayerPrefsSetInt("sfx_on", 0);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as Sounds with the "music_on" pref, except that the setter also tells
    /// LevelSelectBoardController to enable or disable its music.
    /// </summary>
    private bool Music
    {
        get
        {
            SoundManager.Instance.music_on = GameDataManager.PlayerPrefsGetInt("music_on", 1) == 1;
            return SoundManager.Instance.music_on;

        }
        set
        {
            if (SoundManager.Instance.music_on != value)
            {
                SoundManager.Instance.SwitchMusicState();

                // save setting
                if (SoundManager.Instance.music_on)
                {
                    GameDataManager.PlayerPrefsSetInt("music_on", 1);
                    LevelSelectBoardController.Instance.EnableMusic();
                }
                else
                {
                    GameDataManager.PlayerPrefsSetInt("music_on", 0);
                    LevelSelectBoardController.Instance.DisableMusic();
                }
            }
        }
    }

    /// <summary>
    /// Wraps the static hideDebugOn, which starts true (debug text hidden) and is shared across
    /// instances; it is never written to prefs, so every session starts hidden.
    /// </summary>
    private bool HideDebugOn {

        get
        {
            return hideDebugOn;
        }
        set
        {
            hideDebugOn = value;
            
            // don't save, only for one session
        }
    }

    /// <summary>
    /// The getter re-reads the "showFps" pref (default 0, off) on each call, and the setter saves
    /// the new value at once.
    /// </summary>
    private bool ShowFps
    {
        
        get
        {
            showFps = GameDataManager.PlayerPrefsGetInt("showFps", 0) == 1;

            return showFps;
        }
        set
        {
            showFps = value;            
            
            // save setting
            if (showFps)
            {
                GameDataManager.PlayerPrefsSetInt("showFps", 1);
            }
            else
            {
                GameDataManager.PlayerPrefsSetInt("showFps", 0);
            }
            
        }
    }

    /// <summary>
    /// The setter pushes the value straight into the static PlayerMovingTowards.autoplay.
    /// </summary>
    private bool SilentAutoplay {

        get
        {
            return silentAutoplay;

        }
        set
        {
            silentAutoplay = value;
            PlayerMovingTowards.autoplay = silentAutoplay;
            
        }
    }

    /// <summary>
    /// Reading Sounds and Music already loads the saved values into SoundManager; the assignments
    /// store those same values, so the audio state is restored before any Start runs.
    /// </summary>
    void Awake()
    {
        SoundManager.Instance.sfx_on = Sounds;
        SoundManager.Instance.music_on = Music;

    }
    /// <summary>
    /// Fills the labels once, then subscribes so that later language changes re-translate the sound
    /// and music labels.
    /// </summary>
    void Start()
    {
        UpdateTxts();
        
        Translator.LanguageChanged += HandleLanguageChanged;
    }

    private void HandleLanguageChanged(string lang)
    {
        UpdateTxts();
    }

    void OnDestroy()
    {
        Translator.LanguageChanged -= HandleLanguageChanged;
    }

    /// <summary>
    /// Refreshes the labels on opening, because state may have changed while the panel was hidden,
    /// and arms the multi-touch gesture check.
    /// </summary>
    public void HandleShow()
    {
        settingsBg.Show();
        settDeb.StartCheckingPrefsClear();
        UpdateTxts();
    }

    /// <summary>
    /// Stops the gesture check so that multi-touch input outside this panel cannot open the
    /// prefs-clear popup.
    /// </summary>
    public void HandleHide()
    {
        settingsBg.Hide();
        settDeb.StopCheckingPrefsClear();
    }

    /// <summary>
    /// Flips the session-only flag; UpdateTxts then shows or hides GameTimer's debug text and may
    /// switch autoplay off.
    /// </summary>
    public void SwitchHideDebugOn()
    {

        HideDebugOn = !HideDebugOn;
        UpdateTxts();
    }

    public void SwitchShowFps()
    {

        ShowFps = !ShowFps;
        UpdateTxts();
    }

    /// <summary>
    /// Deletes all saved prefs; values already loaded into SoundManager and into fields stay as
    /// they are until a getter reads again and gets the defaults.
    /// </summary>
    public void ClearPrefs()
    {
        GameDataManager.PlayerPrefsDeleteAll();
    }

    /// <summary>
    /// The analytics event records the new state (true when music is being turned on), so it reads
    /// the flag before the flip.
    /// </summary>
    public void SwitchMusic()
    {

        if (SoundManager.Instance.music_on)
        {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMMusic, false);
        }
        else
        {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMMusic, true);
        }

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);

        // Sets the target to the opposite of the live flag; the setter toggles and saves, and the
        // custom dimension then reports the resulting state.
        Music = !SoundManager.Instance.music_on;
        UpdateTxts();

        EventManager.SetCustomDimensionMusicSettings(SoundManager.Instance.music_on);

    }

    /// <summary>
    /// Same flow as SwitchMusic, without the custom dimension update.
    /// </summary>
    public void SwitchSounds()
    {

        if (SoundManager.Instance.sfx_on)
        {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMSounds, false);
        }
        else
        {
            EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMSounds, true);
        }

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);


        // Sets the target to the opposite of the live flag, so the Sounds setter always sees a
        // difference and toggles.
        Sounds = !SoundManager.Instance.sfx_on;
        UpdateTxts();
    }

    public void SwitchSilentAutoplay()
    {

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
        
        SilentAutoplay = !SilentAutoplay;
        UpdateTxts();
    }


    /// <summary>
    /// Advances to the next interval and wraps around. For example, _240 is index 8, and 8 + 1 = 9
    /// equals LENGTH, so idx resets to 0 (off). The choice is not saved.
    /// </summary>
    public void SwitchGCCollect()
    {

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);

        int idx = (int)currentGCCollectOption;
        idx += 1;
        if (idx >= (int)GCCollectOption.LENGTH)
        {
            idx = 0;
        }
        currentGCCollectOption = (GCCollectOption)idx;

        UpdateTxts();
    }


    /// <summary>
    /// If signed in, logs out and refreshes at once; otherwise starts a login and shows "Logging
    /// in..." until the success or fail event arrives.
    /// </summary>
    public void SwitchGpgsLogin()
    {
        if (PluginsBinding.Instance.GameCenterIsSignedIn())
        {
            PluginsBinding.Instance.GameCenterLogOut();
            UpdateTxts();
        }
        else
        {
            PluginsBinding.Instance.GameCenterLogIn();

            PluginManager.LoginInGCSuccessfullEvent += GameCenterLoginFinished;
            PluginManager.LoginInGCFailEvent += GameCenterLoginFinished;

            gpgsLoginButton.GetComponentInChildren<Text>().text = "Logging in...";
        }
    }

    /// <summary>
    /// Handles both login outcomes and detaches from both events, then relabels the button from the
    /// actual sign-in state.
    /// </summary>
    private void GameCenterLoginFinished() 
    {
        PluginManager.LoginInGCSuccessfullEvent -= GameCenterLoginFinished;
        PluginManager.LoginInGCFailEvent -= GameCenterLoginFinished;
        
        UpdateTxts();
    }

    /// <summary>
    /// Derives every label from current state only, so it can be called any number of times; a
    /// LENGTH value has no case and leaves the GC label unchanged.
    /// </summary>
    private void UpdateTxts()
    {
        // signin in gpgs txt
        gpgsLoginButton.GetComponentInChildren<Text>().text =
            PluginsBinding.Instance.GameCenterIsSignedIn() ? "log out" : "log in";


        if (HideDebugOn)
        {
            hideDebugButtonTxt.text = "Show debug: OFF";
            // With debug hidden, autoplay stays on only if it was chosen through the silent
            // option; otherwise it is forced off here.
            if (silentAutoplay == false)
            {
                PlayerMovingTowards.autoplay = false;
            }
        }
        else
        {
            hideDebugButtonTxt.text = "Show debug: ON";
        }

        // ShowFps reads the pref on each call, so the label and the fps objects follow the saved
        // value.
        if (ShowFps)
        {
            showFpsButtonTxt.text = "Show fps: ON";
            for (int i = 0; i < fpsObjects.Length; i++)
            {
                fpsObjects[i].SetActive(true);
            }
        }
        else
        {
            showFpsButtonTxt.text = "Show fps: OFF";
            for (int i = 0; i < fpsObjects.Length; i++)
            {
                fpsObjects[i].SetActive(false);
            }
        }


        if (silentAutoplay)
        {
            silentAutoplayButtonTxt.text = "Silent autoplay: ON";

        }
        else
        {
            silentAutoplayButtonTxt.text = "Silent autoplay: OFF";
        }

        // GC.Collect option
        switch (currentGCCollectOption)
        {
            case GCCollectOption.off: gcCollectButtonTxt.text = "GC.Collect: OFF"; break;
            case GCCollectOption._1: gcCollectButtonTxt.text = "GC.Collect: every 1 frame"; break;
            case GCCollectOption._5: gcCollectButtonTxt.text = "GC.Collect: every 5 frames"; break;
            case GCCollectOption._15: gcCollectButtonTxt.text = "GC.Collect: every 15 frames"; break;
            case GCCollectOption._30: gcCollectButtonTxt.text = "GC.Collect: every 30 frames"; break;
            case GCCollectOption._45: gcCollectButtonTxt.text = "GC.Collect: every 45 frames"; break;
            case GCCollectOption._60: gcCollectButtonTxt.text = "GC.Collect: every 60 frames"; break;
            case GCCollectOption._120: gcCollectButtonTxt.text = "GC.Collect: every 120 frames"; break;
            case GCCollectOption._240: gcCollectButtonTxt.text = "GC.Collect: every 240 frames"; break;

        }

        // show/hide debug 
        GameTimer.Instance.debTextMesh.gameObject.SetActive(!HideDebugOn);

        // Sound and music labels come from Translator strings, which is why HandleLanguageChanged
        // calls back into this method.
        UpdateMusicSoundsButtons();
    }


    /// <summary>
    /// Reads SoundManager's live flags, not prefs; each on/off icon pair is set to opposite values,
    /// so exactly one icon of each pair is active.
    /// </summary>
    private void UpdateMusicSoundsButtons()
    {

        // sounds button text
        if (SoundManager.Instance.sfx_on)
        {
            soundsButtonTxt.text = Translator.GetValidatedString("sounds") + " " + Translator.GetValidatedString("on"); // "SOUNDS: ON";
        }
        else
        {
            soundsButtonTxt.text = Translator.GetValidatedString("sounds") + " " + Translator.GetValidatedString("off"); // "SOUNDS: OFF";
        }

        // music button text
        if (SoundManager.Instance.music_on)
        {
            musicButtonTxt.text = Translator.GetValidatedString("music") + " " + Translator.GetValidatedString("on"); // "MUSIC: ON";
        }
        else
        {
            musicButtonTxt.text = Translator.GetValidatedString("music") + " " + Translator.GetValidatedString("off"); // "MUSIC: OFF";
        }

        soundsIconOn.SetActive(SoundManager.Instance.sfx_on);
        soundsIconOff.SetActive(!SoundManager.Instance.sfx_on);
        musicIconOn.SetActive(SoundManager.Instance.music_on);
        musicIconOff.SetActive(!SoundManager.Instance.music_on);
    }

    /// <summary>
    /// Flips debugEnabledGUI and enables or disables every Image and Text component under each
    /// parent, inactive children included; the GameObjects themselves stay active.
    /// </summary>
    public void SwitchInGameGUI_Debug()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);

        debugEnabledGUI = !debugEnabledGUI;
        if (debugEnabledGUI)
        {
            debugGUIButtonText.text = "GUI: on";

            for (int i = 0; i < parentsOfGUIInGame.Length; i++)
            {
                // set GUI images on
                var uiI = parentsOfGUIInGame[i].GetComponentsInChildren<Image>(true);

                for (int j = 0; j < uiI.Length; j++)
                {
                    uiI[j].enabled = true;

                }
                // set GUI text on
                var uiT = parentsOfGUIInGame[i].GetComponentsInChildren<Text>(true);

                for (int j = 0; j < uiT.Length; j++)
                {
                    uiT[j].enabled = true;

                }
            }



        }
        else
        {
            debugGUIButtonText.text = "GUI: off";

            for (int i = 0; i < parentsOfGUIInGame.Length; i++)
            {
                // set GUI images off
                var uiI = parentsOfGUIInGame[i].GetComponentsInChildren<Image>(true);

                for (int j = 0; j < uiI.Length; j++)
                {
                    uiI[j].enabled = false;

                }
                // set GUI text off 
                var uiT = parentsOfGUIInGame[i].GetComponentsInChildren<Text>(true);

                for (int j = 0; j < uiT.Length; j++)
                {
                    uiT[j].enabled = false;

                }
            }

        }
        // Runs after both branches, so the start-gameplay image stays enabled even when the rest
        // of the GUI is turned off.
        startGameplayButton.enabled = true;
    }

    /// <summary>
    /// Only flips the public flag and its label; nothing here applies the effects setting.
    /// </summary>
    public void SwitchInGameEffects_Debug()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);

        debugEnabledEffects = !debugEnabledEffects;
        if (debugEnabledEffects)
        {
            debugEffectsButtonText.text = "Effects: on";
        }
        else
        {
            debugEffectsButtonText.text = "Effects: off";
        }

    }

    /// <summary>
    /// Opens the tutorial board through BoardManager and logs the hints analytics event.
    /// </summary>
    public void SwitchSettingsTutorialShowHide()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.tutorial);
        EventManager.TrackGAEvent(EventManager.GAEventType.ScrSettings_SMHints);
    }

    /// <summary>
    /// Opens the language board through BoardManager after the button click sound.
    /// </summary>
    public void ShowLanguages()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown, false);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.languages);
    }
}
