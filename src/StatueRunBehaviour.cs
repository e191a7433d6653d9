/*
 * Ties a statue's movement and footstep sound to its run animation state, switching SetMoving on
 * at state enter and off at exit.
 */
using UnityEngine;

namespace Dalsatix
{
    public class StatueRunBehaviour : EnemyStateMachineBehaviour<StatueEnemy>
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.SetMoving(true);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.SetMoving(false);
        }
    }
}
