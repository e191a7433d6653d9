/*
 * Passes activation to the registered RockEnemy's Hit and then marks the target Finished, so it
 * can no longer be selected.
 */
using UnityEngine;

namespace Dalsatix
{
	public class RockEnemyTarget : InteractableObject
	{
		private RockEnemy enemy;

		public void RegisterEnemy(RockEnemy enemy)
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
