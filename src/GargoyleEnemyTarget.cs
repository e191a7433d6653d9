/*
 * Passes activation to the registered GargoyleEnemy's Hit and then marks the target Finished, so
 * it can no longer be selected.
 */
using UnityEngine;

namespace Dalsatix
{
	public class GargoyleEnemyTarget : InteractableObject
	{
		private GargoyleEnemy enemy;

		public void RegisterEnemy(GargoyleEnemy enemy)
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
