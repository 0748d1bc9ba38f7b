/*
 * On Start, can widen the list's visible area to the camera's view width. It then wraps every
 * direct child in a new ListElementPMGUI and adds each one to the list, and subclasses can
 * override how elements are created.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListManagerPMGUI : MonoBehaviour
{
	
	public bool matchListWidthToScreen = false;
	public float widthMargin;

	public SlideListPMGUI list;
	
	protected List<ListElementPMGUI> elements = new List<ListElementPMGUI>();
	
	protected virtual void Start()
	{
		Init();
	}
	
	protected virtual void Init()
	{		
		if(list != null)
		{
			if(matchListWidthToScreen)
			{
				list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
			}
			
			CreateListElements();
			
			foreach(ListElementPMGUI element in elements)
			{
				list.AddElement(element);
			}
		}
	}
	
	protected virtual void CreateListElements()
	{
		foreach(Transform child in transform)
		{
			elements.Add(child.gameObject.AddComponent<ListElementPMGUI>());
		}
	}
	
	protected virtual void ClearList()
	{
		elements.Clear();
		
		list.ClearList();
	}
	
	protected virtual Vector2 MatchListSizeToScreen(Vector2 listSize)
	{
		var aspect = (float)Screen.width / Screen.height;
		// Orthographic size is half the view height, so size times aspect times 2 is the full view
		// width; e.g. size 5 and aspect 1.5 give 15, minus widthMargin on each side. Only x
		// changes.
		listSize.x = DragObserverPMGUI.Instance.Cam.orthographicSize * aspect * 2 - widthMargin * 2;
		
		return listSize;
	}
}
