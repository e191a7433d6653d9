/*
 * One hittable spot on a boss. While enabled it plays its effect and holds its enabled tint; on
 * activation it plays its sound, takes the same tint DisableGreen uses, and reports the hit with
 * its location to the registered BossEnemy. Tinting uses the renderer found under TargetTransform,
 * so every state change needs TargetTransform set, and RegisterEnemy must run before activation.
 */
using UnityEngine;

namespace Dalsatix
{
	public class BossEnemyTarget : InteractableObject
	{
		public enum Location
		{
			Arm		= 1,
			Leg		= 2,
			Back	= 3,
		}

		public Location TargetLocation;
		public GameObject EffectPrefab;
		public Transform TargetTransform;

		private EffectComponent ef;
		private Renderer rndr;
		private AudioSource audioSource;
		private BossEnemy enemy;

		public void Awake()
		{
			if (TargetTransform != null) {
				Utils.AttachChild(transform, TargetTransform);
				rndr = TargetTransform.GetComponentInChildren<Renderer>();
			}
			if (EffectPrefab) {
				ef = EffectManager.Instance.CreateEffect(EffectPrefab, transform, true);
				ef.Preserve = true;
			}
			audioSource = GetComponent<AudioSource>();
		}

		public void RegisterEnemy(BossEnemy enemy)
		{
			this.enemy = enemy;
		}

		public void DisableGreen()
		{
			// Sets the state directly instead of going through Disable, which gives the finished
			// look without reporting a hit.
			ObjectState = State.Disabled;
			if (ef) {
				ef.StopEffect();
			}
			rndr.material.color = new Color255(75, 187, 120, 255).Color;
		}

		protected override void enable()
		{
			if (ef) {
				ef.PlayEffect();
			}
			rndr.material.color = new Color255(255, 153, 187, 255).Color;
		}

		protected override void disable()
		{
			if (ef) {
				ef.StopEffect();
			}
			rndr.material.color = new Color255(0, 0, 0, 255).Color;
		}

		protected override void activate()
		{
			ObjectState = State.Finished;
			AudioManager.Instance.Play3DSE(audioSource, 0);
			if (ef) {
				ef.StopEffect();
			}
			rndr.material.color = new Color255(75, 187, 120, 255).Color;
			// The enum's values 1 to 3 reach Hit as a plain int.
			enemy.Hit(transform.position, (int)TargetLocation);
		}
	}
}
