/*
 * Animator state behaviours for the boss. When the activate, die or damage state exits, the
 * matching one reports it to the boss through the inherited enemy field.
 */
using UnityEngine;

namespace Dalsatix {
	public class BossActivateBehaviour : EnemyStateMachineBehaviour<BossEnemy> {
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			enemy.ActivateFinished();
		}
	}

	public class BossDieBehaviour : EnemyStateMachineBehaviour<BossEnemy> {
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			enemy.DieFinished();
		}
	}

	public class BossDamageBehaviour : EnemyStateMachineBehaviour<BossEnemy> {
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			enemy.DamageFinished();
		}
	}
}
