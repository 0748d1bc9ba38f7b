/*
 * Plays up to three tweens (rotation, scale and movement) on this object's transform, built from
 * the `animationData` entries that are marked used. `InitStartValues` snapshots the transform
 * once. End points that refer to the current transform use that snapshot rather than the live
 * transform whenever `InitAnimations` rebuilds the container list. `Play` starts the
 * `AnimationPlayer` coroutine, which turns elapsed clock time into `CurrentTime` and pushes it to
 * every container through `SetAnimationTime` until they report completion, then loops, ping-pongs
 * or finishes and raises the matching event. The reverse variants raise `isReversed` only around
 * the rebuild, so the containers are created with their ends swapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectAnimationPMGUI : MonoBehaviour
{
	public float startDelay;
	public AnimationWrapMode wrapMode;
	public ActionOnAwake actionOnAwake;
	public BoundsObjectPMGUI boundsObject;
	public AnimationContainersPMGUI.TimeMode timeMode;
	/// <summary>
	/// Indexed by the integer value of `AnimationDataPMGUI.AnimationType` in `GetDataOfType` and
	/// `IsTypeDefined`, so the array must hold an entry for every type that is queried; a shorter
	/// array throws `IndexOutOfRangeException`.
	/// </summary>
	public AnimationDataPMGUI[] animationData;
	
	/// <summary>
	/// Raised when the player coroutine ends on its own; `Stop` kills the coroutine and raises
	/// `AnimationStopped` instead, never this one.
	/// </summary>
	public event Action<GameObjectAnimationPMGUI> AnimationFinished;
	
	/// <summary>
	/// Raised at each Loop or PingPong wrap, after the last frame of the cycle has been shown.
	/// </summary>
	public event Action<GameObjectAnimationPMGUI> AnimationCycleFinished;
	
	public event Action<GameObjectAnimationPMGUI> AnimationStopped;
	
	/// <summary>
	/// Seconds into the current cycle, recomputed every frame by the player; after the last cycle
	/// it holds the unscaled time since that cycle began, not a clamped position.
	/// </summary>
	public float CurrentTime { get; private set; }

	public bool IsPlaying { get; private set; }

	public bool IsPaused { get; private set; }

	/// <summary>
	/// True when the array has any entry, even if none of them is marked used.
	/// </summary>
	public bool IsDefined
	{
		get
		{
			return animationData.Length > 0;
		}
	}

	/// <summary>
	/// Read once when the coroutine starts, so a change during playback takes effect only at the
	/// next `Play`; negative values run from `animationTime` back toward zero.
	/// </summary>
	public float Speed { get; set; }

	private List<AnimationContainersPMGUI.AnimationContainerPMGUI> animations = new List<AnimationContainersPMGUI.AnimationContainerPMGUI>();
	/// <summary>
	/// Lets a caller run `InitStartValues` before `Awake` so `Awake` keeps that snapshot instead of
	/// taking a new one.
	/// </summary>
	private bool startValuesInitialized;
	private Vector3 startLocalPosition;
	private Vector3 startPosition;
	private Vector3 startLocalScale;
	private Vector3 startLocalRotation;
	private Color[] startColor;
	private float startTime;
	public int sceneIconId = -999;
	/// <summary>
	/// Duration in seconds given to every container, and the end time used by `SetLastFrame` and by
	/// the negative-speed formula.
	/// </summary>
	public float animationTime = 0.5f;
	/// <summary>
	/// True only during the synchronous calls inside the reverse wrappers; `InitMovement`,
	/// `InitScaling` and `InitRotation` read it to swap the start and end.
	/// </summary>
	private bool isReversed;
	
	public enum ActionOnAwake
	{
		None,
		Play,
		Rewind,
		Hide
	}
	
	public enum AnimationWrapMode
	{
		None,
		Loop,
		PingPong
	}
	
	/// <summary>
	/// GameTime mode follows `Time.time`, which is scaled and stands still while `Time.timeScale`
	/// is zero; any other mode uses the unscaled `realtimeSinceStartup`, so the animation keeps
	/// running during a pause.
	/// </summary>
	private float GameTime
	{
		get
		{
			switch (timeMode)
			{
			case AnimationContainersPMGUI.TimeMode.GameTime:
				return Time.time;
			default:
				return Time.realtimeSinceStartup;
			}
		}
	}
	
	private void Awake()
	{
		// Any `Speed` set before `Awake` runs is overwritten with 1 here.
		Speed = 1f;
		if (!startValuesInitialized)
		{
			InitStartValues();
		}
		// `None` leaves the transform untouched.
		switch (actionOnAwake)
		{
		case ActionOnAwake.Play:
			Play();
			break;
		case ActionOnAwake.Rewind:
			Rewind();
			break;
		case ActionOnAwake.Hide:
			Hide();
			break;
		}
	}
	
	public void InitStartValues()
	{
		IsPlaying = false;
		// Position is kept both local and world because `compensateLocalPosition` picks which one
		// movement end points are built from; rotation is kept as Euler angles for
		// `DetermineRotation`.
		startLocalPosition = base.transform.localPosition;
		startPosition = base.transform.position;
		startLocalScale = base.transform.localScale;
		startLocalRotation = base.transform.localRotation.eulerAngles;
		startValuesInitialized = true;
	}
	
	public void Play()
	{
		Play(0f);
	}
	
	public void Play(float startTime)
	{
		// Coroutines cannot be started on an inactive object, so the call does nothing unless the
		// object is active in the hierarchy.
		if (base.gameObject.activeInHierarchy)
		{
			IsPlaying = true;
			// Containers are rebuilt on every play so their ends reflect the current data,
			// snapshot and `isReversed`.
			InitAnimations();
			// Coroutines from earlier calls are stopped first, so only one player drives the
			// transform at a time.
			StopAllCoroutines();
			StartCoroutine(AnimationPlayer(startTime));
		}
	}
	
	public void PlayReverse()
	{
		PlayReverse(0f);
	}
	
	public void PlayReverse(float startTime)
	{
		if (base.gameObject.activeSelf)
		{
			// `Play` builds the containers before returning, so the flag only has to be raised for
			// the duration of that call.
			isReversed = true;
			Play(startTime);
			isReversed = false;
		}
	}
	
	public void Hide()
	{
		// Only the scale is zeroed; a running coroutine is not stopped.
		base.transform.localScale = Vector3.zero;
	}
	public void Rewind()
	{
		// Rebuilds the containers and applies time 0 to each of them without starting playback.
		InitAnimations();
		SetAnimationTime(0f);
		CurrentTime = 0f;
	}
	
	public void RewindReversed()
	{
		isReversed = true;
		Rewind();
		isReversed = false;
	}
	public void Stop()
	{
		// The transform stays where the last frame left it.
		StopAllCoroutines();
		IsPlaying = false;
		OnAnimationStopped();
	}
	
	public void SetLastFrame()
	{
		InitAnimations();
		// Counterpart of `Rewind`: applies the full duration to each container.
		SetAnimationTime(animationTime);
		CurrentTime = animationTime;
	}
	
	public void SetLastFrameReversed()
	{
		isReversed = true;
		SetLastFrame();
		isReversed = false;
	}
	
	private IEnumerator AnimationPlayer(float startTime)
	{
		// Local copy, so PingPong can negate it without changing the public `Speed`.
		float speed = Speed;
		float startTimeCurrent = GameTime;
		// Waits on the same clock as the animation, then moves the reference point forward by the
		// delay so elapsed time starts at zero; a 0.3 s delay started at clock 10 continues with
		// `startTimeCurrent` at 10.3.
		if (startDelay > 0f)
		{
			while (GameTime - startTimeCurrent < startDelay)
			{
				yield return null;
			}
			startTimeCurrent += startDelay;
		}
		bool isOver = false;
		while (!isOver)
		{
			// With `animationTime` 0.5 and `startTime` 0, after 0.2 s speed 1 gives 0.2, speed 2
			// gives 0.4, and speed -1 gives 0.5 - 0.2 = 0.3; a speed of exactly zero leaves
			// `CurrentTime` unchanged, so the pose holds.
			if (speed > 0f)
			{
				CurrentTime = (startTime + GameTime - startTimeCurrent) * speed;
			}
			else if (speed < 0f)
			{
				CurrentTime = animationTime + (startTime + GameTime - startTimeCurrent) * speed;
			}
			// The frame is applied and yielded before wrapping, so the final pose of each cycle is
			// visible for one frame.
			isOver = SetAnimationTime(CurrentTime);
			yield return null;
			if (isOver)
			{
				// The start offset only applies to the first cycle.
				startTime = 0f;
				switch (wrapMode)
				{
				// Loop restarts the clock and rebuilds at time 0; PingPong keeps the containers
				// and negates the speed, so the next cycle runs the other way through the other
				// formula above.
				case AnimationWrapMode.Loop:
					startTimeCurrent = GameTime;
					Rewind();
					isOver = false;
					OnAnimationCycleFinished();
					break;
				case AnimationWrapMode.PingPong:
					startTimeCurrent = GameTime;
					speed = -speed;
					isOver = false;
					OnAnimationCycleFinished();
					break;
				}
			}
		}
		CurrentTime = GameTime - startTimeCurrent;
		IsPlaying = false;
		OnAnimationFinished();
		yield break;
	}
	
	public bool SetAnimationTime(float targetTime)
	{
		// Starts true so an empty container list counts as finished at once, ending a play with no
		// used types on its first frame; `&=` does not short-circuit, so every container is moved
		// and the result stays true only if no `MoveTo` returned true.
		bool flag = true;
		for (int i = 0; i < animations.Count; i++)
		{
			bool flag2 = animations[i].MoveTo(targetTime);
			flag &= !flag2;
		}
		return flag;
	}
	
	private void InitAnimations()
	{
		if (animations.Count != 0)
		{
			animations.Clear();
		}
		// The list order (rotation, scale, movement) is the order in which `MoveTo` is applied
		// each frame; unused types add nothing.
		AnimationContainersPMGUI.AnimationContainerPMGUI animationContainerPMGUI = InitRotation();
		if (animationContainerPMGUI != null)
		{
			animations.Add(animationContainerPMGUI);
		}
		AnimationContainersPMGUI.AnimationContainerPMGUI animationContainerPMGUI2 = InitScaling();
		if (animationContainerPMGUI2 != null)
		{
			animations.Add(animationContainerPMGUI2);
		}
		AnimationContainersPMGUI.AnimationContainerPMGUI animationContainerPMGUI3 = InitMovement();
		if (animationContainerPMGUI3 != null)
		{
			animations.Add(InitMovement());
		}
	}
	
	private AnimationContainersPMGUI.AnimationContainerPMGUI InitMovement()
	{
		AnimationDataPMGUI dataOfType = GetDataOfType(AnimationDataPMGUI.AnimationType.Move);
		if (dataOfType == null)
		{
			return null;
		}
		Vector3 vector;
		Vector3 vector2;
		// A relative start needs the end first: the end is resolved against zero and the start is
		// offset from it. Otherwise the start is resolved first and a RelativeVector end is offset
		// from it; for example, a LocalPosition start (2,0,0) without compensation and a relative
		// end (0,1,0) give an end of (2,1,0).
		if (dataOfType.positionFromType == AnimationDataPMGUI.PositionType.RelativeVector)
		{
			vector = InitPositionTo(dataOfType, Vector3.zero);
			vector2 = InitPositionFrom(dataOfType, vector);
		}
		else
		{
			vector2 = InitPositionFrom(dataOfType, Vector3.zero);
			vector = InitPositionTo(dataOfType, vector2);
		}
		if (isReversed)
		{
			return new AnimationContainersPMGUI.MoveAnimation(base.transform, vector, vector2, animationTime, dataOfType.ease);
		}
		return new AnimationContainersPMGUI.MoveAnimation(base.transform, vector2, vector, animationTime, dataOfType.ease);
	}

	private Vector3 InitPositionFrom(AnimationDataPMGUI movementData, Vector3 positionTo)
	{
		// The base handed on is the world snapshot when `compensateLocalPosition` is set, else the
		// local one; `DeterminePosition` uses it only for the screen-edge types.
		return DeterminePosition(movementData.positionFromType, movementData.positionFromEdge, boundsObject, (!movementData.compensateLocalPosition) ? startLocalPosition : startPosition, movementData.positionFrom, positionTo, movementData.edgeMarginFrom, base.transform, movementData.compensateLocalPosition);
	}

	private Vector3 InitPositionTo(AnimationDataPMGUI movementData, Vector3 positionFrom)
	{
		// Outside the edge-to-edge case below, the base is the same snapshot `InitPositionFrom`
		// uses.
		Vector3 vector = (!movementData.compensateLocalPosition) ? startLocalPosition : startPosition;
		if (movementData.positionFromType == AnimationDataPMGUI.PositionType.ScreenEdgeInside || movementData.positionFromType == AnimationDataPMGUI.PositionType.ScreenEdgeOutside)
		{
			if (movementData.positionToType == AnimationDataPMGUI.PositionType.ScreenEdgeInside || movementData.positionToType == AnimationDataPMGUI.PositionType.ScreenEdgeOutside)
			{
				if (movementData.compensateLocalPosition && base.transform.parent != null)
				{
					// When both ends are screen edges, the end edge is measured from the computed
					// start; the start is local to the parent, so it is taken back to world space
					// first. Without a parent the start is already in world space.
					vector = base.transform.parent.TransformPoint(positionFrom);
				}
				else
				{
					vector = positionFrom;
				}
			}
		}
		return DeterminePosition(movementData.positionToType, movementData.positionToEdge, boundsObject, vector, movementData.positionTo, positionFrom, movementData.edgeMarginTo, base.transform, movementData.compensateLocalPosition);
	}

	private AnimationContainersPMGUI.AnimationContainerPMGUI InitScaling()
	{
		AnimationDataPMGUI dataOfType = GetDataOfType(AnimationDataPMGUI.AnimationType.Scale);
		if (dataOfType == null)
		{
			return null;
		}
		Vector3 vector;
		Vector3 vector2;
		// Same ordering rule as movement, with `Vector3.one` as the neutral base and
		// component-wise multiplication: an explicit start (2,2,2) with a relative end
		// (0.5,0.5,0.5) gives an end of (1,1,1), and a relative start (2,2,2) with an explicit end
		// (3,3,3) gives a start of (6,6,6).
		if (dataOfType.scaleFromType == AnimationDataPMGUI.ScaleType.RelativeScale)
		{
			vector = DetermineScale(dataOfType.scaleToType, dataOfType.scaleTo, Vector3.one);
			vector2 = DetermineScale(dataOfType.scaleFromType, dataOfType.scaleFrom, vector);
		}
		else
		{
			vector2 = DetermineScale(dataOfType.scaleFromType, dataOfType.scaleFrom, Vector3.one);
			vector = DetermineScale(dataOfType.scaleToType, dataOfType.scaleTo, vector2);
		}
		if (isReversed)
		{
			return new AnimationContainersPMGUI.ScaleAnimation(base.transform, vector, vector2, animationTime, dataOfType.ease);
		}
		return new AnimationContainersPMGUI.ScaleAnimation(base.transform, vector2, vector, animationTime, dataOfType.ease);
	}
	
	private AnimationContainersPMGUI.AnimationContainerPMGUI InitRotation()
	{
		AnimationDataPMGUI dataOfType = GetDataOfType(AnimationDataPMGUI.AnimationType.Rotate);
		if (dataOfType == null)
		{
			return null;
		}
		// Rotation has no relative mode, so both ends are resolved independently.
		Vector3 vector = DetermineRotation(dataOfType.rotationFromType, dataOfType.rotationFrom);
		Vector3 vector2 = DetermineRotation(dataOfType.rotationToType, dataOfType.rotationTo);
		if (isReversed)
		{
			return new AnimationContainersPMGUI.RotationAnimation(base.transform, vector2, vector, animationTime, dataOfType.ease);
		}
		return new AnimationContainersPMGUI.RotationAnimation(base.transform, vector, vector2, animationTime, dataOfType.ease);
	}

	private Vector3 DetermineScale(AnimationDataPMGUI.ScaleType scaleType, Vector3 scaleValue, Vector3 relativeBase)
	{
		// A type matched by no case yields `Vector3.one`.
		Vector3 a = Vector3.one;
		switch (scaleType)
		{
		case AnimationDataPMGUI.ScaleType.ExplicitScale:
			a = scaleValue;
			break;
		case AnimationDataPMGUI.ScaleType.CurrentScale:
			a = startLocalScale;
			break;
		case AnimationDataPMGUI.ScaleType.RelativeScale:
			a = Vector3.Scale(relativeBase, scaleValue);
			break;
		}
		return a;
	}
	
	private Vector3 DetermineRotation(AnimationDataPMGUI.RotationType rotationType, Vector3 rotationValue)
	{
		// A type matched by no case leaves that end at zero.
		Vector3 zero = Vector3.zero;
		switch (rotationType)
		{
		case AnimationDataPMGUI.RotationType.ExplicitRotation:
			zero = rotationValue;
			break;
		case AnimationDataPMGUI.RotationType.CurrentRotation:
			zero = startLocalRotation;
			break;
		}
		return zero;
	}
	
	private Vector3 DeterminePosition(AnimationDataPMGUI.PositionType positionType, PlacementManagerPMGUI.ScreenEdgePosition screenEdge, BoundsObjectPMGUI boundsObject, Vector3 startPosition, Vector3 positionValue, Vector3 relativeBase, Vector2 screenEdgeMargin, Transform transform, bool compensateLocalPosition)
	{
		Vector3 vector = Vector3.zero;
		switch (positionType)
		{
		case AnimationDataPMGUI.PositionType.LocalPosition:
			// With compensation and a parent, the configured value goes through the placement
			// manager's `TransformPoint` and is then converted into the parent's local space.
			if (compensateLocalPosition && transform.parent != null)
			{
				vector = PlacementManagerPMGUI.Instance.TransformPoint(positionValue);
				vector = transform.parent.InverseTransformPoint(vector);
			}
			else
			{
				vector = positionValue;
			}
			break;
		case AnimationDataPMGUI.PositionType.CurrentPosition:
			// Uses the local snapshot even when `compensateLocalPosition` is set.
			vector = startLocalPosition;
			break;
		case AnimationDataPMGUI.PositionType.ScreenEdgeInside:
			// Needs a non-null `boundsObject`; the last argument selects inside versus outside
			// placement, and the result is treated as world space and converted to parent-local
			// when compensating.
			vector = PlacementManagerPMGUI.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, true);
			if (compensateLocalPosition && transform.parent != null)
			{
				vector = transform.parent.InverseTransformPoint(vector);
			}
			break;
		case AnimationDataPMGUI.PositionType.ScreenEdgeOutside:
			vector = PlacementManagerPMGUI.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, false);
			if (compensateLocalPosition && transform.parent != null)
			{
				vector = transform.parent.InverseTransformPoint(vector);
			}
			break;
		case AnimationDataPMGUI.PositionType.RelativeVector:
			// Offsets from the other end, which the callers resolve first.
			vector = relativeBase + positionValue;
			break;
		}
		return vector;
	}
	
	public Vector3 GetScaleTo()
	{
		AnimationDataPMGUI dataOfType = GetDataOfType(AnimationDataPMGUI.AnimationType.Scale);
		// Requires the Scale entry to be marked used; otherwise `GetDataOfType` returns null and
		// this line throws `NullReferenceException`.
		return dataOfType.scaleTo;
	}
	
	public AnimationDataPMGUI GetDataOfType(AnimationDataPMGUI.AnimationType animationType)
	{
		if (IsTypeDefined(animationType))
		{
			return animationData[(int)animationType];
		}
		return null;
	}
	
	public bool IsTypeDefined(AnimationDataPMGUI.AnimationType animationType)
	{
		return animationData[(int)animationType].isUsed;
	}
	
	/// <summary>
	/// Each event is raised only when it has subscribers, and listeners receive this component.
	/// </summary>
	private void OnAnimationFinished()
	{
		if (this.AnimationFinished != null)
		{
			this.AnimationFinished(this);
		}
	}
	
	private void OnAnimationCycleFinished()
	{
		if (this.AnimationCycleFinished != null)
		{
			this.AnimationCycleFinished(this);
		}
	}
	
	private void OnAnimationStopped()
	{
		if (this.AnimationStopped != null)
		{
			this.AnimationStopped(this);
		}
	}
}
