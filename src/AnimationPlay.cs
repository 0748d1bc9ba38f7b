/*
 * Optionally sets the speed of the "Anim" state and hides the object at Start. Play then
 * reactivates the object and plays its default animation.
 */
using UnityEngine;

public class AnimationPlay : MonoBehaviour
{
    public bool disableGameobjectAtStart = false;
    public float animationSpeed = 1f;

    //

    void Start()
    {
        // Requires an Animation component holding a state named "Anim" whenever the speed is not
        // 1.
        if (animationSpeed != 1f)
            gameObject.GetComponent<Animation>()["Anim"].speed = animationSpeed;
        if (disableGameobjectAtStart)
            gameObject.SetActive(false);
    }

    //

    public void Play()
    {
        if (disableGameobjectAtStart)
            gameObject.SetActive(true);
        gameObject.GetComponent<Animation>().Play();
    }
}
