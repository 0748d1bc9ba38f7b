using System.Runtime.InteropServices;

public class PMWWWBinding
{
    #if UNITY_IOS
    [DllImport ("__Internal", EntryPoint="_PMDownloadXml")]
    private static extern void _PMDownloadXml(string urlString, float timeout, string id);
    #endif

    public static void PMDownloadXml(string urlString, float timeout, string id) {
        #if UNITY_IOS
        _PMDownloadXml(urlString, timeout, id);
        #endif
    }
}
