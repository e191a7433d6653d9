/*
 * A base state machine for anything the staff can target. The public Enable, Disable and Activate
 * methods set ObjectState and then call the matching protected hook, and only Idle objects can be
 * selected. New objects start as Disabled, the enum's default value.
 */
using UnityEngine;

namespace Dalsatix
{
	public abstract class InteractableObject : MonoBehaviour
	{
		public enum State
		{
			Disabled,
			Idle,
			Activating,
			Finished,
		}

		public float LockOnDurationSecs = 1.0f;

		public State ObjectState { get; protected set; }

		public virtual void Enable()
		{
			ObjectState = State.Idle;
			enable();
		}

		public virtual void Disable()
		{
			ObjectState = State.Disabled;
			disable();
		}

		public virtual bool IsSelectable()
		{
			return ObjectState.Equals(State.Idle);
		}

		public virtual void LockOn()
		{
		}

		public virtual void LockOff()
		{
		}

		public virtual void Activate()
		{
			ObjectState = State.Activating;
			activate();
		}

		protected virtual void enable() {}

		protected virtual void disable() {}

		protected abstract void activate();
	}
}

public class Color255
{
	public Color Color;
	public Color255(float r, float g, float b, float a)
	{
		// Maps 0–255 channels to Unity's 0–1 range; for example, 51 becomes 0.2.
		Color = new Color(r/255.0f, g/255.0f, b/255.0f, a/255.0f);
	}
}
