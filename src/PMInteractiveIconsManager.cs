// Keeps the interactive cross-promo icons: gives each one an app of the campaign, makes icons at the places registered
// for them (pixels, y from the bottom, as InteractiveIconsProvider registers them) and puts them on screen.
using System.Collections.Generic;
using UnityEngine;

public static class PMInteractiveIconsManager
{
	// The campaign the icons promote (set by whoever parses the cross-promo config); null leaves icons without an app.
	public static PMCrossPromoCampaign Campaign;

	private static readonly List<PMInteractiveIconController> icons = new List<PMInteractiveIconController>();
	private static int createdIcons;

	public static void RegisterIconPlace(int x, int y, int size)
	{
		GameObject iconObject = new GameObject("InteractiveIcon" + createdIcons);
		PMInteractiveIconController controller = iconObject.AddComponent<PMInteractiveIconController>();
		controller.screenPlace = new Vector2(x, y);
		controller.placeSize = size;

		// Move and Rotate unused; Scale gives the size PMSceneInteractiveIconButton shrinks from and returns to.
		GameObjectAnimationPMGUI animation = iconObject.AddComponent<GameObjectAnimationPMGUI>();
		animation.animationData = new AnimationDataPMGUI[3];
		for (int i = 0; i < 3; i++)
		{
			animation.animationData[i] = new AnimationDataPMGUI { animationType = (AnimationDataPMGUI.AnimationType)i };
		}
		animation.animationData[(int)AnimationDataPMGUI.AnimationType.Scale].isUsed = true;
		animation.sceneIconId = createdIcons++;
		Place(controller);
		animation.animationData[(int)AnimationDataPMGUI.AnimationType.Scale].scaleTo = iconObject.transform.localScale;

		GameObject button = new GameObject("Button");
		button.transform.SetParent(iconObject.transform, false);
		button.layer = iconObject.layer;
		button.AddComponent<BoxCollider>();
		button.AddComponent<PMSceneInteractiveIconButton>();
	}

	public static void UnregisterIconPlace(int x, int y)
	{
		foreach (PMInteractiveIconController icon in icons.ToArray())
		{
			if (icon.placeSize > 0 && (int)icon.screenPlace.x == x && (int)icon.screenPlace.y == y)
			{
				RemoveIcon(icon);
				Object.Destroy(icon.gameObject);
			}
		}
	}

	/// <summary>
	/// Puts the icons made for registered places back on their places, after the screen or camera size changed.
	/// </summary>
	public static void RepositionIcons()
	{
		foreach (PMInteractiveIconController icon in icons)
		{
			if (icon != null && icon.placeSize > 0)
			{
				Place(icon);
			}
		}
	}

	internal static void AddIcon(PMInteractiveIconController icon)
	{
		if (!icons.Contains(icon))
		{
			icons.Add(icon);
		}
		if (icon.app == null && Campaign != null)
		{
			icon.campaign = Campaign;
			icon.app = Campaign.GetNextCrossPromo();
		}
	}

	internal static void RemoveIcon(PMInteractiveIconController icon)
	{
		icons.Remove(icon);
	}

	private static void Place(PMInteractiveIconController icon)
	{
		float size = icon.placeSize;
		PlaceOnScreen(icon.transform, icon.screenPlace, new Vector2(size, size));
	}

	/// <summary>
	/// Centres target on a screen point and scales it to a size in pixels, as the camera that shows the PM objects
	/// (the one with ValvitixCameraScript, else the main camera) sees it.
	/// </summary>
	internal static void PlaceOnScreen(Transform target, Vector2 centre, Vector2 pixelSize)
	{
		Camera cam = ScreenCamera;
		if (cam == null)
		{
			return;
		}
		float depth = cam.nearClipPlane + 1f;
		Vector3 position = cam.ScreenToWorldPoint(new Vector3(centre.x, centre.y, depth));
		// World units per pixel at that depth.
		float unit = (cam.ScreenToWorldPoint(new Vector3(centre.x + 1f, centre.y, depth)) - position).magnitude;
		target.position = position;
		target.localScale = new Vector3(pixelSize.x * unit, pixelSize.y * unit, 1f);
	}

	private static Camera ScreenCamera
	{
		get
		{
			ValvitixCameraScript valvitixCamera = Object.FindObjectOfType<ValvitixCameraScript>();
			Camera cam = valvitixCamera != null ? valvitixCamera.GetComponent<Camera>() : null;
			return cam != null ? cam : Camera.main;
		}
	}
}
