/*
 * Caches AdBuddiz ads each time it is enabled and shows load failure causes as toasts.
 */
using UnityEngine;
using PM;

public class AdBuddizListener : MonoBehaviour {

    public void OnEnable()
    {
        AdBuddizBinding.cacheAds();
    }
    
    public void failToLoadAd (string cause) {
        AdBuddizBinding.showToast(cause);
    }
}
