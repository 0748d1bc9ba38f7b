/*
 * Shows a UI Text with an optional colour and scale tween. ShowAnim stores the endpoints and
 * restarts the AnimCor coroutine. AnimCor holds the first frame, hides relatedAnim and then eases
 * toward the target. Every public entry point and OnDisable first make sure the Transform and Text
 * references are cached, so calls work even before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AnimatedText : MonoBehaviour 
{
    public bool hideOnStart = true;
    public GuiImageAnim relatedAnim;
    //
    Text myText;
    Transform trans;
    //
    Vector3 one;
    bool initialized;
    //
    Color fromColor, toColor;
    Vector3 fromScale, toScale;
    float holdFirstFrameTime;
    /// <summary>
    /// Must be positive, or factor never grows and AnimCor never ends.
    /// </summary>
    float speed;

    private void Init()
    {
        one = Vector3.one;
        trans = transform;
        myText = GetComponent<Text>();
    }

    //

    void Start()
    {
        if (!initialized)
            Init();
        if (hideOnStart)
            Hide();
    }

    //

    public void Hide()
    {
        if (!initialized)
            Init();
        myText.enabled = false;
    }

    //

    public void SetFrame(Color toColor, float toScale)
    {
        if (!initialized)
            Init();
        myText.enabled = true;
        myText.color = toColor;
        trans.localScale = one * toScale;
    }

    //

    public void SetText(string txt)
    {
        if (!initialized)
            Init();
        myText.enabled = true;
        myText.text = txt;
    }

    //

    public void SetColor(Color c)
    {
        if (!initialized)
            Init();
        myText.color = c;
    } 

    //

    public void ShowAnim(Color _fromColor, Color _toColor, float _fromScale, float _toScale, float _holdFirstFrameTime, float _speed)
    {
        if (!initialized)
            Init();
        myText.enabled = true;
        //
        fromColor = _fromColor;
        toColor = _toColor;
        fromScale = one * _fromScale;
        toScale = one * _toScale;
        speed = _speed;
        holdFirstFrameTime = _holdFirstFrameTime;
        //
        StopCoroutine("AnimCor");
        StartCoroutine("AnimCor");
        //
        if (relatedAnim)
            relatedAnim.Show();
    }

    //

    private void OnDisable()
    {
        if (!initialized)
            Init();
        StopCoroutine("AnimCor");
        Hide();
        //
        if (relatedAnim)
            relatedAnim.Hide();
    }

    //

    IEnumerator AnimCor()
    {
        float factor;
        myText.color = fromColor;
        trans.localScale = fromScale;
        //
        yield return new WaitForSeconds(holdFirstFrameTime);
        //
        if (relatedAnim)
            relatedAnim.Hide();
        //
        factor= 0f;
        // factor eases toward 1.1, not 1, so it passes 1 in a finite number of frames. Color.Lerp
        // and Vector3.Lerp clamp t, so the overshoot lands exactly on the target. Example: with
        // speed 5 and a frame of 0.02 s, factor goes 0, then 0.11, then 0.209, and so on.
        do
        {
            factor = Mathf.Lerp(factor, 1.1f, speed * Time.deltaTime);
            myText.color = Color.Lerp(fromColor, toColor, factor);
            trans.localScale = Vector3.Lerp(fromScale, toScale, factor);
            yield return 0;
        }
        while (factor < 1f);
        // A fade to near-zero alpha ends with the text disabled, not left drawn invisibly.
        if (toColor.a < 0.01f)
            myText.enabled = false;
    }
	
}
