using UnityEngine;

namespace AnimationContainersPMGUI
{
	/// <summary>
	/// Base for time-driven tweens; startTime is taken from the clock chosen by timeMode.
	/// </summary>
	public abstract class AnimationContainerPMGUI
	{
		protected float startTime;
		protected float animationTime;
		protected EasePMGUI ease;
		protected Transform transform;

		public TimeMode timeMode;

		/// <summary>  
		/// Move animation to specific time elapsed since begin of animation.  
		/// Use to move animation to startup (time = 0) or finish (time >= animation time)  
		/// </summary>  
		public abstract bool MoveTo(float elapsedTime);

		protected AnimationContainerPMGUI(Transform transform, float animationTime, EasePMGUI ease)
		{
			this.transform = transform;
			this.animationTime = animationTime;
			this.ease = ease;
		}

		protected float CurrentTime
		{
			get
			{
				switch (timeMode)
				{
					case TimeMode.GameTime:
						return Time.time;
					default:
						// Any mode other than GameTime uses real time, so such animations keep
						// running while Time.timeScale is 0.
						return Time.realtimeSinceStartup;
				}
			}
		}

		/// <summary>    
		/// Move animation to next frame    
		/// </summary>    
		/// <returns>  
		/// Returns if animation is complete.  
		///  true - animation is complete  
		///  false - animation is not finished then.  
		/// </returns>  
		public virtual bool MoveNext()
		{
			// Start or Reset must run first; otherwise startTime is 0 and the tween jumps to the
			// elapsed time since load.
			return MoveTo(CurrentTime - startTime);
		}

		/// <summary>  
		/// Called when animation is ready to start playing  
		/// </summary>  
		public virtual void Start()
		{
			startTime = CurrentTime;
		}

		/// <summary>  
		/// Resetes animation to beginning  
		/// </summary>  
		public virtual void Reset()
		{
			startTime = CurrentTime;
			MoveTo(0);
		}

	}

	/// <summary>  
	/// Animates local position of GameObject  
	/// </summary>  
	public class MoveAnimation : AnimationContainerPMGUI
	{
		private Vector3
			change,
			moveFrom;

		public MoveAnimation(Transform transform, Vector3 moveFrom, Vector3 moveTo, float animationTime, EasePMGUI ease)
			: base(transform, animationTime, ease)
		{
			this.change = moveTo - moveFrom;
			this.moveFrom = moveFrom;
		}
		/// <summary>  
		/// Move animation to specific time elapsed since begin of animation.  
		/// Use to move animation to startup (time = 0) or finish (time >= animation time)  
		/// </summary>  
		public override bool MoveTo(float elapsedTime)
		{
			// Returns true while in progress and false once before or past the time range,
			// snapping to the end or start value.
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				//цель не достигнута  
				transform.localPosition = EquationsPMGUI.ChangeVector(elapsedTime, moveFrom, change, animationTime, ease);
				return true;
			}
			else if (elapsedTime > animationTime)
			{
				//цель позади  
				transform.localPosition = moveFrom + change;
				return false;
			}
			else
			{
				//цель впереди  
				transform.localPosition = moveFrom;
				return false;
			}
		}
	}

	/// <summary>  
	/// Animates local rotation of GameObject  
	/// </summary>  
	public class RotationAnimation : AnimationContainerPMGUI
	{
		private Vector3
			change,
			rotateFrom;

		public RotationAnimation(Transform transform, Vector3 rotateFrom, Vector3 rotateTo, float animationTime, EasePMGUI ease)
			: base(transform, animationTime, ease)
		{
			// Euler angles are interpolated per axis, so 350 to 10 degrees turns the long way
			// through 340 degrees, not 20.
			this.change = rotateTo - rotateFrom;
			this.rotateFrom = rotateFrom;
		}

		/// <summary>  
		/// Move animation to specific time elapsed since begin of animation.  
		/// Use to move animation to startup (time = 0) or finish (time >= animation time)  
		/// </summary>  
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				//цель не достигнута  
				transform.localRotation = Quaternion.Euler(EquationsPMGUI.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));
				return true;
			}
			else if (elapsedTime > animationTime)
			{
				//цель позади  
				transform.localRotation = Quaternion.Euler(rotateFrom + change);
				return false;
			}
			else
			{
				//цель впереди  
				transform.localRotation = Quaternion.Euler(rotateFrom);
				return false;
			}
		}
	}

	/// <summary>  
	/// Animates local scale of GameObject  
	/// </summary>  
	public class ScaleAnimation : AnimationContainerPMGUI
	{
		private Vector3
			change,
			scaleFrom;

		public ScaleAnimation(Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float animationTime, EasePMGUI ease)
			: base(transform, animationTime, ease)
		{
			this.change = scaleTo - scaleFrom;
			this.scaleFrom = scaleFrom;
		}

		/// <summary>  
		/// Move animation to specific time elapsed since begin of animation.  
		/// Use to move animation to startup (time = 0) or finish (time >= animation time)  
		/// </summary>  
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				//цель не достигнута  
				transform.localScale = EquationsPMGUI.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);
				return true;
			}
			else if (elapsedTime > animationTime)
			{
				//цель позади  
				transform.localScale = scaleFrom + change;
				return false;
			}
			else
			{
				//цель впереди  
				transform.localScale = scaleFrom;
				return false;
			}
		}
	}


}
