/*
 * Blinks a hand hint made of sprites: Start hides both sprite groups and switches the object off.
 * Animatuj, when run as a coroutine, alternates which group is visible every blinkInterval
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class HandAnimTutorial : MonoBehaviour
{
    public SpriteRenderer[] mySprites0;
    public SpriteRenderer[] mySprites1;
    public float blinkInterval = 0.22f;
    void Start()
    {
        foreach (var item in mySprites0)
        {
            item.enabled = false;
        }
        foreach (var item in mySprites1)
        {
            item.enabled = false;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows group 1 first, then group 0, each for blinkInterval seconds, and repeats until the
    /// coroutine is stopped or the object is disabled.
    /// </summary>
    IEnumerator Animatuj()
    {
        while (true)
        {
            foreach (var item in mySprites0)
            {
                item.enabled = false;
            }
            foreach (var item in mySprites1)
            {
                item.enabled = true;
            }
            yield return new WaitForSeconds(blinkInterval);
            foreach (var item in mySprites0)
            {
                item.enabled = true;
            }
            foreach (var item in mySprites1)
            {
                item.enabled = false;
            }
            yield return new WaitForSeconds(blinkInterval);
        }
    }
}
