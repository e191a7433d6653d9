/*
 * Hands each new target to a pooled child arrow, preferring the first arrow that has no target.
 */
using UnityEngine;

namespace Dalsatix
{
    public class UIEnemyPositionIndicator : MonoBehaviour
    {
        private UIEnemyPosition[] enemyPositions;
        public void Awake()
        {
            this.enemyPositions = this.GetComponentsInChildren<UIEnemyPosition>();
        }
        public void Register(Transform tr, UIEnemyPosition.ShouldShowDelegate shouldShow)
        {
            // If every arrow is busy, slot 0 is reused and its old target replaced. With no child
            // arrows this index throws.
            var enemyPosition = this.enemyPositions[0];
            for (int i = 0, length = this.enemyPositions.Length; i < length; i++)
            {
                if (this.enemyPositions[i].NoFollow)
                {
                    enemyPosition = this.enemyPositions[i];
                    break;
                }
            }
            enemyPosition.Register(tr, shouldShow);
        }
    }
}
