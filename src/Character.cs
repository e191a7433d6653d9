/*
 * Base class for characters that walk along paths. Run takes the direct children of pathRoot, in
 * hierarchy order, as waypoints and sets the Running flag. It then starts a coroutine that moves
 * at RunSpeed toward each waypoint in turn while turning smoothly toward it, and finally calls
 * Idle and the callback. Subclasses override Idle and Run to add sound or state.
 */
using UnityEngine;
using System.Collections;

namespace Dalsatix {

	public abstract class Character : MonoBehaviour {
		public float RunSpeed;

		protected readonly int HASH_PARAM_RUNNING = Animator.StringToHash("Running");

		protected Animator animator;

		public Transform RootTr {
			get;
			private set;
		}

		public void Awake() {
			animator = GetComponent<Animator>();
			RootTr = GetComponent<Transform>();
		}

		public virtual void Show() {
			gameObject.SetActive(true);
		}

		public virtual void Hide() {
			gameObject.SetActive(false);
		}

		public virtual void Idle() {
			animator.SetBool(HASH_PARAM_RUNNING, false);
		}

		public virtual void SnapToAnchor(Transform anchor) {
			RootTr.position = anchor.position;
			RootTr.forward = anchor.forward;
		}

		public virtual void Run(Transform pathRoot, System.Action onComplete) {
			animator.SetBool(HASH_PARAM_RUNNING, true);

			//Transform 배열 몽땅 만들어주기
			var pathAnchors = new Transform[pathRoot.childCount];
			var i = 0;

			foreach (Transform tr in pathRoot) {
				pathAnchors[i] = tr;
				i++;
			}

			StartCoroutine(runCoroutine(pathAnchors, onComplete));
		}

		protected virtual IEnumerator runCoroutine(Transform[] pathAnchors, System.Action onComplete) {
			for (int i = 0, n = pathAnchors.Length; i < n; i++) {
				var destinationPosition = pathAnchors[i].position;
				var distance = (destinationPosition - RootTr.position).magnitude;
				var delta = 0f;

				var lookAtDirPos = destinationPosition;
				// The loop stops once the remaining distance is no more than one frame's step, so
				// the character can stop up to one step short. For example, RunSpeed 4 at 60 fps
				// gives about 0.067 units per step.
				while (distance > delta) {
					var dir = (destinationPosition - RootTr.position).normalized;

					// Height is flattened so the character only turns left and right, while the
					// movement direction itself can still climb or drop.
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

			if (onComplete != null)
				onComplete.Invoke();
		}

		protected void smoothToDirection(Vector3 direction) {
			var dot = Vector3.Dot(RootTr.forward, direction);
			var rad = Mathf.Acos(Mathf.Clamp(dot, -1, 1));
			// This divides the angle by pi, giving 0 when facing the target and 1 when facing
			// away, so the turn rate runs from 8 to 16. For example, 90 degrees gives pi/2, then
			// 0.5, then a speed of 12.
			var deg = rad / Mathf.PI;

			var speed = deg == 0 ? 8f : 8f + 8f * deg;

			var targetQuat = Quaternion.LookRotation(direction);
			RootTr.rotation = Quaternion.Lerp(RootTr.rotation, targetQuat, Time.deltaTime * speed);
		}
	}
}
