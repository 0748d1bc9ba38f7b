/*
 * Drives a press-and-release animation for an icon from Unity mouse callbacks. Initialize looks up
 * a PMInteractiveIconController and a GameObjectAnimationPMGUI on the parent, and every handler
 * does nothing until both are found. A press asks the controller to scale the icon to 90% of its
 * original target, and a release asks it to scale back. pushStatus tracks whether the button is
 * held and whether the pointer is still over the icon, so dragging off releases the icon and
 * dragging back presses it again. A completed click goes to controller.MouseUpAsButton.
 */
using UnityEngine;


public class PMSceneInteractiveIconButton : MonoBehaviour
{
    /// <summary>
    /// PushIcon sets ButtonPushedOverIcon, leaving the icon while held moves it to ButtonPushed,
    /// and OnMouseUp sets ButtonReleased.
    /// </summary>
    private enum PushStatus
    {
        ButtonReleased,
        ButtonPushed,
        ButtonPushedOverIcon
    }

    PushStatus pushStatus;
    bool initialized = false;

    public bool iconEnabled = true;
    PMInteractiveIconController controller;
    GameObjectAnimationPMGUI animationObject;

    /// <summary>
    /// Captured once in Initialize, so repeated presses scale from a fixed value and don't
    /// compound: a target of (2,2,1) is pressed to (1.8,1.8,0.9) and released back to (2,2,1).
    /// </summary>
    Vector3 originalScaleTo;
    int lastAnimationId;

	void Awake()
	{
	    Initialize ();
	}

    void OnMouseDown()
    {
        if (initialized && iconEnabled)
        {
            PushIcon();
        }
        else
        {
            // If the parent components weren't found yet, or the icon is disabled, a press only
            // re-runs Initialize and isn't handled as a press.
            Initialize();
        }
    }

    void OnMouseUp()
    {

        if (initialized && iconEnabled)
        {
            ReleaseIcon();
            // Reset after the release so a later OnMouseEnter doesn't press the icon again.
            pushStatus = PushStatus.ButtonReleased;
        }
    }

    void OnMouseEnter()
    {
        if (initialized && iconEnabled)
        {
            switch (pushStatus)
            {
                case PushStatus.ButtonPushed:
                    // While the previous scale animation still runs, no re-press happens and
                    // pushStatus stays ButtonPushed.
                    if (!IsDuringAnimation())
                    {
                        PushIcon();
                    }
                    break;
            }
        }
    }

    void OnMouseExit()
    {
        if (initialized && iconEnabled)
        {
            switch (pushStatus)
            {
                case PushStatus.ButtonPushedOverIcon:
                    // The state changes even when the release is skipped, so entering the icon
                    // again still presses it.
                    pushStatus = PushStatus.ButtonPushed;
                    if (!IsDuringAnimation())
                    {
                        ReleaseIcon();
                    }
                    break;
            }
        }
    }

    void OnMouseUpAsButton()
    {

        if (initialized && iconEnabled)
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                PM.Utils.PMLogger.Log("Clicked: " + animationObject.sceneIconId + " - " + animationObject.name, this);
            }
            // Unity raises OnMouseUpAsButton only when the mouse is released over the same
            // collider it was pressed on.
            controller.MouseUpAsButton();
        }
    }

    void Initialize()
    {
        controller = transform.parent.GetComponent<PMInteractiveIconController>();
        animationObject = transform.parent.GetComponent<GameObjectAnimationPMGUI>();

        if ((controller != null) && (animationObject != null))
        {
            originalScaleTo = animationObject.GetScaleTo();
            initialized = true;
            // A negative sceneIconId disables the icon, and nothing in this class turns it back
            // on.
            if (animationObject.sceneIconId < 0)
            {
                iconEnabled = false;
            }
        }
    }

    private void PushIcon()
    {
        lastAnimationId = controller.MouseDown(0.9f * originalScaleTo);
        pushStatus = PushStatus.ButtonPushedOverIcon;
    }

    private void ReleaseIcon()
    {
        lastAnimationId = controller.MouseExit(originalScaleTo);
    }

    private bool IsDuringAnimation()
    {
        return AnimMaster.CoroutineStillAlive(lastAnimationId);
    }

}
