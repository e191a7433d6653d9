/*
 * Drives the ParticleSystem on the same object. It counts as playing while emitting or while any
 * particle is still alive, so automatic destruction waits for the last particle.
 */
using UnityEngine;

namespace Dalsatix {
	public class EffectShurikenComponent : EffectComponent {
		ParticleSystem ps;

		public override void Init() {
			ps = GetComponent<ParticleSystem>();
		}

		public override void PlayEffect() {
			ps.Play();
			hasPlayed = true;
		}

		public override void StopEffect() {
			ps.Stop();
		}
 
		public override bool IsPlaying() {
			return ps.isPlaying || ps.IsAlive();
		}
	}
}
