/*
 * Shows one ball preview and one hat preview from among the children of two parents, collecting
 * them on first use. A ball change can be animated: the visible preview shrinks to nothing, the
 * selection switches, and the new preview grows back to full size. The animation runs on unscaled
 * time, so it also plays while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerPreviewObject : MonoBehaviour
{
    public Transform ballPreviewParent,
        hatPreviewParent;
    private GameObject[] ballPreviews,
        hatPreviews;

    private Vector3 scale0, scale1;

    private bool initialized = false;

    private void Init()
    {
        initialized = true;

        ballPreviews = new GameObject[ballPreviewParent.childCount];
        for(int i=0; i<ballPreviews.Length; i++)
        {
            ballPreviews[i] = ballPreviewParent.GetChild(i).gameObject;
        }

        hatPreviews = new GameObject[hatPreviewParent.childCount];
        for(int i=0; i<hatPreviews.Length; i++)
        {
            hatPreviews[i] = hatPreviewParent.GetChild(i).gameObject;
        }

        scale0 = Vector3.zero;
        // The first ball's scale is taken as the full size for every ball preview.
        scale1 = ballPreviews[0].transform.localScale;
    }

    public void SetBallPreview(int id, bool anim = false)
    {
        if(!initialized)
            Init();

        if(anim)
        {
            // Stops any running animation first, so a new selection restarts the shrink and grow
            // sequence.
            StopAllCoroutines();
            StartCoroutine("AnimShowBall", id);
        }
        else
        {
            for(int i=0; i<ballPreviews.Length; i++)
            {
                ballPreviews[i].SetActive(id == i);
            }
        }
    }

    public void SetHatPreview(int id)
    {
        if(!initialized)
            Init();

        for(int i=0; i<hatPreviews.Length; i++)
        {
            hatPreviews[i].SetActive(id == i);
        }
    }

    IEnumerator AnimShowBall(int id)
    {
        Transform trans = null;
        for(int i=0; i<ballPreviews.Length; i++)
        {
            if(ballPreviews[i].activeSelf)
            {
                trans = ballPreviews[i].transform;
            }
        }

        float f = 0f;
        // At speed 8 each phase lasts about an eighth of a second.
        float speed = 8f;
        do
        {
            trans.localScale = Vector3.Lerp(scale1, scale0, f);
            f += Time.unscaledDeltaTime * speed;
            yield return null;
        }while(f < 1f);
        // The new preview is set to zero scale before it is shown so it grows from nothing. The
        // old one is restored to full size after it is hidden.
        ballPreviews[id].transform.localScale = scale0;
        SetBallPreview(id, false);
        trans.localScale = scale1;
        trans = ballPreviews[id].transform;

        f = 0f;
        do
        {
            trans.localScale = Vector3.Lerp(scale0, scale1, f);
            f += Time.unscaledDeltaTime * speed;
            yield return null;
        }while(f < 1f);
        trans.localScale = scale1;

        yield break;
    }
}
