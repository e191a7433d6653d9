/*
 * Base class for spawned effects. Awake caches the transform and calls the subclass Init. Once a
 * subclass sets hasPlayed, Update copies the followed transform's pose while the effect plays, and
 * destroys the object when playback ends unless Preserve is set.
 */
using UnityEngine;

namespace Dalsatix {
	public abstract class EffectComponent : MonoBehaviour {
		public bool Preserve;

		protected Transform rootTr;
		protected Transform followTr;
		protected bool hasPlayed;

		public virtual void Awake() {
			rootTr = GetComponent<Transform>();
			Init();
		}

		public void SetTransform(Transform tr, bool follow) {
			rootTr.position = tr.position;
			rootTr.rotation = tr.rotation;

			if (follow)
				followTr = tr;
		}

		public void SetPosition(Vector3 position) {
			rootTr.position = position;
		}

		public void Update() {
			// Before the first play, nothing happens, so an effect that was created but not yet
			// played is not destroyed.
			if (!hasPlayed)
				return;
			
			if (IsPlaying()) {
				if (followTr) {
					rootTr.position = followTr.position;
					rootTr.rotation = followTr.rotation;
				}
			} else {
				if (!Preserve)
					DestroyEffect();
			}
		}

		public abstract void Init();

		public abstract void PlayEffect();

		public abstract void StopEffect();

		public abstract bool IsPlaying();

		public void DestroyEffect() {
			Destroy(gameObject);
		}
	}

}
