/*
 * Animator state behaviours that open and close the window in which a gargoyle's leap actually
 * moves, by setting GargoyleEnemy.LeapLocomoting on state enter and exit.
 */
using UnityEngine;

namespace Dalsatix
{
    public class GargoyleLeapBehaviour : EnemyStateMachineBehaviour<GargoyleEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.LeapLocomoting = false;
        }
    }

    public class GargoylePreLeapBehaviour : EnemyStateMachineBehaviour<GargoyleEnemy>
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.LeapLocomoting = true;
        }
    }
}
