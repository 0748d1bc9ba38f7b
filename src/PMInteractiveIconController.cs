// An interactive cross-promo icon (the parent of its PMSceneInteractiveIconButton): press tweens, and a click opens the promoted app.
using PM.Utils;
using UnityEngine;

public class PMInteractiveIconController : MonoBehaviour
{
	private const float pressAnimationTime = 0.15f;

	// The promoted app; PMInteractiveIconsManager gives one from its campaign when the icon is enabled.
	public PMCrossPromoApplication app;
	public PMCrossPromoCampaign campaign;

	// The registered place in pixels (y from the bottom); size 0 for an icon laid out in the scene itself.
	public Vector2 screenPlace;
	public int placeSize;

	void OnEnable()
	{
		PMInteractiveIconsManager.AddIcon(this);
	}

	void OnDisable()
	{
		PMInteractiveIconsManager.RemoveIcon(this);
	}

	/// <summary>
	/// Tweens the icon to the pressed scale; returns the tween's id (AnimMaster.CoroutineStillAlive).
	/// </summary>
	public int MouseDown(Vector3 scale)
	{
		return AnimMaster.ScaleTo(transform, scale, pressAnimationTime);
	}

	public int MouseExit(Vector3 scale)
	{
		return AnimMaster.ScaleTo(transform, scale, pressAnimationTime);
	}

	public void MouseUpAsButton()
	{
		if (app == null)
		{
			PMLogger.LogWarning("Interactive icon clicked with no app to promote", this);
			return;
		}
		if (campaign != null)
		{
			campaign.CrossPromoWasClicked(app);
		}
		string url = string.IsNullOrEmpty(app.link) ? app.trackingLink : app.link;
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}
