/*
 * Ties an InteractableObject's state changes to the ObjectHighlight on the same GameObject.
 * Enabling starts the outline, disabling and activating stop it, and lock-on swaps between the
 * idle and selected colours.
 */
using UnityEngine;

namespace Dalsatix
{
	public abstract class HighlightedInteractableObject : InteractableObject
	{
		private ObjectHighlight highlight;

		public virtual void Awake()
		{
			highlight = GetComponent<ObjectHighlight>();
		}

		public override void Enable()
		{
			base.Enable();
			highlight.StartHighlight();
		}

		public override void Disable()
		{
			base.Disable();
			highlight.StopHighlight();
		}

		public override void LockOn()
		{
			highlight.SetSelectedColors();
		}

		public override void LockOff()
		{
			highlight.SetIdleColors();
		}

		public override void Activate()
		{
			base.Activate();
			highlight.StopHighlight();
		}
	}
}
