/*
 * Gathers the ball and hat objects under its "balls" and "hats" children, then hides itself.
 * Callers borrow a ball or hat by index and hand it back through the Reset methods, which put it
 * under its holder again.
 */
using UnityEngine;


public class PlayerBallsContainer : MonoBehaviour
{
    private Transform ballsParent;
    private Transform[] balls;

    private Transform hatsParent;
    private Transform[] hats;

    void Start ()
    {
        ballsParent = transform.FindChild("balls");
        balls = new Transform[ballsParent.childCount];
        for(int i=0; i<balls.Length; i++)
        {
            balls[i] = ballsParent.GetChild(i);
        }

        hatsParent = transform.FindChild("hats");
        hats = new Transform[hatsParent.childCount];
        for(int i=0; i<hats.Length; i++)
        {
            hats[i] = hatsParent.GetChild(i);
        }

        gameObject.SetActive(false);
    }

    public Transform GetBall(int i)
    {
        return balls[i];
    }

    public void ResetBall(Transform ball) 
    {
        if(ball != null)
            ball.parent = ballsParent;
    }

    public Transform GetHat(int i)
    {
        // A negative index means no hat is equipped, so null is returned.
        if(i < 0)
            return null;

        return hats[i];
    }
    
    public void ResetHat(Transform hat) 
    {
        if(hat != null)
            hat.parent = hatsParent;
    }
}
