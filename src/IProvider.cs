// What every plugin-manager provider offers: start-up under the manager with its ids, an on/off switch.
using UnityEngine;

public interface IProvider
{
    bool IsProviderEnable { get; set; }
    event AdAction FalseBackFromBackgroundEvent;
    void Initialize(Transform parent, string[] ids);
}
