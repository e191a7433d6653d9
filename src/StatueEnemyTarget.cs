/*
 * Passes activation to the registered StatueEnemy's Hit and then marks the target Finished, so it
 * can no longer be selected.
 */
using UnityEngine;

namespace Dalsatix
{
	public class StatueEnemyTarget : InteractableObject
	{
		private StatueEnemy enemy;

		public void RegisterEnemy(StatueEnemy enemy)
		{
			this.enemy = enemy;
		}

		protected override void activate()
		{
			enemy.Hit();
			ObjectState = State.Finished;
		}
	}
}
