using UnityEngine;

/// <summary>
/// Bounds Object 
/// </summary>
public class BoundsObjectPMGUI : MonoBehaviour
{
	/// <summary>
	/// Calculation mode of Object Bounds(In Object Placement Mode)
	/// </summary>
	public BoundsCalculation	boundsMode;

	/// <summary>
	/// The renderers.
	/// </summary>
	public MeshRenderer[] 	renderers;

	/// <summary>
	/// The bounds objects.
	/// </summary>
	public BoundsObjectPMGUI[]	boundsObjects;

	/// <summary>
	/// To getting Bounds of the Object
	/// </summary>
	/// <value>
	/// The bounds.
	/// </value>
	public Bounds Bounds
	{
		// Recalculated on every read, so BoundsObjects mode queries every listed object each time.
		get
		{
			CalculateBounds();

			return bounds;
		}
	}

	/// <summary>
	/// Reuses the last calculated bounds without recalculating. z is zeroed so the offset stays in
	/// the XY plane.
	/// </summary>
	public Vector3 TransformOffsetLast {
		get 
		{
			transformOffset = transform.position - bounds.center;
			transformOffset.z = 0f;
			return transformOffset;

		}
	}
		
	public Vector3 TransformOffset
	{
		get
		{
			CalculateBounds();
			// default(Bounds), with zero centre and size, is taken as "nothing found" and gives a
			// zero offset. A real zero-size bounds at the origin is treated the same.
			if (bounds != default(Bounds)) 
			{
				transformOffset = transform.position - bounds.center;
				transformOffset.z = 0f;
				return transformOffset;
			}
			return Vector3.zero;
		}
	}
		
	private bool 	isInitialized;
	private Vector3 transformOffset;
	private Bounds 	bounds;

	protected virtual void Start()
	{
		Init();
	}

	/// <summary>
	/// Draw when the game in Editor mode and selected this script
	/// </summary>
	void OnDrawGizmosSelected()
	{
		// Draws the cached bounds, which stay default until Init or a Bounds read fills them.
		UtilPMGUI.DrawBounds(bounds,Color.blue);
	}

	/// <summary>
	/// Initialize the Bounds
	/// </summary>
	public void Init()
	{
		// Runs once; later calls do nothing. The Bounds getter still recalculates on every read.
		if (!isInitialized)
		{
			InitRenderers();

			CalculateBounds();

			isInitialized = true;
		}
	}

	/// <summary>
	/// Calculating the Bounds by Choosing the Bounds calculation mode.
	/// </summary>
	protected virtual void CalculateBounds()
	{
		switch (boundsMode)
		{
			case BoundsCalculation.AllRenderers:
				bounds = UtilPMGUI.CalculateObjectBounds(gameObject);
				break;
			case BoundsCalculation.MainRenderer:
				// Without a Renderer, the previous bounds are kept unchanged. The collider case
				// below behaves the same.
				if (GetComponent<Renderer>() != null)
				{
				    bounds = GetComponent<Renderer>().bounds;
					
				}
				break;
			case BoundsCalculation.SelectedRenderers:
				bounds = UtilPMGUI.CalculateObjectBounds(renderers);
				break;
			case BoundsCalculation.MainCollider:
				if (GetComponent<Collider>() != null) {
				    bounds = GetComponent<Collider>().bounds;
				}
				break;
			case BoundsCalculation.BoundsObjects:
				bounds = CalculateTotalBoundsObjects();
				break;
		}
	}

	private Bounds CalculateTotalBoundsObjects()
	{
		// An empty boundsObjects gives a zero-size bounds at the origin.
		Bounds result = new Bounds();

		if (boundsObjects.Length > 0)
		{
			var b = boundsObjects[0].Bounds;
			// Seeded from the first object rather than the zero bounds. Encapsulating into the
			// zero bounds would stretch the result to reach the origin.
			result = new Bounds(b.center, boundsObjects[0].Bounds.size);
			for (int index = 1; index < boundsObjects.Length; index++)
			{
				result.Encapsulate(boundsObjects[index].Bounds);
			}
		}

		return result;
	}

	private void InitRenderers()
	{
		switch (boundsMode)
		{
		case BoundsCalculation.AllRenderers:
			// AllRenderers does not use the selected list, so it is cleared.
			renderers = null;
			break;
		}
	}

	/// <summary>
	/// To know, how the Bounds are Calculated.
	/// </summary>
	public enum BoundsCalculation
	{
		/// <summary>
		/// To Calculate Bounds by All Renderers.
		/// </summary>
		AllRenderers,
		/// <summary>
		/// To Calculate bounds by the Main Renderer
		/// </summary>
		MainRenderer,
		/// <summary>
		/// To Calculate by the Selected Renderers
		/// </summary>
		SelectedRenderers,
		/// <summary>
		/// To calculate by the Main Collider
		/// </summary>
		MainCollider,
		BoundsObjects
	}
}
