/*
 * Slides a UI RectTransform between its authored position and an off-screen position, for showing
 * and hiding panels or buttons. Awake captures the starting local position as the shown position
 * and derives the hidden position from the chosen direction, the parent canvas size and the
 * element size. Show and Hide only set the target and a start time and enable the component.
 * Update then eases toward the target and disables the component again when it arrives. The same
 * calls are passed on to related image animations and related GameObjects, and the attached Button
 * is kept non-interactable while the element moves.
 */
using UnityEngine;

public class GuiRectAnim : MonoBehaviour
{
    /// <summary>
    /// up, down, right, left, custom
    /// custom uses hideDelta instead of kierunek
    /// </summary>
    public enum AnimDirection
    {
        up, down, right, left, custom
    };
    public AnimDirection myDirection = AnimDirection.up;
    /// <summary>
    /// Offset from the shown position to the hidden one; for the four fixed directions it is
    /// recalculated from sizes, and only custom keeps the value set here.
    /// </summary>
    public Vector2 hideOrDeltaPos = new Vector2(0, 490);
    public bool hideImmediatelyAtAwake;
    public bool showShowAnimAtAwake;
    public bool disableObjectOnHide;
    private Vector3 showPosLocal;
    private Vector3 hidePosLocal;
    private Vector3 showPos;
    private Vector3 hidePos;
    /// <summary>
    /// Current target: true moves toward showPosLocal, false toward hidePosLocal.
    /// </summary>
    public bool show;
    private RectTransform trans;
    private RectTransform canvasRect;
    /// <summary>
    /// Real time at which the last Show or Hide began; Update measures the elapsed time from it.
    /// </summary>
    private float tmpTime;
    private float deltaTime = 0;
    /// <summary>
    /// Multiplies the elapsed seconds to give the Lerp factor, so with 0.5 the factor reaches 1
    /// after 2 seconds and the motion snaps to its end by then at the latest.
    /// </summary>
    public float speed = 0.5f;
    /// <summary>
    /// Extra fraction added to each half-size, so the hidden element ends slightly past the canvas
    /// edge rather than touching it.
    /// </summary>
    public float zakladka = 0.01f;
    public bool DEBUG;
    [HideInInspector]
    public bool dontChangeButton;
    UnityEngine.UI.Button myButton;
    public GuiImageAnim[] relatedImageAnims;
    public GameObject[] relatedGameObjects;
    /// <summary>
    /// Guards against running the setup twice, because Show, ShowWithoutAnim and Hide call Awake
    /// themselves when it has not yet completed.
    /// </summary>
    private bool awaked = false;
    /// <summary>
    /// Makes the first Show recompute the hidden position and start from it, since the layout may
    /// have changed since Awake.
    /// </summary>
    private bool fixFirstShow = true;

    void Awake()
    {
        if (DEBUG)
            Debug.LogError("Awake! awaked = " + awaked);
        if (awaked)
            return;
        myButton = GetComponent<UnityEngine.UI.Button>();

        var canvas = GetComponentInParent<Canvas>();
        // Without a canvas the hidden offset cannot be measured, so the object is switched off and
        // awaked stays false; a later Show will try Awake again.
        if (canvas == null)
        {
            gameObject.SetActive(false);
            Debug.LogError("canvas==null " + name);
            return;
        }
        canvasRect = canvas.GetComponent<RectTransform>();
        awaked = true;
        trans = GetComponent<RectTransform>();
        // The position authored in the scene is taken as the shown position, so any move before
        // this point changes where the element rests.
        showPosLocal = trans.localPosition;
        hidePos = showPosLocal + (Vector3)hideOrDeltaPos;
        hidePos.z = showPosLocal.z;
        if (DEBUG)
            Debug.LogError("!!!!!!!!!!!! this.enabled = false; trans.localPosition = " + trans.localPosition + " >>>> name = " + name);

        // Places the element at its hidden spot and starts the show animation at once, which
        // leaves the component enabled.
        if (showShowAnimAtAwake)
        {
            UpdateHidePos();
            trans.localPosition = hidePos;
            Show();
        }
        hidePosLocal = hidePos;
        if (hideImmediatelyAtAwake)
        {
            UpdateHidePos();

            show = false;
            trans.localPosition = hidePosLocal;
            if (disableObjectOnHide)
                gameObject.SetActive(false);
        }
        // Idle until Show or Hide is called, so Update does not run on every frame.
        if (!showShowAnimAtAwake)
            enabled = false;
        if (DEBUG)
            Debug.LogError("END Start");
    }

    /// <summary>
    /// Sets hideOrDeltaPos so that the element's centre is half the canvas plus half the element
    /// away, each scaled by (0.5 + zakladka). Example with a 1000 high canvas, a 200 high element
    /// and zakladka 0.01: 1000 * 0.51 + 200 * 0.51 = 612 upward. The z of the offset is 0, so the
    /// hidden position keeps the shown depth.
    /// </summary>
    private void UpdateHidePos()
    {
        if (myDirection == AnimDirection.custom)
            return;

        hideOrDeltaPos.x = 0;
        hideOrDeltaPos.y = 0;
        switch (myDirection)
        {
            case AnimDirection.up:
                hideOrDeltaPos.y = canvasRect.rect.height * (0.5f + zakladka) + trans.rect.height * (0.5f + zakladka);
                break;
            case AnimDirection.down:
                hideOrDeltaPos.y = -canvasRect.rect.height * (0.5f + zakladka) - trans.rect.height * (0.5f + zakladka);
                break;
            case AnimDirection.right:
                hideOrDeltaPos.x = canvasRect.rect.width * (0.5f + zakladka) + trans.rect.width * (0.5f + zakladka);
                break;
            case AnimDirection.left:
                hideOrDeltaPos.x = -canvasRect.rect.width * (0.5f + zakladka) - trans.rect.width * (0.5f + zakladka);
                break;
        }

        hidePos = showPosLocal + (Vector3)hideOrDeltaPos;
        hidePosLocal = hidePos;
    }

    public void HideImmediately()
    {
        if (DEBUG)
            Debug.LogError("GuiAnim: HideImmediately() >>>> name = " + name);
        if (myButton && !dontChangeButton)
            myButton.interactable = false;
        // Hide sets the target and the time; the line after it skips the easing by placing the
        // element at its end at once.
        Hide();
        trans.localPosition = hidePosLocal;
        if (disableObjectOnHide)
            gameObject.SetActive(false);
        if (relatedImageAnims != null)
        {
            for (int i = 0; i < relatedImageAnims.Length; i++)
            {
                relatedImageAnims[i].Hide();
            }
        }
        if (relatedGameObjects != null)
        {
            for (int i = 0; i < relatedGameObjects.Length; i++)
            {
                relatedGameObjects[i].SetActive(false);
            }
        }
    }

    public void EditPositions(Vector3 del)
    {
        if (DEBUG)
            Debug.LogError("GuiAnim: EditPositions() >>>> name = " + name);
        // Before Awake only the transform moves, and Awake will later capture that moved position
        // as the shown one.
        if (awaked)
        {
            showPosLocal += del;
            hidePosLocal += del;
        }
        transform.localPosition += del;
    }

    public void EditHideDeltaPosition(Vector2 del)
    {
        if (DEBUG)
            Debug.LogError("GuiAnim: EditHideDeltaPosition() >>>> name = " + name);
        // For non-custom directions the next UpdateHidePos (from Hide or the first Show)
        // overwrites this offset.
        hideOrDeltaPos += del;
        hidePosLocal += (Vector3)del;
    }

    public void Show()
    {
        if (!awaked)
            Awake();
        if (DEBUG)
            Debug.LogError("GuiAnim: Show(); show = " + show + " >>>> name = " + name + ", gameObject.activeSelf = " + gameObject.activeSelf + ", gameObject.activeInHierarchy = " + gameObject.activeInHierarchy);

        if (fixFirstShow)
        {
            fixFirstShow = false;
            UpdateHidePos();
            show = false;
            trans.localPosition = hidePos;
        }

        // Stays non-interactable until Update reaches the shown position.
        if (myButton && !dontChangeButton)
            myButton.interactable = false;
        tmpTime = Time.realtimeSinceStartup;
        show = true;
        enabled = true;
        // The object may have been switched off at the end of a hide; it has to be active again
        // for Update to run.
        if (disableObjectOnHide)
            gameObject.SetActive(true);
        if (relatedImageAnims != null)
        {
            for (int i = 0; i < relatedImageAnims.Length; i++)
            {
                relatedImageAnims[i].Show();
            }
        }
        if (relatedGameObjects != null)
        {
            for (int i = 0; i < relatedGameObjects.Length; i++)
            {
                relatedGameObjects[i].SetActive(true);
            }
        }
        if (DEBUG)
            Debug.LogError("GuiAnim: Show() END; gameObject.activeSelf = " + gameObject.activeSelf + ". this.enabled = " + enabled);
    }
    /// <summary>
    /// Jumps straight to the shown position without easing and leaves enabled unchanged.
    /// </summary>
    public void ShowWithoutAnim()
    {
        if (!awaked)
            Awake();
        if (DEBUG)
            Debug.LogError("GuiAnim: ShowWithoutAnim() >>>> name = " + name);
        if (myButton && !dontChangeButton)
            myButton.interactable = true;
        show = true;
        trans.localPosition = showPosLocal;
        if (disableObjectOnHide)
            gameObject.SetActive(true);
        if (relatedImageAnims != null)
        {
            for (int i = 0; i < relatedImageAnims.Length; i++)
            {
                relatedImageAnims[i].Show();
            }
        }
        if (relatedGameObjects != null)
        {
            for (int i = 0; i < relatedGameObjects.Length; i++)
            {
                relatedGameObjects[i].SetActive(true);
            }
        }

    }

    public void Hide()
    {
        if (!awaked)
            Awake();
        if (relatedImageAnims != null)
        {
            for (int i = 0; i < relatedImageAnims.Length; i++)
            {
                relatedImageAnims[i].Hide();
            }
        }
        if (relatedGameObjects != null)
        {
            for (int i = 0; i < relatedGameObjects.Length; i++)
            {
                relatedGameObjects[i].SetActive(false);
            }
        }
        if (myButton && !dontChangeButton)
            myButton.interactable = false;
        // Recomputed at each hide so that canvas or element size changes since the last call are
        // taken into account.
        UpdateHidePos();
        if (DEBUG)
            Debug.LogError("GuiAnim: Hide() >>>> name = " + name);
        tmpTime = Time.realtimeSinceStartup;
        show = false;
        enabled = true;
    }

    void Update()
    {
        // Time since the animation started, not since the last frame, so the Lerp factor grows
        // each frame and the step covers a larger share of the remaining distance. The real-time
        // clock keeps the animation moving while Time.timeScale is 0.
        deltaTime = Time.realtimeSinceStartup - tmpTime;
        if (show)
        {
            // Within 0.03 units the position is snapped to the target, because the easing would
            // otherwise approach it slowly over many frames.
            if (Vector3.Distance(trans.localPosition, showPosLocal) > 0.03f)
            {
                trans.localPosition = Vector3.Lerp(trans.localPosition, showPosLocal, deltaTime * speed);
            }
            else
            {
                trans.localPosition = showPosLocal;
                enabled = false;
                if (myButton && !dontChangeButton)
                    myButton.interactable = true;
                if (DEBUG)
                    Debug.LogError("1 this.enabled = false; trans.localPosition = " + trans.localPosition + " >>>> name = " + name);
            }
        }
        else
        {
            if (Vector3.Distance(trans.localPosition, hidePosLocal) > 0.03f)
            {

                trans.localPosition = Vector3.Lerp(trans.localPosition, hidePosLocal, deltaTime * speed);
            }
            else
            {
                trans.localPosition = hidePosLocal;
                enabled = false;
                if (DEBUG)
                    Debug.LogError("2 this.enabled = false; trans.localPosition = " + trans.localPosition + ", showPosLocal = " + showPosLocal + " >>>> name = " + name);
                // After the hide finishes the object can be switched off, which Show undoes.
                if (disableObjectOnHide)
                    gameObject.SetActive(false);
            }
        }
    }
}
