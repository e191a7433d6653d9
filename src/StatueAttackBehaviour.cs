/*
 * Animator behaviour that disables the statue's hit target when the attack animation state exits.
 */
using UnityEngine;

namespace Dalsatix
{
    public class StatueAttackBehaviour : EnemyStateMachineBehaviour<StatueEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.DisableTarget();
        }
    }
}
