/*
 * Walks the giant along path anchors, the same way Character does, but it only advances during the
 * window between the "StepStart" and "StepEnd" animation events. It turns toward the next anchor
 * every frame regardless. Footstep sounds are played by watching the height of each foot's audio
 * source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalsatix {

	public class EndingBoss : Character {
		public BossEye Eye;
		public Transform CharacterHandAnchor;
		public Transform TarsierHandAnchor;
		bool stepMovable = false;

		[SerializeField]
		AudioSource audioSourceFootstepLeft;
		[SerializeField]
		AudioSource audioSourceFootstepRight;
		bool leftFootGrounded = true;
		bool rightFootGrounded = true;

		public void Start() {
			Eye.SetEyeColorGreen();
		}

		public void Update() {
			updateFootsteps();
		}

		/// <summary>
		/// Each foot must rise above an upper height before it counts as lifted, and must sink to a
		/// lower one to play one step; the 0.1 gap stops jitter from retriggering. For example, the
		/// left foot rises to 0.8 and is marked lifted, then drops to 0.6 and plays its sound.
		/// </summary>
		void updateFootsteps() {
			if (leftFootGrounded) {
				if (audioSourceFootstepLeft.transform.position.y > 0.75f) {
					leftFootGrounded = false;
				}
			} else {
				if (audioSourceFootstepLeft.transform.position.y <= 0.65f) {
					AudioManager.Instance.Play3DSE(audioSourceFootstepLeft, 0);

					leftFootGrounded = true;
				}
			}

			if (rightFootGrounded) {
				if (audioSourceFootstepRight.transform.position.y > 0.4f) {
					rightFootGrounded = false;
				}
			} else {
				if (audioSourceFootstepRight.transform.position.y <= 0.3f) {
					AudioManager.Instance.Play3DSE(audioSourceFootstepRight, 0);

					rightFootGrounded = true;
				}
			}
		}

		protected override IEnumerator runCoroutine(Transform[] pathAnchors, System.Action onComplete) {
			for (int i = 0, n = pathAnchors.Length; i < n; i++) {
				var destinationPosition = pathAnchors[i].position;
				var distance = (destinationPosition - RootTr.position).magnitude;
				var delta = 0f;

				var lookAtDirPos = destinationPosition;
				// Between steps, distance and delta keep their last values, so the loop waits
				// without moving; it ends once the remaining distance is no more than one frame's
				// step.
				while (distance > delta) {
					var dir = (destinationPosition - RootTr.position).normalized;

					lookAtDirPos.y = RootTr.position.y;
					smoothToDirection((lookAtDirPos - RootTr.position).normalized);

					if (stepMovable) {
						delta = RunSpeed * Time.deltaTime;

						RootTr.position += dir * delta; 
						distance = (destinationPosition - RootTr.position).magnitude;
					}

					yield return null;
				}

				yield return null;
			}

			Idle();

			if (onComplete != null)
				onComplete.Invoke();
		}

		/// <summary>
		/// Receives animation events by name; names other than these two are ignored.
		/// </summary>
		public void AnimationEvent(string eventName) {
			switch (eventName) {
				case "StepStart":
					stepMovable = true;
					break;
				case "StepEnd":
					stepMovable = false;
					break;
			}
		}
	}
}
