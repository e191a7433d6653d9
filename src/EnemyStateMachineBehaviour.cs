/*
 * Animator state behaviours that call back into the enemy owning the Animator when a state is
 * exited. The enemy must be set through RegisterEnemy before any of these states exits, as
 * BossEnemy does for its own behaviours in Awake. The gargoyle variants report the end of
 * activation, attack and death.
 */
using UnityEngine;

namespace Dalsatix
{
    public abstract class EnemyStateMachineBehaviour<T> : StateMachineBehaviour where T : Enemy
    {
        protected T enemy;

        public void RegisterEnemy(T enemy)
        {
            this.enemy = enemy;
        }
    }
    
    public class GargoyleActivateBehaviour : EnemyStateMachineBehaviour<GargoyleEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.ActivateFinished();
        }
    }

    public class GargoyleAttackBehaviour : EnemyStateMachineBehaviour<GargoyleEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.AttackFinished();
        }
    }

    public class GargoyleDieBehaviour : EnemyStateMachineBehaviour<GargoyleEnemy>
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            enemy.DieFinished();
        }
    }
}
