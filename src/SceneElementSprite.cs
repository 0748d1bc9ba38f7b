/*
 * Fades a sprite in when the game reaches a set step. Start saves the sprite's color as the
 * target, makes it transparent, and deactivates the object. On the matching step it reactivates
 * the object and Update raises alpha from 0, either by lerp, by linear time, or through an alpha
 * curve sampled at a linearly growing factor.
 */
using UnityEngine;

public class SceneElementSprite : SceneElementBase
{
    public int activateOnStepNo;
    bool dontDisableGameObject = false;

    public enum AnimMoveType {lerp, linear, useCurveWithLinearSpeed};
    public AnimMoveType animMoveType;
    public float speedShow = 4f;
    SpriteRenderer sprRend;
    Color c0, c1;
    float startAnimTime;
    float factor;
    public AnimationCurve alphaCurve;



    void Start()
    {

        sprRend = GetComponent<SpriteRenderer>();


        c1 = sprRend.color;
        c0 = c1;
        // c0 is the same color with zero alpha, the start of the fade.
        c0.a = 0f;
        sprRend.color = c0;


        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();

        factor = 0;

        enabled = false;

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

        if (activateOnStepNo == stepNo)
        {
            StartAnim();
            
            // Unhandle also lets the object be deactivated once it leaves the view.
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
                    // Lerping toward 1.05 lets factor pass 1 and end the fade.
                    factor = Mathf.Lerp(factor, 1.05f, speedShow * Time.deltaTime);
                    sprRend.color = Color.Lerp(c0, c1, factor);
                    break;
                case AnimMoveType.linear:
                    factor += speedShow * Time.deltaTime;
                    sprRend.color = Color.Lerp(c0, c1, factor);
                    break;
                case AnimMoveType.useCurveWithLinearSpeed:
                    // With speedShow 2, the curve's 0 to 1 range is covered in 0.5 seconds.
                    factor += speedShow * Time.deltaTime;
				sprRend.color = Color.Lerp(c0, c1, alphaCurve.Evaluate(factor));
                    break;
            }            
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
