/*
 * Adds to Character a footstep audio source that starts on Run and stops on Idle, and a Grabbing
 * animator flag. It passes the "GrabStaff" animation event on to Stage1Runner.
 */
using UnityEngine;

namespace Dalsatix {
	public class MainCharacter : Character {
		[SerializeField]
		AudioSource audioSourceFootsteps;

		readonly int HASH_PARAM_GRABBING = Animator.StringToHash("Grabbing");

		public override void Idle() {
			base.Idle();
			audioSourceFootsteps.Stop();
		}

		public override void Run(Transform pathRoot, System.Action onComplete) {
			base.Run(pathRoot, onComplete);
			AudioManager.Instance.Play3DSE(audioSourceFootsteps, 0);
		}

		public void SetGrabbing(bool grabbing) {
			animator.SetBool(HASH_PARAM_GRABBING, grabbing);
		}

		public void AnimationEvent(string eventName) {
			switch (eventName) {
				case "GrabStaff":
					Stage1Runner.Instance.StaffGrabbed();
					break;
			}
		}
	}
}
