/*
 * Implements a touch-dragged list that either snaps page by page or scrolls freely between
 * computed end limits. Elements are children of a generated parent transform. Drag deltas from
 * ObserverColliderPMGUI events along the list's axis are added to desiredPosition, and each Update
 * lerps the parent's local position toward it. On release, SnapList clamps the target to the
 * bounds or to a page multiple of the visible size, using finger speed to flip pages. AddElement
 * places each element, recomputes the bounds and whether movement is allowed, routes the element's
 * colliders to the same drag handlers, and resets the scroll. Awake must run before any
 * AddElement, because it creates the parent and the axis integers that AddElement uses.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(ObserverColliderPMGUI))]
public class SlideListPMGUI : MonoBehaviour{
    /// <summary>
    /// When true, the box collider is sized to visibleArea in Awake and again whenever the
    /// VisibleArea setter sees a changed value.
    /// </summary>
    public bool matchColliderToVisibleArea = true;
    public bool createBlockingColliders = true;
    /// <summary>
    /// Set by SetMovementBlock. While it is false, all three drag handlers return before touching
    /// any position.
    /// </summary>
    private bool hasEnoughElementsForMovement = true;

    public enum SnapMode{None, CurrentPage, ListBounds}
    public SnapMode snapMode = SnapMode.CurrentPage;
    public enum SlideMode{Together}
    public SlideMode slideMode;

    public AlignmentPMGUI alignment;
    public DirectionPMGUI direction;
    /// <summary>
    /// Viewport width and height in local units. In CurrentPage mode, the component on the list's
    /// axis is also the length of one page.
    /// </summary>
    public Vector2 visibleArea = new Vector2(175,118);
    public float elementMargin = 1;
    public float depthElementOffset = -0.2f;

    public List<ListElementPMGUI> elements = new List<ListElementPMGUI>(); 
    /// <summary>
    /// Vector component index taken from alignment. Every axis-wise read or write of positions and
    /// sizes goes through it.
    /// </summary>
    private int intAlignment;
    /// <summary>
    /// Signed multiplier taken from direction, negated when alignment is not horizontal. It decides
    /// on which side later elements are laid out and which slider bound is the start end.
    /// </summary>
    private int intDirection;

    private ObserverColliderPMGUI observerCollider;
    private BoxCollider boxCollider;
    private BoxCollider[] blockingColliders;

    private float slideSpeedBase = 10;
    private float slideSpeed;
    /// <summary>
    /// Target local position for parent, moved directly by drag deltas and by snapping.
    /// currentPosition is the smoothed value actually written to the transform.
    /// </summary>
    private Vector3 desiredPosition;
    private Vector3 currentPosition;
    private Vector3 offset;
    /// <summary>
    /// Minimum absolute finger speed, in units per real second. A release at or below it snaps to
    /// the nearest page; above it, the list moves one page from the starting page.
    /// </summary>
    private float changeFingerVelocity = 30;
    private float fingerVelocity;
    private float fingerDistance;
    /// <summary>
    /// Page index captured at drag start. A fast flick moves one page from here rather than from
    /// wherever the drag ended.
    /// </summary>
    private int startingFocusedElement;
    /// <summary>
    /// Real time rather than scaled game time is used, so velocity and lerp steps do not depend on
    /// Time.timeScale.
    /// </summary>
    private float previousRealTime;
    private float realTime;
    /// <summary>
    /// Allowed range for desiredPosition on the list's axis. SetMovementBounds sets it on each add,
    /// and ClearList resets it to zero.
    /// </summary>
    private float sliderPositionMin;
    private float sliderPositionMax;

    private bool isMoving;
    private bool blockMoving;

    public Transform parent;

    #region Events
    
    public event System.Action BeginMove;
    private void OnBeginMove()
    {
        if (BeginMove != null)
        {
            BeginMove();
        }
    }
    public event System.Action<int> FocusChange;
    /// <summary>
    /// The page index is reported as an absolute value, because target positions, and so rounded
    /// page indices, are negative for one layout direction.
    /// </summary>
    public void OnFocusChange()
    {
        if (FocusChange != null)
        {
            FocusChange(Mathf.Abs(CalculateCurrentElement()));
        }
    }

    public event System.Action<ListElementPMGUI> ElementAdded;
    private void OnElementAdded(ListElementPMGUI ListElementPMGUI)
    {
        if (ElementAdded != null)
        {
            ElementAdded(ListElementPMGUI);
        }
    }

    public event System.Action ListCleared;
    private void OnListCleared()
    {
        if (ListCleared != null)
        {
            ListCleared();
        }
    }

    public event System.Action<Vector2> ListVisibleAreaChanged;

    private void OnListVisibleAreaChanged(Vector2 visibleArea)
    {
        if (ListVisibleAreaChanged != null)
        {
            ListVisibleAreaChanged(visibleArea);
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// The setter only does work on a real change. It then resizes the main collider and the
    /// blockers according to their flags and raises ListVisibleAreaChanged.
    /// </summary>
    public Vector2 VisibleArea
    {
        get
        {
            return visibleArea;
        }
        set
        {
            if (visibleArea != value)
            {
                visibleArea = value;
                if (matchColliderToVisibleArea)
                {
                    SetBoxCollider();
                }
                if (createBlockingColliders)
                {
                    SetBlockers();
                }
                OnListVisibleAreaChanged(visibleArea);
            }
        }
    }
    public BoxCollider BoxCol
    {
        get
        {
            if (boxCollider == null)
            {
                // The cast relies on the collider found being the BoxCollider that the class's
                // RequireComponent attribute adds.
                boxCollider = (BoxCollider)GetComponent<Collider>();
            }
            return boxCollider;
        }
    }
    #endregion

    /// <summary>
    /// Runs the creation of parent and the axis integers early, since AddElement called by other
    /// scripts depends on both.
    /// </summary>
    protected void Awake()
    {
        if (matchColliderToVisibleArea)
        {
            SetBoxCollider();
        }

        CreateParent();
        SetIntEnums();
        blockMoving = false;
    }

    void Start()
    {
        SetupColliders();

        if (createBlockingColliders)
        {
            CreateBlockingColliders();
        }

        // Tells subscribers the starting page once the list is wired up.
        OnFocusChange();
    }

    void Update()
    {
        MoveList();
    }

    void OnDrawGizmos()
    {
        UtilPMGUI.DrawRect(new Rect(transform.position.x - visibleArea.x / 2, transform.position.y - visibleArea.y / 2, visibleArea.x, visibleArea.y), Color.green, transform.position.z);
    }

    #region Observer functions
    /// <summary>
    /// Resets the velocity and the timing base, and remembers the start page for velocity-based
    /// snapping in ClampPositionToPage.
    /// </summary>
    private void HandleObserverColliderBeginMove(ObserverTouchPMGUI touch)
    {
        if (blockMoving)
        {
            return;
        }
        if (!hasEnoughElementsForMovement)
        {
            return;
        }

        previousRealTime = Time.realtimeSinceStartup;
        fingerVelocity = 0;
        isMoving = true;
        startingFocusedElement = CalculateCurrentElement();
        OnBeginMove();
    }

    private void HandleObserverColliderMoving(ObserverTouchPMGUI touch)
    {
        if (blockMoving)
        {
            return;
        }
        if (!hasEnoughElementsForMovement)
        {
            return;
        }

        // Only the alignment-axis part of the world delta is kept, so a diagonal drag moves the
        // list only along its axis.
        offset = Vector3.zero;
        offset[intAlignment] = touch.deltaWorldPosition[intAlignment];
        desiredPosition += offset;
        // Velocity is this event's delta over the real time since the previous event. For example,
        // a delta of 2 over 0.05 s gives 40, which exceeds the threshold of 30, so a release now
        // flips a page.
        fingerVelocity = offset[intAlignment] / (Time.realtimeSinceStartup - previousRealTime);
        fingerDistance += offset[intAlignment];
        previousRealTime = Time.realtimeSinceStartup;
    }

    private void HandleObserverColliderEndMove(ObserverTouchPMGUI touch)
    {
        if (blockMoving)
        {
            return;
        }
        if (!hasEnoughElementsForMovement)
        {
            return;
        }

        // Snapping reads the fingerVelocity left by the last Moving event, before the drag state
        // is cleared.
        SnapList();
        isMoving = false;
        fingerDistance = 0;
    }
    #endregion

    #region Functions
    void MoveList()
    {
        ApplyPositionLerp();
        MoveElements();
    }

    void MoveElements()
    {
        switch (slideMode)
        {
            case SlideMode.Together:
                MoveListTogether();
                break;
            default:
                break;
        }
    }

    void SnapList()
    {
        switch (snapMode)
        {
            case SnapMode.CurrentPage:
                ClampPositionToPage();
                break;
            case SnapMode.ListBounds:
                ClampPositionToBounds();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each frame moves currentPosition toward the target by a fraction equal to elapsed real time
    /// times slideSpeed. With speed 10 and a frame of 0.016 s, that is 16% of the remaining gap.
    /// Within 0.05 units, and when not dragging, it jumps exactly onto the target. While settling
    /// between 0.05 and 2 units away, FocusChange fires every frame.
    /// </summary>
    void ApplyPositionLerp()
    {
        CalculateMovementSpeed();
        float dist = Mathf.Abs(parent.localPosition[intAlignment] - desiredPosition[intAlignment]);
        if (dist > 0.05f) 
        {
            currentPosition = Vector3.Lerp(parent.localPosition, desiredPosition, (Time.realtimeSinceStartup - realTime) * slideSpeed);
        }
        else if (!isMoving)
        {
            currentPosition = desiredPosition;
        }
        if (!isMoving && dist < 2f && dist > 0.05f)
        {
            OnFocusChange();
        }
        realTime = Time.realtimeSinceStartup;
    }

    void MoveListTogether()
    {
        // Writing only on change leaves the transform untouched once the list has settled.
        if (parent.localPosition != currentPosition)
        {
            parent.localPosition = currentPosition;
        }
    }

    void CalculateMovementSpeed()
    {
        float positionOutOfBoundsDistance = PositionOutOfBoundsDistance(desiredPosition);
        slideSpeed = slideSpeedBase;
    }

    /// <summary>
    /// Distance beyond the nearer slider bound along the axis, or zero inside the range.
    /// </summary>
    float PositionOutOfBoundsDistance(Vector3 position)
    {
        if (position[intAlignment] < sliderPositionMin)
        {
            return Mathf.Abs(sliderPositionMin - position[intAlignment]);
        }
        else if (position[intAlignment] > sliderPositionMax)
        {
            return Mathf.Abs(sliderPositionMax - position[intAlignment]);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns true when it clamped, so ClampPositionToPage skips page snapping after a drag past
    /// either end.
    /// </summary>
    bool ClampPositionToBounds()
    {
        if (desiredPosition[intAlignment] < sliderPositionMin)
        {
            desiredPosition[intAlignment] = sliderPositionMin;
            return true;
        }
        else if (desiredPosition[intAlignment] > sliderPositionMax)
        {
            desiredPosition[intAlignment] = sliderPositionMax;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inside the bounds, a slow release snaps to the nearest page by rounding. A fast flick moves
    /// one page from the starting page in the sign of the velocity, clamped to existing elements.
    /// </summary>
    void ClampPositionToPage()
    {
        string debug = string.Empty;
        if (!ClampPositionToBounds())
        {
            int newFocusedElement = CalculateCurrentElement();
            debug += fingerVelocity.ToString() + "_____";
            if (Mathf.Abs(fingerVelocity) > changeFingerVelocity)
            {
                debug += startingFocusedElement.ToString() + ":" + ((int)Mathf.Sign(fingerVelocity)).ToString() + "___";
                newFocusedElement = startingFocusedElement + (int)Mathf.Sign(fingerVelocity);
                // Flips page indices to non-negative values for the clamp, then flips them back.
                // With intDirection 1 it is -1, so page -3 becomes 3, is clamped to 0..Count-1,
                // and returns as -3.
                int overCorrection = (int)Mathf.Sign(-intDirection);
                newFocusedElement = Mathf.Clamp(newFocusedElement * overCorrection, 0, elements.Count - 1) * overCorrection;
            }
            // Page index times page length gives the parent offset. For example, page -2 with
            // width 175 gives -350.
            desiredPosition[intAlignment] = newFocusedElement * visibleArea[intAlignment];
            debug += startingFocusedElement + "--->" + newFocusedElement;
        }
    }
    #region List Initial Settings
    /// <summary>
    /// lastElementPosition is the newest element's coordinate; the parent must move opposite to it
    /// to show it, hence the negation. In CurrentPage mode the range runs from 0 to minus that
    /// coordinate. In ListBounds mode the limits are shifted by half the viewport and by half the
    /// end elements' sizes, so the outer edges of the first and last elements meet the viewport
    /// edges.
    /// </summary>
    void SetMovementBounds(float lastElementPosition)
    {
        switch (snapMode)
        {
            case SnapMode.CurrentPage:
                if (intDirection < 0)
                {
                    sliderPositionMin = 0;
                    sliderPositionMax = -lastElementPosition;
                }
                else
                {
                    sliderPositionMax = 0;
                    sliderPositionMin = -lastElementPosition;
                }
                break;
            case SnapMode.ListBounds:
                if (intDirection < 0)
                {
                    sliderPositionMin = VisibleArea[intAlignment] / 2 + intDirection * elements[0].Size[intAlignment] / 2;
                    sliderPositionMax = -lastElementPosition - VisibleArea[intAlignment] / 2 - intDirection * elements[elements.Count - 1].Size[intAlignment] / 2;
                }
                else
                {
                    sliderPositionMax = -VisibleArea[intAlignment] / 2 + intDirection * elements[0].Size[intAlignment] / 2;
                    sliderPositionMin = -lastElementPosition + VisibleArea[intAlignment] / 2 - intDirection * elements[elements.Count - 1].Size[intAlignment] / 2;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// CurrentPage mode needs at least two elements to move. ListBounds mode needs the content
    /// span, measured edge to edge, to exceed the viewport. An empty list disables movement.
    /// </summary>
    void SetMovementBlock()
    {
        switch (snapMode)
        {
            case SnapMode.CurrentPage:
                hasEnoughElementsForMovement = elements.Count > 1;
                break;
            case SnapMode.ListBounds:
                if (elements.Count > 0)
                {
                    ListElementPMGUI first = elements[0];
                    ListElementPMGUI last = elements[elements.Count - 1];
                    // Movement is enabled only when this length exceeds the visible size: centres
                    // 100 apart with sizes 40 each give 140, less than a width of 175.
                    float elementsLength = Mathf.Abs(first.transform.localPosition[intAlignment] - last.transform.localPosition[intAlignment]) + first.Size[intAlignment] / 2 + last.Size[intAlignment] / 2;
                    hasEnoughElementsForMovement = elementsLength > VisibleArea[intAlignment];
                }
                else
                {
                    hasEnoughElementsForMovement = false;
                }
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Nearest page to the target position. For example, -360 / 175 = -2.06, which rounds to -2.
    /// The sign follows the layout direction.
    /// </summary>
    public int CalculateCurrentElement()
    {
        return Mathf.RoundToInt(desiredPosition[intAlignment] / visibleArea[intAlignment]);
    }

    /// <summary>
    /// In CurrentPage mode, element n sits at n page lengths times intDirection. In ListBounds mode
    /// it follows the last element, with the margin between their edges. For example, last at 0
    /// with size 40 and a new element of size 60 with margin 1 gives 0 + (20 + 1 + 30) = 51, times
    /// intDirection.
    /// </summary>
    public void AddElement(ListElementPMGUI element)
    {
        element.transform.parent = parent;
        Vector3 elementLocalPosition = Vector3.forward * depthElementOffset;
        switch (snapMode)
        {
            case SnapMode.CurrentPage:
                // Count is read before the Add, so the first element lands at 0.
                elementLocalPosition[intAlignment] = (visibleArea[intAlignment] * elements.Count) * intDirection;
                break;
            case SnapMode.ListBounds:
                if (elements.Count == 0)
                {
                    elementLocalPosition[intAlignment] = 0;
                }
                else
                {
                    ListElementPMGUI last = elements[elements.Count - 1];
                    elementLocalPosition[intAlignment] = last.transform.localPosition[intAlignment] + (last.Size[intAlignment] / 2 + elementMargin + element.Size[intAlignment] / 2) * intDirection;
                }
                break;
            default:
                break;
        }

        elements.Add(element);
        SetMovementBounds(elementLocalPosition[intAlignment]);

        // The position must be assigned before SetMovementBlock, which measures the span from the
        // last element's transform.
        element.transform.localPosition = elementLocalPosition;

        SetMovementBlock();
        UtilPMGUI.MoveToLayer(element.transform, gameObject.layer);
        SetUpelementsColliders(element);


        // Each add returns the scroll to the start end and discards any earlier scrolling.
        ResetSliderPlacement();

        OnElementAdded(element);
    }

    /// <summary>
    /// Sets both positions to the bound that shows the first element, then applies it at once. In
    /// CurrentPage mode that bound is 0.
    /// </summary>
    void ResetSliderPlacement()
    {
        if (intDirection < 0)
        {
            currentPosition[intAlignment] = sliderPositionMin;
            desiredPosition[intAlignment] = sliderPositionMin;
        }
        else
        {
            currentPosition[intAlignment] = sliderPositionMax;
            desiredPosition[intAlignment] = sliderPositionMax;     
        }
        MoveList();
    }

    /// <summary>
    /// Animates unless movement is blocked; when blocked it jumps directly to the element.
    /// </summary>
    public void SetCurrentElement(int element)
    {
        if (blockMoving)
        {
            SetCurrentElement(element, false);
        }
        else
        {
            SetCurrentElement(element, true);
        }
    }

    public void SetCurrentElement(int element, bool animate)
    {
        // Clamps to a valid index, then gives it the sign used by positions. For example, element
        // 2 with intDirection 1 becomes -2, and the target becomes -2 page lengths.
        element = Mathf.Clamp(element, 0, elements.Count - 1) * -intDirection;
        desiredPosition[intAlignment] = (element) * visibleArea[intAlignment];
        OnBeginMove();

        // Without animation, both positions are made equal, so the lerp has nothing left to do and
        // elements move immediately.
        if (!animate)
        {
            currentPosition[intAlignment] = desiredPosition[intAlignment];
            MoveElements();
            OnFocusChange();
        }
    }

    public void SwitchToElementByOne(int direction)
    {
        // Steps one page in the sign of direction. Mathf.Sign(0) returns 1, so 0 steps forward.
        // SetCurrentElement clamps the result to a valid index.
        SetCurrentElement(Mathf.Abs(CalculateCurrentElement()) + (int)Mathf.Sign(direction));
    }

    /// <summary>
    /// Destroys the element objects, zeroes positions and bounds, and recomputes the movement flag,
    /// which becomes false for an empty list.
    /// </summary>
    public void ClearList()
    {
        foreach (ListElementPMGUI element in elements)
        {
            GameObject.Destroy(element.gameObject);
        }

        currentPosition[intAlignment] = 0;
        desiredPosition[intAlignment] = 0;
        elements.Clear();
        sliderPositionMin = 0;
        sliderPositionMax = 0;
        SetMovementBlock();

        MoveElements();
        OnListCleared();
    }

    /// <summary>
    /// Routes drags on any ObserverColliderPMGUI inside an element to this list's handlers, so
    /// dragging over an element scrolls the list. DisconnectElementsColliders undoes this.
    /// </summary>
    void SetUpelementsColliders(ListElementPMGUI element)
    {
        ObserverColliderPMGUI[] colliders = element.GetComponentsInChildren<ObserverColliderPMGUI>();
        foreach (ObserverColliderPMGUI collider in colliders)
        {
            SetColliderEvents(collider);
        }
    }

    public void DisconnectElementsColliders(ListElementPMGUI element)
    {
        ObserverColliderPMGUI[] colliders = element.GetComponentsInChildren<ObserverColliderPMGUI>();
        foreach (ObserverColliderPMGUI collider in colliders)
        {
            RemoveColliderEvents(collider);
        }
    }

    /// <summary>
    /// Blockers sit under a child with an identity local transform, so their positions are relative
    /// to the list itself.
    /// </summary>
    void CreateBlockingColliders()
    {
        GameObject blocks = new GameObject("CollisionBlockers");

        blocks.transform.parent = transform;
        blocks.transform.localPosition = Vector3.zero;
        blocks.transform.localRotation = Quaternion.identity;
        blocks.transform.localScale = Vector3.one;
        CreateBlockers(blocks.transform);
        SetBlockers();
    }

    void CreateBlockers(Transform parent)
    {
        blockingColliders = new BoxCollider[2];
        for (int i = 0; i < 2; i += 1)
        {
            GameObject blocker = new GameObject("CollisionBlocker" + (i + 1), typeof(BoxCollider), typeof(ObserverColliderPMGUI));
            blocker.layer = gameObject.layer;
            blocker.transform.parent = parent;
            blocker.transform.localPosition = Vector3.zero;
            blocker.transform.localRotation = Quaternion.identity;
            blocker.transform.localScale = Vector3.one;
            blockingColliders[i] = blocker.GetComponent<BoxCollider>();
        }
    }

    /// <summary>
    /// Sizes two blockers to reach from the viewport edges to the camera edges along the axis.
    /// orthographicSize is half the view height, scaled by the aspect ratio for horizontal lists.
    /// For example, 160 at aspect 1.5 gives 240, and a centred list of width 175 gets blockers
    /// 152.5 wide, centred 163.75 from the middle.
    /// </summary>
    void SetBlockers()
    {
        Camera cam = DragObserverPMGUI.Instance.Cam;
        float camWidthHeight = cam.orthographicSize;
        if (alignment == AlignmentPMGUI.Horizontal)
        {
            camWidthHeight = camWidthHeight * ((float)Screen.width / Screen.height);
        }
        float blockerXY1 = camWidthHeight + transform.localPosition[intAlignment] - visibleArea[intAlignment] / 2;
        float blockerXY2 = camWidthHeight - transform.localPosition[intAlignment] - visibleArea[intAlignment] / 2;
        // The other axis of the pair 0 and 1, which gets the viewport's cross size.
        int element2Alignment = (intAlignment + 1) % 2;

        Vector3 blocker1Size = new Vector3();
        blocker1Size[intAlignment] = alignment == AlignmentPMGUI.Vertical ? blockerXY1 : blockerXY2;
        blocker1Size[element2Alignment] = VisibleArea[element2Alignment];
        Vector3 blocker2Size = new Vector3();
        blocker2Size[intAlignment] = alignment == AlignmentPMGUI.Vertical ? blockerXY2 : blockerXY1;
        blocker2Size[element2Alignment] = VisibleArea[element2Alignment];
        blockingColliders[0].size = blocker1Size;
        blockingColliders[1].size = blocker2Size;

        int blockOrientation = 1;

        if (alignment == AlignmentPMGUI.Vertical)
        {
            blockOrientation = -1;
        }
        Vector3 pos = new Vector3(){z = -0.9f};
        pos[intAlignment] = blockOrientation * (blockingColliders[0].size[intAlignment] / 2 + visibleArea[intAlignment] / 2);
        pos[element2Alignment] = 0;
        blockingColliders[0].transform.localPosition = pos;
        pos[intAlignment] = -blockOrientation * (blockingColliders[1].size[intAlignment] / 2 + visibleArea[intAlignment] / 2);
        pos[element2Alignment] = 0;
        blockingColliders[1].transform.localPosition = pos;
    }

    void SetupColliders()
    {
        observerCollider = GetComponent<ObserverColliderPMGUI>();
        observerCollider.registerInAreaOnly = false;

        SetColliderEvents(observerCollider);
    }

    void SetColliderEvents(ObserverColliderPMGUI collider)
    {
        collider.registerInAreaOnly = false;

        collider.BeginMove += HandleObserverColliderBeginMove;
        collider.Moving += HandleObserverColliderMoving;
        collider.EndMove += HandleObserverColliderEndMove;
    }

    public void RemoveColliderEvents(ObserverColliderPMGUI collider)
    {
       collider.BeginMove -= HandleObserverColliderBeginMove;
       collider.Moving -= HandleObserverColliderMoving;
       collider.EndMove -= HandleObserverColliderEndMove;
    }

    void SetBoxCollider()
    {
        // A box of zero depth, centred on the list object.
        BoxCol.size = new Vector3(visibleArea.x, visibleArea.y, 0);
        BoxCol.center = Vector3.zero;
    }

    void SetIntEnums()
    {
        intAlignment = (int)alignment;

        if (alignment == AlignmentPMGUI.Horizontal)
        {
            intDirection = (int)direction;
        }
        else
        {
            intDirection = -(int)direction;
        }
    }

    void CreateParent()
    {
        // Moving this single transform scrolls every element together.
        parent = new GameObject("Parent").transform;
        parent.parent = transform;
        parent.localPosition = Vector3.zero;
    }
    #endregion
}
