using PM.Utils;
using UnityEngine;

/// <summary>
/// Google Play store provider as the tester GUI reaches it. Google Play billing has no SDK in this
/// build, so nothing is owned and there is nothing to consume.
/// </summary>
public class AndroidStoreKitProvider : MonoBehaviour
{
    public void ConsumeAllIAPs()
    {
        PMLogger.LogWarning("ConsumeAllIAPs: Google Play billing is not available, no purchases to consume.", this);
    }
}
