namespace BRANODEX.Utils
{
    /// <summary>
    /// Older name of the plugin manager's logger; both the switch and the log go to PM.Utils.PMLogger.
    /// </summary>
    public static class PMLogger
    {
        public static bool DEBUG
        {
            get { return PM.Utils.PMLogger.DEBUG; }
            set { PM.Utils.PMLogger.DEBUG = value; }
        }

        public static void Log(string message)
        {
            PM.Utils.PMLogger.Log(message);
        }
    }
}
