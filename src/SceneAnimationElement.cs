/*
 * Plays this object's Animation when the game reaches a set step, optionally blends a shared
 * material from its starting color toward targetColor, and moves it every frame until it drops
 * below a height limit and deactivates. Start registers it with SceneElementsEventsController, and
 * then turns Update off. A later HandleOnStep call on the matching step starts the animation and
 * re-enables Update.
 */
using UnityEngine;

[SelectionBase]
public class SceneAnimationElement : SceneElementBase
{
    public int sctivateOnStepNo;
    public float speed;
    public bool changeColor;
    public Color targetColor;
    Color color0;
    Animation anim;
    public Vector3 moveVector;
    Transform trans;
    Vector3 scale1;
    float startAnimTime;
    float factor;
    Material mat;

    /// <summary>
    /// World-space y below which Update deactivates the object.
    /// </summary>
    float positionDisableTrigger = -50f;

    void ApplyColorChanges() 
    {
		if (mat != null)
			mat.color = GameColorManager.Instance.currentLevelColorsDescription.levelSceneElementMainColor;
    }

    void Start()
    {
		GameColorManager.Instance.OnColorChanged += ApplyColorChanges;

        trans = transform;
        scale1 = trans.localScale;

        anim = GetComponent<Animation>();
        
        if (changeColor)
        {
            // The first child's material becomes mat, and every later child is given that same
            // material, so one color change recolors them all; this needs at least one child with
            // a Renderer.
            for (int i = 0; i < trans.childCount; i++)
            {
                if (i == 0)
                {
                    mat = trans.GetChild(i).GetComponent<Renderer>().material;
                }
                else
                {
                    trans.GetChild(i).GetComponent<Renderer>().material = mat;
                }
            }

            color0 = mat.color;
        }

        // If there is no GameTimer yet, registration is retried once after one second, by method
        // name.
        if (GameTimer.Instance == null) Invoke ("Handle", 1f);
        else Handle ();

        factor = 0;
        // Update stays off until StartAnim turns it on.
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
		GameColorManager.Instance.OnColorChanged -= ApplyColorChanges;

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
            StartAnim();
            
            // Unhandle makes the element fire only once and also stops it following global color
            // changes.
            Unhandle();
        }
    }
    void StartAnim()
    {
        factor = 0;
        startAnimTime = Time.time;
        anim.Play();
        enabled = true;
    }
    void Update()
    {
        if (changeColor && factor < 1f)
        {
            // Lerping toward 1.01 rather than 1 lets factor pass 1 and end the fade; with speed 2
            // and deltaTime 0.02, factor goes from 0 to about 0.04 on the first frame.
            factor = Mathf.Lerp(factor, 1.01f, speed * Time.deltaTime);
            mat.color = Color.Lerp(color0, targetColor, factor);
        }

        // Translate uses local axes by default, so moveVector follows the object's rotation.
        trans.Translate(moveVector * Time.deltaTime);

        if (trans.position.y < positionDisableTrigger)
        {
            gameObject.SetActive(false);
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
