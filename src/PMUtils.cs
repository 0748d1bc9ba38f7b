/*
 * Static helpers for a Unity app: random alphanumeric strings, dates kept in PlayerPrefs as text,
 * screen size and orientation checks, coroutine waits, GUIStyle and solid-colour texture builders,
 * scene loading, and storage paths. The GUIStyle overloads chain together. The one-argument form
 * takes its font size from PMDeviceInfo and passes through the two-argument form to the
 * three-argument form, which copies the base style. The colour overloads taking a TextAnchor build
 * on the one-argument form, while the last two overloads construct their styles directly. Storage
 * paths and the separator string are kept in static fields after the first lookup, so later reads
 * don't query the platform again.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PMUtils
{
    public static string RandomString(int length) {
        const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        var builder = new StringBuilder(length);

        for(int i = 0; i < length; i++) {
            // The integer form of Random.Range excludes its upper bound, so the index falls in
            // 0..61 and each of the 62 characters can be picked; a length of 0 returns an empty
            // string.
            builder.Append(chars[UnityEngine.Random.Range(0, chars.Length)]);
        }

        return builder.ToString();
    }

    public static void PlayerPrefsSetDate(string key, DateTime date) {
        // The date is written in the current culture's default format, and PlayerPrefsGetDate
        // reads it back with DateTime.TryParse, which also uses the current culture.
        PlayerPrefs.SetString(key, date.ToString());
    }

    public static DateTime PlayerPrefsGetDate(string key, DateTime defaultDate) {
        string serializedDate = PlayerPrefs.GetString(key, string.Empty);
        // A missing key and a stored empty string both end up here and return the default.
        if (serializedDate == string.Empty) {
            return defaultDate;
        }

        DateTime parsedDate;
        // Text that doesn't parse returns the default instead of throwing.
        if (DateTime.TryParse(serializedDate, out parsedDate)) {
            return parsedDate;
        } else {
            return defaultDate;
        }
    }

    public static bool IsHDScreen {
        get {
            // Uses the shorter side, so orientation doesn't matter: 1024x768 gives 768, which is
            // not above 768 (false), while 1280x800 gives 800 (true).
            int minScreenSide = Screen.width < Screen.height ? Screen.width : Screen.height;
            return minScreenSide > 768;
        }
    }

    public static bool IsLandscape {
        get {
            return Screen.width > Screen.height;
        }
    }

    //--------------------Wait functions---------------
    public static IEnumerator WaitForFrames(int waitFrames) {
        // With post-decrement, a value of 2 yields twice, and 0 or a negative value yields
        // nothing.
        while(waitFrames-- > 0) {
            yield return new WaitForEndOfFrame();
        }
    }

    public static IEnumerator WaitForSecondsRealTime(float waitSeconds) {
        float realTime = Time.realtimeSinceStartup;
        // realtimeSinceStartup ignores Time.timeScale, so the wait still ends while the game is
        // paused. It is checked once per frame, so it can run over by up to one frame.
        while (Time.realtimeSinceStartup - realTime < waitSeconds) {
            yield return null;
        }
    }
    //-------------------------------------------------

    public static GUIStyle CreateStyle(GUIStyle baseStyle) {
        return CreateStyle(baseStyle, PMDeviceInfo.GetFontSizeForGUI());
    }

    public static GUIStyle CreateStyle(GUIStyle baseStyle, int fontSize) {
        return CreateStyle(baseStyle, fontSize, true);
    }

    public static GUIStyle CreateStyle(GUIStyle baseStyle, int fontSize, bool wordWrap) {
        // The GUIStyle copy constructor leaves the base style, often a shared skin style,
        // unchanged.
        GUIStyle newStyle = new GUIStyle(baseStyle);
        newStyle.wordWrap = wordWrap;
        newStyle.fontSize = fontSize;
        return newStyle; 
    }

    public static GUIStyle CreateStyle(GUIStyle baseStyle, Color textColor, TextAnchor textAlignment) {
        GUIStyle newStyle = CreateStyle(baseStyle);
        newStyle.normal.textColor = textColor;
        newStyle.onNormal.textColor = textColor;
        newStyle.alignment = textAlignment;

        return newStyle; 
    }
    
    public static GUIStyle CreateStyle(GUIStyle baseStyle, Color bkgColor, Color textColor, TextAnchor textAlignment) {
        GUIStyle newStyle = CreateStyle(baseStyle);
        // A new 1x1 texture is made on each call and stretched to fill the element.
        newStyle.normal.background = CreateColorTexture(1, 1, bkgColor);
        // The on-state shares the same texture object, so the toggled look keeps the same
        // background.
        newStyle.onNormal.background = newStyle.normal.background;
        newStyle.normal.textColor = textColor;
        newStyle.onNormal.textColor = textColor;
        newStyle.alignment = textAlignment;

        return newStyle; 
    }
        
    public static GUIStyle CreateStyle(GUIStyle baseStyle, Color bkgColor, float opacity, Color textColor, int fontSize) {
        // Unlike the overloads above, this one takes its font size from the caller and always
        // turns word wrap on.
        GUIStyle style = new GUIStyle(baseStyle);
        // Color is a struct parameter, so setting alpha here changes only the local copy.
        bkgColor.a = opacity;
        style.normal.background = CreateColorTexture(1, 1, bkgColor);
        style.normal.textColor = textColor;
        style.onNormal.background = style.normal.background;
        style.onNormal.textColor = textColor;
        style.fontSize = fontSize;
        style.wordWrap = true;

        return style;
    }

    public static GUIStyle CreateStyle(Color bkgColor, float opacity, Color textColor, int fontSize, TextAnchor alignment) {
        // Starts from an empty style rather than a skin style; only the normal state is set, so
        // onNormal keeps its defaults.
        GUIStyle style = new GUIStyle();
        bkgColor.a = opacity;
        style.normal.background = CreateColorTexture(1, 1, bkgColor);
        style.normal.textColor = textColor;
        style.alignment = alignment;
        style.fontSize = fontSize;

        return style;
    }

    //------------- Textures ----------
    public static Texture2D CreateColorTexture(int width, int height, Color color) {
        // One entry per pixel, for example a single entry for a 1x1 texture.
        Color[] pixels = new Color[width * height];

        for(int i = 0; i < pixels.Length; ++i) {
            pixels[i] = color;
        }

        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(pixels);
        // Apply uploads the pixels to the GPU; without it, the SetPixels changes would not appear
        // when drawn.
        texture.Apply();
        return texture;
    }

    public static Texture2D CreateColorTexture(int width, int height, Color color, float opacity) {
        color.a = opacity;
        return CreateColorTexture(width, height, color);
    }
    //------------- END Textures ----------

    //------------ Screen pixel size -------------
    public static int GetPixelWidth(float screenWidthPortion) {
        // The cast truncates toward zero: a width of 1080 with 0.06 gives 64.8, then 64.
        return (int) (Screen.width * screenWidthPortion);
    }

    public static int GetPixelHeight(float screenHeightPortion) {
        return (int) (Screen.height * screenHeightPortion);
    }
    //------------ END Screen pixel size -------------

    //------------ Editor -------------
    public static void ClearEditorConsole() {
    }
    //------------ END Editor -------------

    //------------ Level loading -------------
    public static void LoadScene(int index) {
        SceneManager.LoadScene(index);
    }

    public static void LoadScene(string sceneName) {
        SceneManager.LoadScene(sceneName);
    }

    public static string GetLoadedSceneName() {
        return SceneManager.GetActiveScene().name;
    }

    public static void ReloadScene() {
        // Reloads the active scene by its build index.
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        LoadScene(currentSceneIndex);
    }
    //------------ END Level loading -------------

    private static string persistentDataPath;
    private static string temporaryCachePath;

    public static string PersistentDataPath {
        get {
            // Once a path is cached, later reads skip both lookups.
            if (!string.IsNullOrEmpty(persistentDataPath)) {
                return persistentDataPath;
            }
            persistentDataPath = Application.persistentDataPath;

            if (!string.IsNullOrEmpty(persistentDataPath)) {
                return persistentDataPath;
            }

            // Fallback when Unity reports an empty path. It walks the Android Java API through
            // JNI: UnityPlayer.currentActivity, then the application context, then getFilesDir,
            // then getPath.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = jo.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject filesDir = context.Call<AndroidJavaObject>("getFilesDir");
            persistentDataPath = filesDir.Call<string>("getPath");

            return persistentDataPath;
        }
    }

    public static string TemporaryCachePath {
        get {
            if (!string.IsNullOrEmpty(temporaryCachePath)) {
                return temporaryCachePath;
            }
            temporaryCachePath = Application.temporaryCachePath;

            if (!string.IsNullOrEmpty(temporaryCachePath)) {
                return temporaryCachePath;
            }

            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = jo.Call<AndroidJavaObject>("getApplicationContext");
            // The same fallback as PersistentDataPath, but it asks the context for its cache
            // directory.
            AndroidJavaObject filesDir = context.Call<AndroidJavaObject>("getCacheDir");
            temporaryCachePath = filesDir.Call<string>("getPath");

            return temporaryCachePath;
        }
    }


    private static string directorySeparator = null;
    public static string DirSeparator {
        get {
            // The char is converted to a string on the first read only.
            if (directorySeparator == null) {
                directorySeparator = Path.DirectorySeparatorChar.ToString();
            }

            return directorySeparator;
        }
    }
}
