/*
 * Controls an imported animated model by step number using clips named "Anim", "Idle", "Hide" and
 * "Loop". Start sets the Anim speed and plays Idle or Hide. A frame later it collapses the scale
 * if scaling in, and either deactivates the object until its enable step or shows the static mesh.
 * On the activation step it plays Anim, returning to Idle when that clip exists, or otherwise
 * waits for the end and then deactivates or shows the static mesh again. In hard mode, steps are
 * ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[SelectionBase]
public class SceneElementFbx : SceneElementBase
{
    public float animSpeed = 1f;
    Animation anim;
    public int enableGameobjectOnStep;
    public int activateOnStepNo;
    public int disableGameobjectOnStep = -1;
    public int delta;
    public bool animScale;
    float animScaleFactor = 0f;
    public float animScaleSpeed = 1f;
    Transform trans;
    Vector3 s0;
    Vector3 s1;
    bool dontDisableGameObject;
    bool hasIdle;
    bool alowToDisableAtInvisible;
    public bool disableObjectAtAnimEnds = false;

    IEnumerator Start()
    {
        trans = transform;

        s0 = Vector3.zero;
        s1 = trans.localScale;
        animScaleFactor = 0;

        anim = GetComponent<Animation>();

        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();

        // A clip named Anim must exist, because the indexer result is used directly.
        anim["Anim"].speed = animSpeed;
        hasIdle = anim["Idle"] != null;

        if(hasIdle)
        {
            anim.Play("Idle");
        }
        else if (anim["Hide"] != null)
        {
            anim.Play("Hide");
        }

        // The rest runs on the next frame, after the first clip has started.
        yield return 0;

        if(animScale)
        {
            trans.localScale = s0;
        }

        // An enable step of 0 means the object is visible from the start.
        if (enableGameobjectOnStep != 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            if(!hasIdle)
            {
                SwapToStaticMesh();
            }
        }  
    }

    public override void DisableOnInvisible()
    {
        // Only allowed once the activation step has played.
        if(alowToDisableAtInvisible)
        {
            gameObject.SetActive(false);
        }
    }
    public override void Handle()
    {
        unhandled = false;
        // Unlike the other elements, this one checks that the controller exists before
        // registering.
        if (SceneElementsEventsController.Instance)
        {
            SceneElementsEventsController.Instance.AddElement(this);
        }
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
        // In hard mode every step is ignored, so the object keeps its state from Start.
        if(GameManager.Instance.useHardMode)
        {
            return;
        }

        if (enableGameobjectOnStep == stepNo)
        {
            gameObject.SetActive(true);

            if (hasIdle)
            {
                anim.Play("Idle");
            }

            enabled = false;
        }

        // The disable step stops listening and hides the object for good.
        if (disableGameobjectOnStep == stepNo)
        {
            Unhandle();
            gameObject.SetActive(false);
            enabled = false;
        }

        if (activateOnStepNo + delta == stepNo)
        {
            gameObject.SetActive(true);

            // An object visible from the start without Idle was showing its static mesh, so it
            // switches to the skinned mesh to animate.
            if(enableGameobjectOnStep == 0 && !hasIdle)
            {
                SwapToSkinnedMesh();
            }

            // Update runs only when there is a scale-in to perform.
            enabled = animScale;

            if (hasIdle)
            {
                anim.CrossFade("Anim", 0.25f);
                anim.CrossFadeQueued("Idle", 0.25f);
            }
            else
            {
                anim.Play("Anim");
                StartCoroutine(WaitForAnimation(anim));
            }

            if(anim["Loop"] != null)
            {
                // Loop is queued to start once the other clips have finished.
                anim.PlayQueued("Loop", QueueMode.CompleteOthers);
            }

            alowToDisableAtInvisible = true;
        }

		// Stops listening once the animation step is reached when there is no disable step.
		if (activateOnStepNo + delta == stepNo && disableGameobjectOnStep < 0)
        {
            Unhandle();
        }
    }

    System.Collections.IEnumerator WaitForAnimation(Animation animation)
    {
        // Checks once per frame until no clip is playing.
        while (animation.isPlaying)
        {
             yield return null;
        }

        if (disableObjectAtAnimEnds)
        {
            gameObject.SetActive(false);
        }
        else
        {
            SwapToStaticMesh();
        }
    }

    void SwapToSkinnedMesh()
    {
        SkinnedMeshRenderer skinnedMRender = GetComponentInChildren<SkinnedMeshRenderer>();
        MeshRenderer meshRender = GetComponentInChildren<MeshRenderer>();

        // Both renderer kinds must be present among the children, or nothing changes.
        if (!skinnedMRender || !meshRender)
        {
            return;
        }

        skinnedMRender.enabled = true;
        meshRender.enabled = false;
    }

    void SwapToStaticMesh()
    {
        SkinnedMeshRenderer skinnedMRender = GetComponentInChildren<SkinnedMeshRenderer>();
        MeshRenderer meshRender = GetComponentInChildren<MeshRenderer>();

        if (!skinnedMRender || !meshRender)
        {
            return;
        }

        skinnedMRender.enabled = false;
        meshRender.enabled = true;
    }

    void Update()
    {
        if (animScale)
        {
            // With animScaleSpeed 1 and deltaTime 0.02, the factor goes 0, 0.02, 0.0396, easing
            // toward 1.
            animScaleFactor = Mathf.Lerp(animScaleFactor, 1f, Time.deltaTime * animScaleSpeed);
            trans.localScale = Vector3.Lerp(s0, s1, animScaleFactor);

            if(animScaleFactor >= 1f)
            {
                enabled = false;
            }
        }
    }
}
