/*
 * Common contract for step-driven scene elements: register with Handle, react in HandleOnStep,
 * stop reacting with Unhandle.
 */
using UnityEngine;

public abstract class SceneElementBase : MonoBehaviour
{
    public bool disableAfterBecameInvisible;
    protected bool unhandled;

    public abstract void Handle();
    public abstract void Unhandle();

    public abstract void HandleOnStep(int stepNo);

    public abstract void DisableOnInvisible();
}
