using System.Runtime.InteropServices;
using UnityEngine;
using PM.Utils;

public class PMWKTagsBinding : MonoBehaviour
{
    #if UNITY_IOS
    [DllImport ("__Internal", EntryPoint="_PMWKTagsLoad")]
    private static extern void _PMWKTagsLoad(string placement, string tag);

    [DllImport ("__Internal", EntryPoint="_PMWKTagsShow")]
    private static extern void _PMWKTagsShow(string placement);

    [DllImport ("__Internal", EntryPoint="_PMWKTagsIsReady")]
    private static extern bool _PMWKTagsIsReady(string placement);
    #endif

    public static void LoadTag(string placement, string tag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PMWKTagsBinding LoadInterstitial");
        }
        #if UNITY_IOS
        _PMWKTagsLoad(placement, tag);
        #endif
    }

    public static void ShowTag(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PMWKTagsBinding ShowInterstitial");
        }
        #if UNITY_IOS
        _PMWKTagsShow(placement);
        #endif
    }

    public static bool IsTagReady(string placement) {
        #if UNITY_IOS
        return _PMWKTagsIsReady(placement);
        #else
        return false;
        #endif
    }

}
