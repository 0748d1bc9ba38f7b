using UnityEngine;
using PM.Utils;

/// <summary>
/// Area monitor on touch changes including touch up and down.
/// </summary>
public class PMTouchArea : MonoBehaviour
{
	/// <summary>
	/// Rectangular area to be monitored for touch changes.
	/// </summary>
	public Rect monitoredArea;
	
	private bool initialized = false;
	private Touch touch;
	private Vector2 position4GUI = Vector2.zero;
	
	/// <summary>
	/// Occurs when touch up occurs inside monitored area.
	/// </summary>
	public event PMAction AreaTouchUpEvent;
	
	private void Update()
	{
		if(initialized)
		{
			// Mouse release is only checked when no finger is down, which lets the same handler
			// work in the editor and on desktop.
			if(Input.touchCount > 0)
			{
				for(int i = 0; i < Input.touchCount; i++)
				{
					touch = Input.GetTouch(i);
					
					// Each finger that lifts inside the area raises its own event, so two fingers
					// ending in one frame fire it twice.
					if(touch.phase == TouchPhase.Ended && IsTouchInArea(touch.position))
					{
						OnAreaTouchUp();
					}
				}
			}
			else if(Input.GetMouseButtonUp(0) && IsTouchInArea(Input.mousePosition))
			{
				OnAreaTouchUp();
			}
		}
	}
	
	/// <summary>
	/// Enable this instance.
	/// </summary>
	public void Enable()
	{
		this.enabled = true;
	}
	
	/// <summary>
	/// Disable this instance.
	/// </summary>
	public void Disable()
	{
		this.enabled = false;
	}
	
	/// <summary>
	/// Initialize with specified area to monitor.
	/// </summary>
	/// <param name="areaToMonitor">Area that is monitored for touch changes.</param>
	public void Initialize(Rect areaToMonitor)
	{
		// A zero-sized area leaves the instance uninitialized, so Update never reports touches
		// until a non-empty area is set.
		if(areaToMonitor.size != Vector2.zero)
		{
			this.monitoredArea = areaToMonitor;
			this.initialized = true;
		}
	}
	
	/// <summary>
	/// Sets rectangular area of the screen which is monitored for touch changes.
	/// </summary>
	/// <param name="x">X.</param>
	/// <param name="y">Y.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	public void SetAreaToMonitor(float x, float y, float width, float height)
	{
		Initialize(new Rect(x, y, width, height));
		
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("SetMonitoredArea: " + monitoredArea, PMLogLevel.LOW, this);
		}
	}
	
	private void OnAreaTouchUp()
	{
		if(PMLogger.DEBUG)
		{
			PMLogger.Log("Touch up on " + name + ". Area: " + this.monitoredArea, PMLogLevel.LOW, this);
		}
		
		if(this.AreaTouchUpEvent != null)
		{
			AreaTouchUpEvent();
		}
	}
	
	private bool IsTouchInArea(Vector2 position)
	{
		position4GUI = GetPosition4GUI(position);
		
		return monitoredArea.Contains(position4GUI);
	}
	
	private Vector2 GetPosition4GUI(Vector2 position)
	{
		// Unity touch and mouse positions start at the bottom-left, while the GUI-space monitored
		// rect starts at the top-left, so y is flipped. With a screen height of 800, a touch at y
		// 100 becomes y 700.
		position.y = Screen.height - position.y;
		
		return position;
	}
}
