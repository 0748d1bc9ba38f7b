// The device model PluginManager.GetDeviceType reports (Unknown on Android).
public enum PMDeviceType
{
    Unknown,
    iPad1,
    iPad2,
    iPad3,
    iPad4,
    iPadAir,
    iPadAir2,
    iPadMini,
    iPadMiniRetina,
    iPadMiniRetina2,
    iPadMiniRetina3,
    iPadPro
}
