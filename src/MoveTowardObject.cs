/*
 * Moves this object toward targetPosition, scaled by the game timer's player speed and
 * speedMultiply, only between AnimStart and arrival.
 */
using UnityEngine;

public class MoveTowardObject : MonoBehaviour
{

	public Vector3 targetPosition;

    Transform trans;

    public float speedMultiply = 1f;

    public void AnimStart()
    {
        this.enabled = true;
    }

	// Use this for initialization
	void Start () 
	{
        trans = this.transform;
        this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{			
        trans.position = Vector3.MoveTowards(trans.position, targetPosition, Time.deltaTime * GameTimer.Instance.playerSpeed * speedMultiply);

        // Disabling stops Update, so each AnimStart runs one move.
        if (trans.position == targetPosition)
            this.enabled = false;
	}

}
