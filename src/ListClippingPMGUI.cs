/*
 * Each frame, builds a clip rectangle from the list's world position and visible area. It writes
 * the rectangle into every assigned material's "_ClipRect" vector, but only when the rectangle has
 * changed. It also runs in edit mode.
 */
using UnityEngine;
using PM.Utils;

[ExecuteInEditMode()]
public class ListClippingPMGUI : MonoBehaviour
{
	
	public Material[] elementMaterials;
	public SlideListPMGUI list;
	
	private Vector4 lastVector;
	private string shaderPropertyName = "_ClipRect";
	
	void Update()
	{
		try
		{
			Vector4 ret = CalculateRect();
			
			if (ret != lastVector)
			{
				lastVector = ret;
				
				for(int i = 0; i < elementMaterials.Length; ++i)
				{
					elementMaterials[i].SetVector(shaderPropertyName, ret);	
				}
			}
			
		}
		catch(System.Exception e)
		{
			if (PMLogger.DEBUG)
			{
				PMLogger.Log("Exception: "+e.ToString(), this);
			}
		}
	}
	
	private Vector4 CalculateRect()
	{
		Vector2 position = (Vector2)list.transform.position;
		// x and y hold the list's world position, and z and w hold its visible width and height.
		return new Vector4(position.x, position.y, list.VisibleArea.x, list.VisibleArea.y);
	}
}
