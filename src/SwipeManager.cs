/*
 * Turns each press of mouse button 0 into at most one swipe. A press records its start point, and
 * while the button is held the unscaled time and the distance from the start are checked every
 * frame. Swiped becomes true once the pointer moves farther than a DPI-based distance within 0.2
 * s. It stays latched with its direction until release, and SwipedLeft and SwipedRight read that
 * latched direction.
 */
using UnityEngine;

namespace Dalsatix {
	public class SwipeManager : SingletonBehaviour<SwipeManager> {
		private const float SWIPE_THRESHOLD_TIME = 0.2f;
		private float swipeThresholdDistance;
		private Vector2 currentPosition;
		private Vector2 downPosition;
		private float secsElapsed;

		public bool Swiped { get; private set; }
		public Vector2 SwipeDirection { get; private set; }

		/// <summary>
		/// Left or right only counts when the horizontal part outweighs the vertical one, so an
		/// exact diagonal counts as neither.
		/// </summary>
		public bool SwipedLeft {
			get {
				if (Swiped && Mathf.Abs(SwipeDirection.x) > Mathf.Abs(SwipeDirection.y)) {
					return SwipeDirection.x < 0.0f;
				} else {
					return false;
				}
			}
		}

		public bool SwipedRight {
			get {
				if (Swiped && Mathf.Abs(SwipeDirection.x) > Mathf.Abs(SwipeDirection.y)) {
					return SwipeDirection.x > 0.0f;
				} else {
					return false;
				}
			}
		}

		public void Awake () {
			// define the scaled unscaled pixel threshold for a touch to be considered a swipe
			// we use the reported DPI from Unity, or if that's not reported, then we manually define a
			// conservative threshold distance
			swipeThresholdDistance = (Screen.dpi > 0) ? Screen.dpi * 0.15f : 12.0f;
			Debug.Log("[SwipeHandler] DPI " + Screen.dpi);
			Debug.Log("[SwipeHandler] Swipe threshold dist " + swipeThresholdDistance);
		}

		public void Update () {
			if (inputDown()) {
				currentPosition = downPosition = getInputPosition();
				secsElapsed = 0;
			} else if (inputDragging()) {
				if (Swiped) {
					return;
				}

				// Unscaled time keeps the 0.2 s window running even when Time.timeScale is 0.
				secsElapsed += Time.unscaledDeltaTime;

				currentPosition = getInputPosition();
				Vector2 theDistance = (downPosition - currentPosition);
				float theDistanceMagnitude = theDistance.magnitude;

				if (theDistanceMagnitude > swipeThresholdDistance && secsElapsed < SWIPE_THRESHOLD_TIME) {
					Swiped = true;
					SwipeDirection = (currentPosition - downPosition).normalized;
				}
			} else if (inputUp()) {
				Swiped = false;
			}
		}

		private bool inputDown () {
			return Input.GetMouseButtonDown(0);
		}

		private bool inputDragging () {
			return Input.GetMouseButton(0);
		}

		private bool inputUp () {
			return Input.GetMouseButtonUp(0);
		}

		private Vector2 getInputPosition () {
			return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
	}
}
