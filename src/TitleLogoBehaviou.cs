/*
 * Abstract animator state behaviour whose only action is logging a debug message when an attached
 * state exits.
 */
using UnityEngine;

namespace Dalsatix {
	public abstract class TitleLogoBehaviou : StateMachineBehaviour {
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			Debug.Log("ASS");
		}
	}
}
