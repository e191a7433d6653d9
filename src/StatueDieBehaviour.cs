/*
 * Animator behaviour that calls the statue's DieFinished when the death animation state exits.
 */
using UnityEngine;

namespace Dalsatix
{
    public class StatueDieBehaviour : EnemyStateMachineBehaviour<StatueEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.DieFinished();
        }
    }
}
