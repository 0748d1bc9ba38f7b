/*
 * Links a menu element to its animation and bounds components, filling in either one from the same
 * GameObject on Awake when it is not assigned. IsAnimationPlayable requires an animation that
 * reports IsDefined.
 */
using UnityEngine;

public class MenuElementPMGUI : MonoBehaviour
{
	public GameObjectAnimationPMGUI gameObjectAnimation;	
	
	public BoundsObjectPMGUI boundsObject;
	
	public bool IsAnimationPlayable
	{
		get
		{
			return gameObjectAnimation != null 
				&& gameObjectAnimation.IsDefined;
		}
	}
	
	protected virtual void Awake()
	{
		if(gameObjectAnimation == null)
		{
			gameObjectAnimation = GetComponent<GameObjectAnimationPMGUI>();
		}
		
		if(boundsObject == null)
		{
			boundsObject = GetComponent<BoundsObjectPMGUI>();
		}
	}
}
