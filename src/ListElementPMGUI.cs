/*
 * Holds a list element's bounds, which are computed once from its GameObject on Awake or on an
 * earlier Init call. It exposes their size as Size and draws them in green as a gizmo once they
 * are set.
 */
using UnityEngine;

public class ListElementPMGUI : MonoBehaviour
{
	
	protected Bounds bounds;
	
	public Vector2 Size
	{
		get 
		{
			return (Vector2)bounds.size;
		}
	}
	
	private bool isInitialized = false;
	
	void Awake()
	{
		Init();
	}
	
	#region UNITY
	
	void OnDrawGizmos()
	{
		if (bounds != new Bounds())
		{
			UtilPMGUI.DrawBounds(bounds, Color.green);
		}
	}
	
	#endregion
	
	public void Init()
	{
		if(!isInitialized)
		{
			CalculateBounds();

			isInitialized = true;
		}
	}
	
	protected virtual void CalculateBounds()
	{
		bounds = UtilPMGUI.CalculateObjectBounds(gameObject);
	}
	
}
