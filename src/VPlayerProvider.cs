/*
 * Builds a child object under the given parent, attaches the player component to it, and passes it
 * the first id before calling InitComponents.
 */
using UnityEngine;

public class VPlayerProvider : MonoBehaviour, IProvider {
    private bool isProviderEnable;

    public bool IsProviderEnable {
        get { return isProviderEnable; }
        set { isProviderEnable = value; }
    }

    public event AdAction FalseBackFromBackgroundEvent;


    /// <summary>
    /// ids must hold at least one entry: only ids[0] is read, and an empty array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void Initialize(Transform parent, string[] ids) {
        PM.VPlayer.Initialize();
        GameObject vplayer = new GameObject("VPlayer");
        vplayer.transform.parent = parent; 
        var valintaPlayer = vplayer.AddComponent<EvnoRa.ValintaPlayer>();
        valintaPlayer.ValintaApplicationID = ids[0];
        valintaPlayer.InitComponents();
    }
}
