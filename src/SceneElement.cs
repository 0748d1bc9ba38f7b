/*
 * Animates a scene object in at a given step and optionally out again a number of steps later.
 * Start records the resting position and scale, moves the object to its show offset at zero scale,
 * and deactivates it unless showing is not animated. On the show step, Update drives factor from 0
 * to 1, moving from the offset to the rest pose and growing. On the hide step, the same factor
 * moves it from its current spot toward the hide offset while shrinking, then deactivates it.
 */
using UnityEngine;

public class SceneElement : SceneElementBase
{
    public int sctivateOnStepNo;
    public int disableWholeGameObjectOnStepNo = -1;
    public int deactivateAfterSteps;

    public enum AnimMoveType {lerp, linear};
    public AnimMoveType animMoveType;
    /// <summary>
    /// Set when showing is not animated, so the object stays visible from the start.
    /// </summary>
    bool dontDisableGameObject = false;
    public bool animShow = true;
    public float speedShow = 4f;
    public bool animHide = true;
    public float speedHide = 1f;
    public Vector3 deltaShowPos;
    public Vector3 deltaHidePos;
    public bool animScale = true;
    Vector3 pos0, pos1;
    Vector3 pos0hide, pos1hide;
    Vector3 scale0, scale1;
    Transform trans;
    float startAnimTime;
    float factor;

    void Start()
    {

        trans = transform;

        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();

        factor = 0;

        pos1 = trans.position;

        if(animShow)
        {
            pos0 = pos1 + deltaShowPos;
            // With factor at 0 this places the object at the show offset.
            UpdatePosition();
        }
        else
        {
            pos0 = pos1;
            dontDisableGameObject = true;
        }

        if(animHide)
        {
            pos0hide = pos1 + deltaHidePos;
            UpdatePosition();
        }

        if (animScale)
        {
            // Scaling in starts from nothing and grows to the scale set in the scene.
            scale0 = Vector3.zero;
            scale1 = trans.localScale;
            trans.localScale = scale0;
            UpdateScale();
        }

        enabled = false;

        // The object stays hidden until StartAnim reactivates it.
        if(!dontDisableGameObject)
            gameObject.SetActive(false);
    }

    public override void DisableOnInvisible()
    {
        gameObject.SetActive(false);
    }
    public override void Handle()
    {
        unhandled = false;
        SceneElementsEventsController.Instance.AddElement(this);
    }
    public override void Unhandle()
    {
        unhandled = true;
        disableAfterBecameInvisible = true;
    }

    public override void HandleOnStep(int stepNo)
    {
        if (unhandled)
        {
            return;
        }

        if (sctivateOnStepNo == stepNo)
        {
            if (animShow)
            {
                StartAnim();
            }
            // Without a hide animation there is nothing more to wait for after showing.
            if (!animHide)
            {
                Unhandle();
            }
        }

        // The hide step is the activation step plus deactivateAfterSteps, for example 5 + 3 = 8.
        if (sctivateOnStepNo + deactivateAfterSteps == stepNo)
        {
            if (speedHide == 0)
            {
                // With speedHide at 0, hiding reuses the show speed at a third, so 4 becomes 1.32.
                speedShow *= 0.33f;
            }
            else 
            {
                speedShow = speedHide;
            }
            // Clearing animShow switches Update and UpdateScale to their hide branches.
            animShow = false;

            dontDisableGameObject = false;

            // Hiding starts from wherever the object is now, even if the show did not finish.
            pos1hide = trans.position;
            StartAnim();

            Unhandle();
        }
    }

    void StartAnim()
    {
        gameObject.SetActive(true);

        factor = 0;
        startAnimTime = Time.time;
        enabled = true;
    }

    void Update()
    {
        if (factor < 1f)
        {
            switch (animMoveType)
            {
                case AnimMoveType.lerp:
                    // The lerp target of 1.05 lets factor exceed 1 and end the loop, whereas
                    // linear mode at speed 4 reaches 1 in 0.25 seconds.
                    factor = Mathf.Lerp(factor, 1.05f, speedShow * Time.deltaTime);
                    break;
                case AnimMoveType.linear:
                    factor += speedShow * Time.deltaTime;
                    break;
            }

            if (animShow)
            {
                UpdatePosition();
                if (animScale)
                {
                    UpdateScale();
                }
            }
            else if (animHide)
            {
                UpdatePositionDeactivate();
                if (animScale)
                {
                    UpdateScale();
                }
            }
        }
        else if (!animShow && animHide)
        {
            // The hide has finished, so the object is deactivated.
            if (!dontDisableGameObject)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            // The show has finished, so Update stops.
            enabled = false;
        }
    }

    void UpdatePosition()
    {
        trans.position = Vector3.Lerp(pos0, pos1, factor);
    }

    void UpdatePositionDeactivate()
    {
        trans.position = Vector3.Lerp(pos1hide, pos0hide, factor);
    }

    void UpdateScale()
    {
        if (animShow)
        {
            trans.localScale = Vector3.Lerp(scale0, scale1, factor);
        }
        else if(animHide)
        {
            // Scale runs backward during hiding, from full size down to zero.
            trans.localScale = Vector3.Lerp(scale0, scale1, 1f - factor);
        }
    }

    void OnBecameInvisible()
    {
        if (disableAfterBecameInvisible)
        {
            gameObject.SetActive(false);
        }
    }
}
