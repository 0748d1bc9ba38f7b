/*
 * Provides one scene-wide controller that exposes a device check plus padding and scale values for
 * safe-area layout. Each value getter returns a cached nullable override when one is set and
 * otherwise falls back to an inspector default. The device check is computed on first read and
 * then cached. Instance finds the component lazily by searching the scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SafeAreaController : MonoBehaviour
{
    /// <summary>
    /// Stays null until Instance finds a component.
    /// </summary>
    private static SafeAreaController instance = null;

    public const string IPHONE_X_ORIENTATIONS = "GAME_IPHONE_X_ORIENTATIONS";
    public const string IPHONE_X_STATUSBAR = "GAME_IPHONE_X_STATUSBAR";

    public UnityEvent SafeAreaInitDoneEvent;

    public bool testInEditorIphoneX = false;
    /// <summary>
    /// Null means the device check has not run yet.
    /// </summary>
    private bool? _IsIphoneX = null;

    public const string IPHONE_X_HORIZONTAL_PADDING_KEY = "GAME_IPHONE_X_HORIZONTAL_PADDING";
    public Vector2 iPhoneXHorizontalDefaultPadding = new Vector2(0f, 0f);
    Vector2? _iPhoneXHorizontalPadding = null;

    public const string IPHONE_X_VERTICAL_PADDING_KEY = "GAME_IPHONE_X_VERTICAL_PADDING";
    /// <summary>
    /// If no override is set, the vertical padding getter returns (134, 134) while the horizontal
    /// one returns (0, 0).
    /// </summary>
    public Vector2 iPhoneXVerticalDefaultPadding = new Vector2(134f, 134f);
    Vector2? _iPhoneXVerticalPadding = null;

    public const string IPHONE_X_DOWN_SCALE_MULTIPLIER_KEY = "GAME_IPHONE_X_DOWN_SCALE_MULTIPLIER";
    public float defaultDownScaleMultiplier = 1f;
    float? _DownScaleMultiplier = null;

    char[] splitChars = { ';', ':' };

    public static SafeAreaController Instance
    {
        get
        {
            if ( instance == null )
                instance = FindObjectOfType( typeof( SafeAreaController ) ) as SafeAreaController;
            return instance;
        }
    }

    public bool IsIphoneX
    {
        get
        {
            if ( _IsIphoneX == null )
            {
                // Only these two exact model strings give true; every other device, and the
                // editor, gives false.
                _IsIphoneX = ( SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6" );
            }

            return (bool)_IsIphoneX;
        }
    }

    public Vector2 iPhoneXHorizontalPadding
    {
        get
        {
            // A non-null override takes precedence over the inspector default.
            if ( _iPhoneXHorizontalPadding != null )
            {
                return (Vector2)_iPhoneXHorizontalPadding;
            }

            return iPhoneXHorizontalDefaultPadding;
        }
    }

    public Vector2 iPhoneXVerticalPadding
    {
        get
        {
            if ( _iPhoneXVerticalPadding != null )
            {
                return (Vector2)_iPhoneXVerticalPadding;
            }

            return iPhoneXVerticalDefaultPadding;
        }
    }

    public float DownScaleMultiplier
    {
        get
        {
            if ( _DownScaleMultiplier != null )
            {
                return (float)_DownScaleMultiplier;
            }

            return defaultDownScaleMultiplier;
        }
    }

    private void OnDestroy()
    {
        // Removing Init keeps the event from invoking this destroyed component.
        PluginManager.PluginManagerIsReadyEvent -= Init;
    }

    void Awake()
    {

    }

    void Init()
    {
    }
}
