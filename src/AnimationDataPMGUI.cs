/*
 * Serializable settings for one UI animation. They pick the animation kind, the easing, and a
 * start and end for position, scale, rotation, colour and alpha. Each start and end has a type
 * that says whether to use the explicit value, the object's current value, or a screen-edge or
 * relative reading.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationDataPMGUI
{
	public EasePMGUI ease = EasePMGUI.EaseOutExpo;
	public AnimationType animationType = AnimationType.Move;

	public bool isUsed = false;

	public PositionType positionFromType = PositionType.LocalPosition;
	public Vector3 positionFrom = Vector3.zero;
	public PlacementManagerPMGUI.ScreenEdgePosition positionFromEdge;
	public Vector2 edgeMarginFrom;

	public PositionType positionToType = PositionType.LocalPosition;
	public Vector3 positionTo = Vector3.zero;
	public PlacementManagerPMGUI.ScreenEdgePosition positionToEdge;
	public Vector2 edgeMarginTo;

	public bool compensateLocalPosition = false;

	public ScaleType scaleFromType = ScaleType.LocalScale;
	public Vector3 scaleFrom = Vector3.one;

	public ScaleType scaleToType = ScaleType.LocalScale;
	public Vector3 scaleTo = Vector3.one;

	public RotationType rotationFromType = RotationType.LocalRotation;
	public Vector3 rotationFrom = Vector3.zero;

	public RotationType rotationToType = RotationType.LocalRotation;
	public Vector3 rotationTo = Vector3.zero;

	public ColorType colorFromType = ColorType.Color;
	public ColorType colorToType = ColorType.Color;

	public AlphaType alphaFromType = AlphaType.Alpha;
	public float alphaFrom = 0f;

	public AlphaType alphaToType = AlphaType.Alpha;
	public float alphaTo = 1f;

	public Color colorFrom = Color.white;
	public Color colorTo = Color.white;

	public Material material = null;

	public enum AnimationType
	{
		Move,
		Scale,
		Rotate
	}

	public enum PositionType
	{
		LocalPosition,
		CurrentPosition,
		ScreenEdgeInside,
		ScreenEdgeOutside,
		RelativeVector
	}

	public enum ScaleType
	{
		/// <summary>
		/// ExplicitScale is an alias with the same value as LocalScale, so a stored value reads
		/// back as either name.
		/// </summary>
		LocalScale, ExplicitScale = LocalScale,
		CurrentScale,
		RelativeScale
	}

	public enum RotationType
	{
		LocalRotation, ExplicitRotation = LocalRotation,
		CurrentRotation
	}

	public enum ColorType
	{
		Color,
		CurrentColor
	}

	public enum AlphaType
	{
		Alpha,
		CurrentAlpha
	}

}
