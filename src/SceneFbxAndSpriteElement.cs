/*
 * Shows a 3D model and, at its activation step, swaps it for a sprite whose scale and alpha follow
 * curves as factor rises toward 1, optionally while moving. If showOnStepNo is above 0, the model
 * stays hidden until that step. The element deactivates itself when a curve ends with scale or
 * alpha near zero; otherwise Update stops once factor passes 1, unless movement keeps it running.
 */
using UnityEngine;

[SelectionBase]
public class SceneFbxAndSpriteElement : SceneElementBase
{
    public int showOnStepNo;
    public int sctivateOnStepNo;
    public SpriteRenderer mySprite;
    public Renderer fbxRenderer;
    public float triggerToDisableFbxRendererAndEnableSprite;

    public float speed;

    public bool useAnimScale;
    public AnimationCurve scaleCurve;

    public bool useAnimAlpha;
    public AnimationCurve alphaCurve;

    public bool move;
    public Vector3 moveVector;

    Transform trans;
    Vector3 scale1;
    float startAnimTime;
    float factor;

    Color tmpColor;

    void Start()
    {
        trans = transform;
        scale1 = trans.localScale;

        // The sprite stays off until StartAnim.
        mySprite.enabled = false;

        if(showOnStepNo > 0)
        {
            fbxRenderer.enabled = false;
        }

        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();

        factor = 0;

        enabled = false;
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

        // Because of the else, when the show and activation steps are equal only the show runs.
        if (showOnStepNo == stepNo)
        {
            mySprite.enabled = false;
            fbxRenderer.enabled = true;
        }
        else if (sctivateOnStepNo == stepNo)
        {
            StartAnim();

            Unhandle();
        }
    }

    void StartAnim()
    {
        fbxRenderer.enabled = false;
        mySprite.enabled = true;

        factor = 0;
        startAnimTime = Time.time;
        enabled = true;
    }

    void Update()
    {
        if (factor < 1f)
        {
            // Lerping toward 1.01 lets factor pass 1; with speed 3 and deltaTime 0.02, the first
            // frame gives about 0.06.
            factor = Mathf.Lerp(factor, 1.01f, speed * Time.deltaTime);
            UpdateParticle();
        }
        else
        {
            if(!disableAfterBecameInvisible)
            {
                disableAfterBecameInvisible = true;
            }
            // When move is set, Update keeps running after the curves end so translation
            // continues.
            if(!move)
            {
                enabled = false;
            }
        }
        if (move)
        {
            UpdateMove();
        }
    }

    void UpdateParticle()
    {
        if (useAnimScale)
        {
            UpdateScale();
        }
        
        UpdateCurrentSprite();

        if(useAnimAlpha)
        {
            UpdateCurrentSpriteAlpha();
        }
    }

    void UpdateMove()
    {
        trans.Translate(moveVector * Time.deltaTime);
    }


    void UpdateScale()
    {
        // Scale is the scene scale times the curve value, so a value of 0.5 gives half size.
        trans.localScale = scale1 * scaleCurve.Evaluate(factor);

        if (factor >= 1f)
        {
            // Only when the curve has ended nearly at zero is the element retired and deactivated.
            if (trans.localScale.x < 0.01f)
            {
                Unhandle();
                gameObject.SetActive(false);
            }
        }
    }

    void UpdateCurrentSpriteAlpha()
    {
        tmpColor = mySprite.color;
        tmpColor.a = alphaCurve.Evaluate(factor);
        mySprite.color = tmpColor;

        if(factor >= 1f)
        {
            // A fade that ends nearly transparent retires and deactivates the element.
            if (tmpColor.a < 0.01f)
            {
                Unhandle();
                gameObject.SetActive(false);
            }
        }
    }

    
    void UpdateCurrentSprite()
    {
        if (fbxRenderer.enabled)
        {
            if (factor > 0f)
            {
                // Once factor reaches this threshold, the sprite replaces the model.
                if (factor >= triggerToDisableFbxRendererAndEnableSprite)
                {
                    mySprite.enabled = true;
                    fbxRenderer.enabled = false;
                }
            }
        }
    }
}
