/*
 * Drag-to-scroll carousel that moves its own transform along one local axis between evenly spaced
 * slots and snaps to the nearest slot. Awake builds the slot table pozycje and its bounds. Update
 * feeds mouse drags through Scroll, StartScroll and EndScroll into a target position,
 * positionHelper, which the transform eases toward each frame. EndScroll snaps the target to a
 * slot, turns a fast short drag into a one-slot step, and raises OnItemSelected with the target
 * index. Buttons and code can also set the target through the Move and SetSliderPos methods, and
 * an optional scrollbar indicator follows the transform's x position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Scroller : MonoBehaviour
{
    /// <summary>
    /// horizontal moves along local x and takes presses from a band spanning the screen width;
    /// vertical moves along local y and takes presses from a band spanning the screen height.
    /// </summary>
    public enum Type
    {
        horizontal,
        vertical
    }
    public delegate void ScrollerEventHandler(int index);
    public event ScrollerEventHandler OnItemSelected;
    /// <summary>
    /// Raises OnItemSelected only when something is subscribed; it is called at every drag end and
    /// by both SetSliderPos methods.
    /// </summary>
    private void SelectItemIndex(int index)
    {
        if (OnItemSelected != null)
            OnItemSelected(index);
    }

    /// <summary>
    /// Re-announces the slot the scroller is heading to, without moving it.
    /// </summary>
    public void ForceItemSelected()
    {
        SelectItemIndex(GetTargetIndex());
    }

    public void ScrollLeft() { MoveLeft(); }
    public void ScrollRight() { MoveRight(); }

    /// <summary>
    /// Fired once per drag, on the first frame whose scaled drag delta exceeds 0.1 world units.
    /// </summary>
    public System.Action OnScrollerMoved;

    public string scrollerName;
    public Type scrollerType;
    [Tooltip("Must be ORTHOGRAPHIC")]
    public Camera scrollerCamera;

    [Tooltip("Default is negative value")]
    public float itemsDeltaPosition = -7;
    /// <summary>
    /// Number of slots; must be at least 1, because Awake reads pozycje[0].
    /// </summary>
    public int itemsCount;
    [Tooltip("Items must be childs in valid order")]
    public bool setItemsAtAwake;
    /// <summary>
    /// Multiplies each frame's world-space mouse movement before it is added to the target.
    /// </summary>
    public float scrollSpeed = 0.02f;
    public float zakladka;

    [HideInInspector]
    public bool initialized = false;

    public bool EDITOR_drawGismo = true;
    /// <summary>
    /// Fractions of screen height (horizontal) or width (vertical) bounding the band where a press
    /// drags the scroller; converted to pixels once in Awake.
    /// </summary>
    public float scrollAreaStart = 0f;
    public float scrollAreaEnd = 1f;

    /// <summary>
    /// positionHelper is the target local position the transform eases toward; oldmousePosition is
    /// the mouse position from the previous drag frame.
    /// </summary>
    Vector3 positionHelper, oldmousePosition;
    /// <summary>
    /// Scaled drag movement for the current frame, applied and cleared in Update.
    /// </summary>
    float targetDelta;
    Transform trans;

    /// <summary>
    /// During a drag these hold the start time and start world coordinate; EndScroll overwrites
    /// them with duration and travel.
    /// </summary>
    float timeElapsed, distance;
    int startScrollIndex;
    bool moved;
    float startScrolltime;
    float deltamousePosition;
    Vector2 startScrollPosition;
    Vector2 endScrollPosition;
    float endScrolltime;

    /// <summary>
    /// Easing rate for the transform; 8 marks a drag not yet snapped and 4 one that has been, as
    /// NajblizszaPozycja checks.
    /// </summary>
    float lerpFactor = 8;

    Vector2 scrollAreaScreenDimensions;
    Vector2 scrollAreaScreenStart;
    /// <summary>
    /// Draws the input band in the Scene view: green lines every 30 pixels across it and a blue
    /// line at its far edge, converted to world space through the scroller camera.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!EDITOR_drawGismo || scrollerCamera == null) return;

        Vector3 start = Vector3.zero, end = Vector3.zero;
        float deltaStep = 0, step = 0, end_step = 0;

        switch (scrollerType)
        {
            case Type.horizontal:

                start = new Vector3(0, 0, 1);
                end = new Vector3(Screen.width, 0, 1);

                step = scrollAreaStart * Screen.height;
                end_step = scrollAreaEnd * Screen.height;
                deltaStep = 30;

                break;
            case Type.vertical:

                start = new Vector3(0, 0, 1);
                end = new Vector3(0, Screen.height, 1);

                step = scrollAreaStart * Screen.width;
                end_step = scrollAreaEnd * Screen.width;
                deltaStep = 30;
                break;
        }

        // Caps the loop at about 5000 lines so a very large band cannot stall the editor.
        int t = 5000;
        while (true)
        {
            switch (scrollerType)
            {
                case Type.horizontal:
                    start.y = step;
                    end.y = step;
                    step += deltaStep;
                    break;
                case Type.vertical:
                    start.x = step;
                    end.x = step;
                    step += deltaStep;
                    break;
            }

            Debug.DrawLine(scrollerCamera.ScreenToWorldPoint(start), scrollerCamera.ScreenToWorldPoint(end), Color.green);

            if (t-- < 0)
            {
                Debug.LogError("GalmeLor: ed exp");
                break;
            }

            if (step >= end_step)
            {
                break;
            }
        }

        if (scrollerType == Type.horizontal)
        {
            start.y = end_step;
            end.y = end_step;
        }
        else
        {
            start.x = end_step;
            end.x = end_step;
        }
        Debug.DrawLine(scrollerCamera.ScreenToWorldPoint(start), scrollerCamera.ScreenToWorldPoint(end), Color.blue);
    }

    /// <summary>
    /// Converts the band fractions to screen pixels. Example: horizontal, start 0.2, end 0.6,
    /// Screen.height 1000 gives a full-width band from y 200 that is 400 pixels tall. Later screen
    /// size changes are not picked up.
    /// </summary>
    private void InitScrollArea()
    {
        switch (scrollerType)
        {
            case Type.horizontal:
                scrollAreaScreenStart = new Vector2(0, scrollAreaStart * Screen.height);
                scrollAreaScreenDimensions = new Vector2(Screen.width, (scrollAreaEnd - scrollAreaStart) * Screen.height);
                break;
            case Type.vertical:
                scrollAreaScreenStart = new Vector2(scrollAreaStart * Screen.width, 0);
                scrollAreaScreenDimensions = new Vector2((scrollAreaEnd - scrollAreaStart) * Screen.width, Screen.height);
                break;
        }
    }

    void Awake()
    {
        // Caches the transform; the current local position becomes both the starting target and
        // slot 0.
        trans = transform;
        positionHelper = trans.localPosition;

		InitScrollArea();

        isTaped = false;
        tmp1 = zakladka;
        tmp2 = scrollSpeed / 2;
        fDis = false;

        float startPos = 0;

        switch (scrollerType)
        {
            case Type.horizontal:
                startPos = trans.localPosition.x;
                break;
            case Type.vertical:
                startPos = trans.localPosition.y;
                break;
        }

        // Slot i sits at startPos + i * itemsDeltaPosition: startPos 0, spacing -7 and three items
        // give 0, -7, -14.
        pozycje = new float[itemsCount];
        for (int i = 0; i < itemsCount; i++)
        {
            pozycje[i] = startPos + i * itemsDeltaPosition;
        }

        if (setItemsAtAwake)
        {
            // Each child is placed at its negated slot, so moving the scroller to slot i brings
            // child i to the origin of the scroller's parent on that axis, given no rotation or
            // scaling on the scroller. There must be no more children than itemsCount.
            for (int i = 0; i < trans.childCount; i++)
            {
                trans.GetChild(i).localPosition = scrollerType == Type.vertical ? new Vector3(0, -pozycje[i], 0) : new Vector3(-pozycje[i], 0, 0);
            }
        }

        // Length of one full lap of slots: 3 items at spacing -7 give 21.
        fromFirstToLastItemDistance = Mathf.Abs(itemsCount * itemsDeltaPosition);

        // With negative spacing the first slot is the highest position and the last the lowest.
        maxPosition = pozycje[0];
        minPosition = pozycje[pozycje.Length - 1];

        initialized = true;

        // The indicator is used only if assigned; dots are cloned for slots 1 onward, while the
        // template itself marks slot 0 at the left end.
        if (scrollbarIndicator)
        {
            updateScrollbarIndicator = true;
            scrollbarIndicatorMaxLeftPos = new Vector3(scrollbarIndicatorMaxLeft, scrollbarIndicator.localPosition.y, scrollbarIndicator.localPosition.z);
            scrollbarIndicatorMaxRightPos = new Vector3(scrollbarIndicatorMaxRight, scrollbarIndicator.localPosition.y, scrollbarIndicator.localPosition.z);
            scrollbarIndicator.localPosition = scrollbarIndicatorMaxLeftPos;
            if (scrollbarDotBgToInit != null)
            {
                Transform parent = scrollbarDotBgToInit.transform.parent;
                scrollbarDotBgToInit.transform.localPosition = scrollbarIndicatorMaxLeftPos;
                for (int i = 1; i < pozycje.Length; i++)
                {
                    Transform t = Instantiate(scrollbarDotBgToInit).transform;
                    t.parent = parent;
                    // Dot i is placed by its fraction of the way from minPosition to maxPosition:
                    // with slots 0, -7, -14 dot 1 lands halfway.
                    t.localPosition = Vector3.Lerp(scrollbarIndicatorMaxRightPos, scrollbarIndicatorMaxLeftPos, Mathf.InverseLerp(minPosition, maxPosition, pozycje[i]));
                }
            }
        }
    }

    /// <summary>
    /// Per-frame input and motion: holding the mouse inside the band drags, releasing ends the
    /// drag, then the transform eases toward the target.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            switch (scrollerType)
            {
                case Type.horizontal:
                    if (Input.mousePosition.y > scrollAreaScreenStart.y && Input.mousePosition.y < scrollAreaScreenStart.y + scrollAreaScreenDimensions.y)
                        Scroll();

                    break;
                case Type.vertical:

                    if (Input.mousePosition.x > scrollAreaScreenStart.x && Input.mousePosition.x < scrollAreaScreenStart.x + scrollAreaScreenDimensions.x)
                        Scroll();

                    break;
            }
        }
        else
            EndScroll();

        // Applies this frame's drag once and clears it so the same movement is never added twice;
        // only the horizontal case clamps the target to the slot range.
        if (isTaped)
        {
            switch (scrollerType)
            {
                case Type.horizontal:
                    positionHelper.x += targetDelta;
                    positionHelper.x = Mathf.Clamp(positionHelper.x, minPosition, maxPosition);
                    break;
                case Type.vertical:
                    positionHelper.y += targetDelta;
                    break;
            }
            targetDelta = 0;
        }

        // Each frame covers Time.deltaTime * lerpFactor of the remaining gap: at 60 fps and factor
        // 8, about 13 percent; motion stops once within 0.01 units.
        if (Vector3.Distance(trans.localPosition, positionHelper) > 0.01f)
        {
            trans.localPosition = Vector3.Lerp(trans.localPosition, positionHelper, Time.deltaTime * lerpFactor);
            UpdateScrollbarPos();
        }
    }

    /// <summary>
    /// Records the drag start index, time and world position along the scroll axis, which EndScroll uses to tell a quick flick
    /// from a slow drag.
    /// </summary>
    void StartScroll()
    {
        if (!isTaped)
        {
            isTaped = true;
            targetDelta = 0;
            lerpFactor = 8;

            oldmousePosition = Input.mousePosition;

            // The start index comes from the actual transform, not the target, so it matches what
            // is on screen when the press begins.
            startScrollIndex = GetSelectedIndex();
            timeElapsed = Time.time;
            distance = scrollerType == Type.vertical ? scrollerCamera.ScreenToWorldPoint(Input.mousePosition).y : scrollerCamera.ScreenToWorldPoint(Input.mousePosition).x;
            moved = false;
            startScrollPosition = oldmousePosition;
            startScrolltime = Time.time;
        }
    }

    /// <summary>
    /// Snaps the target to the nearest slot; if that lands back on the start slot, checks drag
    /// speed so a quick flick still steps one slot, then announces the target index.
    /// </summary>
    void EndScroll()
    {
        if (isTaped)
        {
            deltaMousePosition = 0;
            oldMousePosition = Input.mousePosition;

            isTaped = false;
            switch (scrollerType)
            {
                case Type.horizontal:
                    positionHelper.x = NajblizszaPozycja(positionHelper.x);
                    break;
                case Type.vertical:
                    positionHelper.y = NajblizszaPozycja(positionHelper.y);
                    break;
            }

            // Speed s is world units per second along the axis: 3 units in 0.2 s gives 15, above
            // 10, so the target steps to the previous slot; below -10 it steps to the next.
            // SetSliderPos raises OnItemSelected here, and it is raised again below.
            if (startScrollIndex == GetTargetIndex())
            {

                timeElapsed = Time.time - timeElapsed;
                distance = (scrollerType == Type.vertical ? scrollerCamera.ScreenToWorldPoint(Input.mousePosition).y : scrollerCamera.ScreenToWorldPoint(Input.mousePosition).x) - distance;
                float s = distance / timeElapsed;

                if (s > 10)
                {
                    if (startScrollIndex > 0)
                    {
                        SetSliderPos(startScrollIndex - 1);
                    }
                }
                else if (s < -10)
                {
                    if (startScrollIndex < itemsCount - 1)
                    {
                        SetSliderPos(startScrollIndex + 1);
                    }
                }
            }

            int onID = GetTargetIndex();

            if (onID < itemsCount)
            {
                SelectItemIndex(onID);
            }

            // Stores the last mouse position seen by Scroll and the release time.
            endScrollPosition = oldmousePosition;
            endScrolltime = Time.time;
        }
    }

    /// <summary>
    /// Turns mouse motion since the previous frame into a world-space delta on the scroll axis
    /// scaled by scrollSpeed: 2 world units at speed 0.02 give 0.04.
    /// </summary>
    void Scroll()
    {
        if (!isTaped)
            StartScroll();

        switch (scrollerType)
        {
            case Type.horizontal:
                targetDelta = (scrollerCamera.ScreenToWorldPoint(Input.mousePosition).x - scrollerCamera.ScreenToWorldPoint(oldmousePosition).x) * scrollSpeed;
                break;
            case Type.vertical:
                targetDelta = (scrollerCamera.ScreenToWorldPoint(Input.mousePosition).y - scrollerCamera.ScreenToWorldPoint(oldmousePosition).y) * scrollSpeed;
                break;
        }

        if (!moved)
        {
            if (Mathf.Abs(targetDelta) > 0.1f)
            {
                moved = true;
                if (OnScrollerMoved != null)
                    OnScrollerMoved();
            }
        }

        oldmousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Steps from the target index, so repeated presses while still easing advance one slot each;
    /// left lowers the index.
    /// </summary>
    void MoveLeft()
    {
        if (itemsCount > 0)
            SetSliderPos(Mathf.Clamp(GetTargetIndex() - 1, 0, itemsCount - 1));
    }

    void MoveRight()
    {
        if (itemsCount > 0)
            SetSliderPos(Mathf.Clamp(GetTargetIndex() + 1, 0, itemsCount - 1));
    }

    void MoveLeftImmediately()
    {
        if (itemsCount > 0)
            SetSliderPosImmediately(Mathf.Clamp(GetTargetIndex() - 1, 0, itemsCount - 1));
    }

    void MoveRightImmediately()
    {
        if (itemsCount > 0)
            SetSliderPosImmediately(Mathf.Clamp(GetTargetIndex() + 1, 0, itemsCount - 1));
    }

    /// <summary>
    /// Sets only the target, and Update animates the move; i is not clamped here, so it must be a
    /// valid slot index.
    /// </summary>
    public void SetSliderPos(int i)
    {
        switch (scrollerType)
        {
            case Type.horizontal:
                positionHelper.x = pozycje[i] + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
            case Type.vertical:
                positionHelper.y = pozycje[i] + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
        }

        int onID = GetTargetIndex();
        SelectItemIndex(onID);
    }

    /// <summary>
    /// Clamps i and sets target and transform together so no easing happens, then announces the
    /// slot and refreshes the indicator; unlike SetSliderPos it adds no lap offset.
    /// </summary>
    public void SetSliderPosImmediately(int i)
    {
        i = Mathf.Clamp(i, 0, pozycje.Length - 1);

        switch (scrollerType)
        {
            case Type.horizontal:
                positionHelper.x = pozycje[i];
                break;
            case Type.vertical:
                positionHelper.y = pozycje[i];
                break;
        }

        int onID = GetTargetIndex();
        trans.localPosition = positionHelper;
        SelectItemIndex(onID);
        UpdateScrollbarPos();
    }



    /// <summary>
    /// Util function for update UI scrollbar.
    /// Updates scrollbarIndicator position
    /// </summary>
    private void UpdateScrollbarPos()
    {
        if (updateScrollbarIndicator)
        {
            scrollbarIndicator.localPosition = Vector3.Lerp(scrollbarIndicatorMaxRightPos, scrollbarIndicatorMaxLeftPos, Mathf.InverseLerp(minPosition, maxPosition, trans.localPosition.x));
        }
    }


    /// <summary>
    /// Index of the slot nearest the target position, shifted by currentCarousselRotation laps;
    /// positions beyond slot 0 return 0 directly.
    /// </summary>
    public int GetTargetIndex()
    {
        int idk = 0;

        float delta = float.MaxValue;
        float sPos = 0;
        switch (scrollerType)
        {
            case Type.horizontal:
                sPos = positionHelper.x + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
            case Type.vertical:
                sPos = positionHelper.y + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
        }

        if (sPos > pozycje[0])
        {
            return 0;
        }

        for (int i = 0; i < itemsCount; i++)
        {
            // Compares the signed distance between the position and each slot.
            if (delta > Mathf.Abs(sPos - pozycje[i]))
            {
                // Strict greater-than keeps the earlier index on a tie: a target of -3.5 between 0
                // and -7 returns 0.
                delta = Mathf.Abs(sPos - pozycje[i]);
                idk = i;
            }
        }

        return idk;
    }

    /// <summary>
    /// Same search as GetTargetIndex, but the result also counts whole laps: with 3 items, slot 1
    /// on lap 2 gives 7.
    /// </summary>
    public int GetSceneTargetIndex()
    {
        int idk = 0;

        float delta = float.MaxValue;
        float sPos = 0;
        switch (scrollerType)
        {
            case Type.horizontal:
                sPos = positionHelper.x + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
            case Type.vertical:
                sPos = positionHelper.y + currentCarousselRotation * fromFirstToLastItemDistance;
                break;
        }

        if (sPos > pozycje[0])
        {
            return 0;
        }

        for (int i = 0; i < itemsCount; i++)
        {
            if (delta > Mathf.Abs(sPos - pozycje[i]))
            {
                delta = Mathf.Abs(sPos - pozycje[i]);
                idk = i;
            }
        }
        return idk + currentCarousselRotation * itemsCount;
    }
     

    /// <summary>
    /// Like GetTargetIndex but measured from the transform's current position, so mid-ease it
    /// reports what is on screen; before Awake it returns 0.
    /// </summary>
    public int GetSelectedIndex()
    {
        if (trans == null)
            return 0;

        int idk = 0;

        float delta = float.MaxValue;
        float sPos = 0;
        switch (scrollerType)
        {
            case Type.horizontal:
                sPos = trans.localPosition.x;
                break;
            case Type.vertical:
                sPos = trans.localPosition.y;
                break;
        }

        if (sPos > pozycje[0])
        {
            return 0;
        }

        for (int i = 0; i < itemsCount; i++)
        {
            if (delta > Mathf.Abs(sPos - pozycje[i]))
            {
                delta = Mathf.Abs(sPos - pozycje[i]);
                idk = i;
            }
        }
        return idk;
    }

    /// <summary>
    /// Snaps to the nearest slot only on the first call after StartScroll, while lerpFactor is 8,
    /// and drops the easing to 4 for a slower settle; later calls return the value unchanged.
    /// </summary>
    float NajblizszaPozycja(float a)
    {
        if (lerpFactor == 8)
        {
            lerpFactor = 4;

            int idk = 0;
            float delta = float.MaxValue;
            for (int i = 0; i < itemsCount; i++)
            {
                if (delta > Mathf.Abs(a - pozycje[i]))
                {
                    delta = Mathf.Abs(a - pozycje[i]);
                    idk = i;
                }
            }

            return pozycje[idk];
        }
        else
            return a;
    }

    float tmp1, tmp2, Target, Pos; bool fDis;
    [HideInInspector]
    public float[] pozycje;

    bool isTaped;
    /// <summary>
    /// Number of whole laps added to positions in the index lookups and SetSliderPos.
    /// </summary>
    int currentCarousselRotation;
    float fromFirstToLastItemDistance;


    /// <summary>
    /// Ui bar that indicates scroll position. OPTIONAL
    /// </summary>
    public Transform scrollbarIndicator = null;
    /// <summary>
    /// Local x of the indicator at slot 0 (left) and at the last slot (right); y and z come from
    /// its scene position.
    /// </summary>
    public float scrollbarIndicatorMaxLeft = 0;
    public float scrollbarIndicatorMaxRight = 0;
    Vector3 scrollbarIndicatorMaxLeftPos;
    Vector3 scrollbarIndicatorMaxRightPos;
    /// <summary>
    /// optional, if setted will init scrollbarIndicator UI dots according to items count.
    /// </summary>
    public GameObject scrollbarDotBgToInit = null;
    /// <summary>
    /// Set in Awake only when an indicator is assigned, guarding UpdateScrollbarPos.
    /// </summary>
    bool updateScrollbarIndicator = false;

    /// <summary>
    /// Bounds of the slot range, used for clamping and for mapping position to the indicator.
    /// </summary>
    float minPosition;
    float maxPosition;

    float deltaMousePosition;
    Vector3 oldMousePosition;
}
