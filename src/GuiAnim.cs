/*
 * Slides a transform between a shown position, taken from where it sits at Awake, and a hidden
 * position given either absolutely or as an offset from the shown one, in world or local space
 * depending on useLocalPos. Show and Hide set the target and enable the component. Update then
 * eases towards that target and disables the component again on arrival, so it only runs while
 * moving. The Edit methods shift the stored endpoints, while HideImmediately, ShowWithoutAnim and
 * FixShowPos jump without easing.
 */
using UnityEngine;

public class GuiAnim : MonoBehaviour {
	public float speed= 0.5f;
	public bool useLocalPos;
	
	/// <summary>
	/// An absolute hidden position, or, with delta set, an offset added to the shown position.
	/// </summary>
	public Vector3 hideOrDeltaPos;
	public bool delta;
	public bool hideAtAwake;
	public bool showAnimAtAwake;

    [HideInInspector]
	public Vector3 showPosLocal;
    [HideInInspector]
    public Vector3 hidePosLocal;
    
    public bool show;
	[HideInInspector]
	public Vector3 showPos;
    [HideInInspector]
    public Vector3 hidePos;

    Transform trans;

    float tmpTime;
    float deltaTime;
    bool awaked;

    void Awake()
    {
        awaked = true;

        trans = transform;
        showPos = trans.position;
        showPosLocal = trans.localPosition;


        // In local mode hidePos holds local coordinates; Start copies it into hidePosLocal, which
        // Update reads.
        if ( useLocalPos ) {
            if ( delta )
                hidePos = showPosLocal + hideOrDeltaPos;
            else 
                hidePos = hideOrDeltaPos;

            // The hidden position keeps the shown depth, so only x and y of hideOrDeltaPos take
            // effect.
            hidePos.z = showPosLocal.z;
            if ( hideAtAwake ) {
                show=false;
                trans.localPosition = hidePos;
            }

        }
        else {
            if ( delta )
                hidePos = showPos + hideOrDeltaPos;
            else 
                hidePos = hideOrDeltaPos;
            
            hidePos.z = showPos.z;
            if ( hideAtAwake ){
                show=false;
                trans.position = hidePos;
            }
        }

    }

	void Start () {
		// Keeps Update idle until Show or Hide is called.
		enabled=false;
		if ( showAnimAtAwake ) {
            if (useLocalPos)
            {
                trans.localPosition = hidePos;
            }
            else
            {
                trans.position = hidePos;
            }
			Show();
		}

        // Must follow Awake's computation of hidePos; local-mode hiding and EditHideDeltaPosition
        // rely on this copy.
        hidePosLocal = hidePos;
	}

    public void HideImmediately() {
        if (useLocalPos) {
            transform.localPosition = hidePos;
        }
        else {
            transform.position = hidePos;
        }
    }

    /// <summary>
    /// Сдвигает и show, и hide позиции
    /// </summary>
    /// <param name="del">Delta (не позиция!)</param>
    public void EditPositions( Vector3 del)
    {
        // Before Awake the endpoints are not yet captured, so only the transform is moved; Awake
        // will then record the moved position as shown.
        if (awaked)
        {
            if (useLocalPos)
            {
                showPosLocal += del;
                hidePosLocal += del;
            }
            else
            {
                showPos += del;
                hidePos += del;
            }
        }
        if (useLocalPos)
            transform.localPosition += del;
        else
            transform.position += del;
    }

    public void EditHideDeltaPosition( Vector3 del)
    {
        hideOrDeltaPos += del;
        if (useLocalPos)
        {
            hidePosLocal += del;
        }
        else
        {
            hidePos += del;
        }
    }

	public void Show() {
		// This start time drives the easing factor in Update.
		tmpTime= Time.realtimeSinceStartup;
		show=true;
		enabled=true;
	}

    public void ShowWithoutAnim()
    {
        show = true;
        if (useLocalPos) {
            trans.localPosition = showPosLocal;
        }
        else {
            trans.position = showPos;
        }
    }

	public void Hide(){
		tmpTime= Time.realtimeSinceStartup;
		show=false;
		enabled=true;
	}


	void Update(){
		// Real time is used, so the animation runs even when Time.timeScale is zero.
		deltaTime= Time.realtimeSinceStartup-tmpTime;

		if ( useLocalPos ) {
            if (show)
            {
                if (Vector3.Distance(trans.localPosition, showPosLocal) > 0.01f)
                {                   
                    // The blend factor grows with time since Show or Hide, so motion speeds up;
                    // with speed 0.5 the factor reaches 1 after 2 seconds and the transform lands
                    // on the target.
                    trans.localPosition = Vector3.Lerp(trans.localPosition, showPosLocal, deltaTime * speed);
                }
                else {
                    // Within 0.01 units the transform snaps exactly onto the target and the
                    // component switches itself off.
                    trans.localPosition = showPosLocal;
                    enabled = false;
                }
            }
            else {      
                if (Vector3.Distance(trans.localPosition, hidePosLocal) > 0.01f)
                {                   
                    trans.localPosition = Vector3.Lerp(trans.localPosition, hidePosLocal, deltaTime * speed);
                }
                else {
                    trans.localPosition = hidePosLocal;
                    enabled = false;
                }
            }
				
        }
        else
        {
            if (show)
            {
                if (Vector3.Distance(trans.position, showPos) > 0.01f)
                {                   
                    trans.position = Vector3.Lerp(trans.position, showPos, deltaTime * speed);
                }
                else
                {
                    trans.position = showPos;
                    enabled = false;
                }
            }
            else {      
                if (Vector3.Distance(trans.position, hidePos) > 0.01f)
                {                   
                    trans.position = Vector3.Lerp(trans.position, hidePos, deltaTime * speed);
                }
                else {
                    trans.position = hidePos;
                    enabled = false;
                }
            }
        }
	}

    /// <summary>
    /// Jumps to the shown position and stops any running animation, without changing show.
    /// </summary>
    public void FixShowPos()
    {
        if (useLocalPos) {
            trans.localPosition = showPosLocal;
        }
        else {
            trans.position = showPos;
        }
        enabled = false;
    }

}
