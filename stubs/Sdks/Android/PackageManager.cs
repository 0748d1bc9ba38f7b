// Stand-in for android.content.pm.PackageManager: the only package installed on this machine is the game itself.
namespace android.content.pm
{
    public class PackageManager
    {
        internal static bool IsInstalled(string packageName)
        {
            return !string.IsNullOrEmpty(packageName) && packageName == UnityEngine.Application.identifier;
        }

        // Android answers null for a package that is not installed (or has no launcher entry).
        public Intent getLaunchIntentForPackage(string packageName)
        {
            return IsInstalled(packageName) ? new Intent(packageName) : null;
        }
    }
}
