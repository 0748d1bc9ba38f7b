/*
 * Plays a short flash when Show is called: this sprite, a detached static sprite copied to its
 * pose, and a white plane start opaque, then Update fades all three toward transparent and
 * disables them and itself once alpha drops below 0.05.
 */
using UnityEngine;

public class TeleportEffect : MonoBehaviour 
{
	public Transform transStatic;
	public SpriteRenderer whitePlane;

	SpriteRenderer rendStatic;
	Transform trans;
	SpriteRenderer rend;
	Color c0, c1;
	Color currentColor;

	float showTime;
	float speed=6;
	
	// Use this for initialization
	void Start () 
	{
		trans=transform;
		rend=GetComponent<SpriteRenderer>();
		rendStatic=transStatic.GetComponent<SpriteRenderer>();
		c0=new Color(1, 1, 1, 0);//color flare
		c1=new Color(1, 1, 1, 1);//color static
		// Detached so the static sprite stays where Show placed it while this object moves.
		transStatic.parent=null;
		rend.enabled=false;
		rendStatic.enabled=false;
		whitePlane.enabled=false;
		enabled=false;
		return;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(showTime+0.1 > Time.time)//wait a bit for the static to be displayed
			return;
		// The fade is exponential: at 60 fps, deltaTime times 6 is 0.1, so each frame moves alpha
		// about a tenth of the way to zero.
		currentColor=Color.Lerp(currentColor, c0, Time.deltaTime*speed);
		rend.color=currentColor;
		rendStatic.color=currentColor;
		whitePlane.color=Color.Lerp(currentColor, c0, 0.33f);
		if(currentColor.a<0.05f)
		{
			rend.enabled=false;
			rendStatic.enabled=false;
			whitePlane.enabled=false;
			enabled=false;
		}
		return;
	}
	
	public void Show()
	{
		if(!Settings.Instance.debugEnabledEffects)
			return;
		if(GameManager.Instance.darkModeEnabled)
			return;
		
		showTime=Time.time;
		transStatic.position=trans.position;
		transStatic.rotation=trans.rotation;
		currentColor=c1;
		rend.color=currentColor;
		rendStatic.color=c1;
		whitePlane.color=Color.Lerp(currentColor, c0, 0.33f);
		rend.enabled=true;
		rendStatic.enabled=true;
		whitePlane.enabled=true;
		enabled=true;
		return;
	}
}
