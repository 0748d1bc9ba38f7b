// Stand-in for Stan's Android Native popup proxy (AN_PoupsProxy): the native dialog opens through the device dialogs
// and answers the Unity object "AndroidPopUp" as the Java side does: onPopUpCallBack(button index) or onDismissed.
using com.unity3d.player;
using StandIns;

public class AN_PoupsProxy
{
    private const string Receiver = "AndroidPopUp";

    public static void showDialog(string title, string message, string yes, string no)
    {
        Show(title, message, new[] { yes, no });
    }

    public static void showMessage(string title, string message, string ok)
    {
        Show(title, message, new[] { ok });
    }

    private static void Show(string title, string message, string[] buttons)
    {
        DeviceDialogs.ShowPopup(title, message, buttons,
            label => UnityPlayer.UnitySendMessage(Receiver, "onPopUpCallBack", System.Array.IndexOf(buttons, label).ToString()),
            () => UnityPlayer.UnitySendMessage(Receiver, "onDismissed", string.Empty));
    }
}
