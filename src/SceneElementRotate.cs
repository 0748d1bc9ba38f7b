/*
 * Once the step reaches sctivateOnStepNo, rotates the object by rotVelocity degrees per second,
 * and it keeps spinning from then on.
 */
using UnityEngine;

public class SceneElementRotate : SceneElementBase
{
    public int sctivateOnStepNo;

    public Vector3 rotVelocity;
    Transform trans;
    bool move;

    void Start()
    {
        trans = transform;
        move = false;

        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();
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
    }

    public override void HandleOnStep(int stepNo)
    {
        if (unhandled)
        {
            return;
        }

        // Using <= means a step past the target still starts rotation, for example target 3 seen
        // first at step 5.
        if (sctivateOnStepNo <= stepNo)
        {
            StartAnim();
            
            // Unhandle only stops step checks, so rotation continues.
            Unhandle();
        }
    }

    void StartAnim()
    {
        move = true;
    }

    void Update()
    {
        if (move)
        {
            trans.Rotate(rotVelocity * Time.deltaTime);
        }
    }
}
