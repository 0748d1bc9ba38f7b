// The cross-promo screen ad on show: sizes and places its image on the screen as its creative says.
using UnityEngine;

public class PMCrossPromoObject : MonoBehaviour
{
	// The screen ad on show, or null when there is none.
	public static PMCrossPromoObject Instance { get; private set; }

	public PMCrossPromoScreenAd screenAd;
	// Width over height of the ad's image.
	public float imageAspect = 1f;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		UpdateSize();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Height is heightPercentage of the screen height, width follows the image; positionPercentage is the point
	/// (from the bottom left) that the ad's left edge, centre or right edge is put on, per its alignment.
	/// </summary>
	public void UpdateSize()
	{
		if (screenAd == null)
		{
			return;
		}
		float height = screenAd.heightPercentage * Screen.height;
		float width = height * imageAspect;
		Vector2 centre = new Vector2(screenAd.positionPercentage.x * Screen.width, screenAd.positionPercentage.y * Screen.height);
		if (screenAd.aligment == PMCrossPromoCreativeAligment.left)
		{
			centre.x += width / 2f;
		}
		else if (screenAd.aligment == PMCrossPromoCreativeAligment.right)
		{
			centre.x -= width / 2f;
		}
		PMInteractiveIconsManager.PlaceOnScreen(transform, centre, new Vector2(width, height));
	}
}
