using System.Collections.Generic;

namespace BRANODEX.Utils
{
    /// <summary>
    /// Older name of the plugin manager's native utilities; each call goes to PM.Utils.PMNativeUtils.
    /// </summary>
    public static class PMNativeUtils
    {
        public static string GetAppVersion()
        {
            return PM.Utils.PMNativeUtils.GetAppVersion();
        }

        public static Dictionary<string, string> GetPlistDict(string filename)
        {
            return PM.Utils.PMNativeUtils.GetPlistDict(filename);
        }
    }
}
