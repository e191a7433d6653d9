using UnityEngine;
using System.Collections;

namespace Dalsatix {

	/// <summary>
	/// While idle, the tarsier alternates between calm periods of 3 to 5 seconds and hyperactive
	/// bursts of 1 to 4 jumps of 0.766 seconds each, and the Animator's Hyperactive flag holds the
	/// current phase. Running along a path pauses this cycle until Idle restarts it. During the IK
	/// pass it can turn its head toward a target, fading in only while it is near the centre of the
	/// camera view. It can also follow a path offset to the right of the anchors.
	/// </summary>
	public class Tarsier : Character {
		const float MIN_CALM_DURATION_SECS = 3f; 
		const float MAX_CALM_DURATION_SECS = 5f; 

		const int MIN_HYPERACTIVE_JUMPS = 1;
		const int MAX_HYPERACTIVE_JUMPS = 4;
		const float HYPERACTIVE_SECS = 0.766f;

		const float LOOKAT_SMOOTHER = 4;
		const float LOOKAT_WEIGHT = 1f;

		readonly int HASH_PARAM_HYPERACTIVE = Animator.StringToHash("Hyperactive");

		/// <summary>
		/// Both timers start at zero, so unless Idle runs first, the first Update starts a
		/// hyperactive burst at once.
		/// </summary>
		float idleDurationSecs;
		float idleSecs;
		bool isIdle = true;

		bool lookingAt;
		float lookAtW;
		Transform lookAtTarget;

		public void Update() {
			if (isIdle) {
				idleSecs += Time.deltaTime;

				if (idleSecs >= idleDurationSecs) {
					// When a hyperactive burst ends, a calm period begins; when a calm period
					// ends, SetHyperactive(true) sets its own timer.
					if (IsHyperActive()) {
						idleSecs = 0;
						idleDurationSecs = Random.Range(MIN_CALM_DURATION_SECS, MAX_CALM_DURATION_SECS);

						SetHyperactive(false);
					} else {
						SetHyperactive(true);
					}
				}
			}
		}

		public override void Idle() {
			base.Idle();

			isIdle = true;
			idleSecs = 0;
			idleDurationSecs = Random.Range(MIN_CALM_DURATION_SECS, MAX_CALM_DURATION_SECS);

			SetHyperactive(false);
		}

		public override void Run(Transform pathRoot, System.Action onComplete) {
			isIdle = false;
			base.Run(pathRoot, onComplete);
		}

		public void SetHyperactive(bool hyper) {
			if (hyper) {
				idleSecs = 0;
				// The integer Random.Range leaves out its upper bound, so the +1 allows 1 to 4
				// jumps; for example, 3 jumps last 2.298 seconds.
				idleDurationSecs = Random.Range(MIN_HYPERACTIVE_JUMPS, MAX_HYPERACTIVE_JUMPS + 1) * HYPERACTIVE_SECS;
			}

			animator.SetBool(HASH_PARAM_HYPERACTIVE, hyper);
		}

		public bool IsHyperActive() {
			return animator.GetBool(HASH_PARAM_HYPERACTIVE);
		}

		public void SetLookingAt(bool lookingAt) {
			// The weight is reset so the head turn fades in from zero each time it is switched on.
			lookAtW = 0;
			this.lookingAt = lookingAt;
		}

		public void SetLookAtTarget(Transform tr) {
			lookAtTarget = tr;
		}

		/// <summary>
		/// Unity calls this only when the animator layer has IK Pass enabled.
		/// </summary>
		void OnAnimatorIK() {
			if (lookingAt) {
				//dot으로 해도 해도 됨
				var dir = (RootTr.position - CameraManager.Instance.CamTr.position).normalized;
				var deg = Vector3.Angle(CameraManager.Instance.CamTr.forward, dir);

				// The tarsier turns its head only while it lies within 12.5 degrees of the
				// camera's forward direction; otherwise the weight eases back toward zero.
				var capable = deg < 12.5f;

				if (capable) {
					animator.SetLookAtPosition(lookAtTarget.position);
					// Each frame closes a deltaTime times 4 share of the gap; at 60 fps the weight
					// first goes from 0 to about 0.067.
					lookAtW = Mathf.Lerp(lookAtW, 1, Time.deltaTime * LOOKAT_SMOOTHER);
					// Arguments are overall, body, head, eye and clamp weights, so the body barely
					// turns while the head and eyes follow fully.
					animator.SetLookAtWeight(lookAtW, 0.1f, LOOKAT_WEIGHT, 1, 1);
				} else {
					lookAtW = Mathf.Lerp(lookAtW, 0, Time.deltaTime * LOOKAT_SMOOTHER);
					animator.SetLookAtWeight(lookAtW, 0.1f, LOOKAT_WEIGHT, 1, 1);
				}
			} else {
				animator.SetLookAtWeight(0);
			}
		}

		public void OffsetSnapToCharacterAnchor(Transform anchor) {
			// The tarsier stands 0.75 units to the right of the anchor, beside the main character.
			RootTr.position = anchor.position + anchor.right * 0.75f;
			RootTr.forward = anchor.forward;
		}

		public void OffsetFollowCharacterRun(Transform pathRoot) {
			isIdle = false;
			animator.SetBool(HASH_PARAM_RUNNING, true);

			//Transform 배열 몽땅 만들어주기
			var pathAnchors = new Transform[pathRoot.childCount];
			var i = 0;

			foreach (Transform tr in pathRoot) {
				pathAnchors[i] = tr;
				i++;
			}

			StartCoroutine(offsetFollowCharacterRunCoroutine(pathAnchors));
		}

		/// <summary>
		/// This matches Character.runCoroutine, but each target is shifted 0.75 units to the right
		/// of its anchor and there is no completion callback.
		/// </summary>
		protected IEnumerator offsetFollowCharacterRunCoroutine(Transform[] pathAnchors) {
			for (int i = 0, n = pathAnchors.Length; i < n; i++) {
				var destinationPosition = pathAnchors[i].position;
				destinationPosition += pathAnchors[i].right * 0.75f;

				var distance = (destinationPosition - RootTr.position).magnitude;
				var delta = 0f;

				var lookAtDirPos = destinationPosition;
				while (distance > delta) {
					var dir = (destinationPosition - RootTr.position).normalized;

					lookAtDirPos.y = RootTr.position.y;
					smoothToDirection((lookAtDirPos - RootTr.position).normalized);

					delta = RunSpeed * Time.deltaTime;

					RootTr.position += dir * delta; 
					distance = (destinationPosition - RootTr.position).magnitude;

					yield return null;
				}

				yield return null;
			}

			Idle();
		}
	}
}
