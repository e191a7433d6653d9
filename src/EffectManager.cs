/*
 * Spawns effects from prefabs under the Resources folder "Prefabs/Effects/", either by name or by
 * prefab, at a transform or at a world position. The Play overloads create and then start the
 * effect; the Create overloads only instantiate it. Every instance is parented under this manager
 * and gets an EffectShurikenComponent, which is how Cleanup finds and destroys all live effects.
 */
using UnityEngine;

namespace Dalsatix {
	public class EffectManager : SingletonBehaviour<EffectManager> {
		const string EFFECT_RESOURCE_PATH = "Prefabs/Effects/";

		public EffectComponent PlayEffect(string prefabName, Transform playAtTr, bool follow) {
			return PlayEffect(Resources.Load<GameObject>(getEffectPath(prefabName)), playAtTr, follow);
		}

		public EffectComponent PlayEffect(GameObject prefab, Transform playAtTr, bool follow) {
			var ec = CreateEffect(prefab, playAtTr, follow);
			ec.PlayEffect();

			return ec;
		}
			
		public EffectComponent PlayEffect(string prefabName, Vector3 position) {
			return PlayEffect(Resources.Load<GameObject>(getEffectPath(prefabName)), position);
		}

		public EffectComponent PlayEffect(GameObject prefab, Vector3 position) {
			var ec = CreateEffect(prefab, position);
			ec.PlayEffect();

			return ec;
		}


		public EffectComponent CreateEffect(GameObject prefab, Transform playAtTr, bool follow) {
			var go = GameObject.Instantiate(prefab, playAtTr.position, playAtTr.rotation) as GameObject;
			var comp = createEffect(go);
			// This copies the pose again and records the transform to follow when follow is true.
			comp.SetTransform(playAtTr, follow);

			return comp;
		}

		public EffectComponent CreateEffect(GameObject prefab, Vector3 position) {
			// Effects placed by position start with no rotation.
			var go = GameObject.Instantiate(prefab, position, Quaternion.identity) as GameObject;

			return createEffect(go);
		}

		public EffectComponent CreateEffect(string prefabName, Transform playAtTr, bool follow) {
			return CreateEffect(Resources.Load<GameObject>(getEffectPath(prefabName)), playAtTr, follow);
		}

		public EffectComponent CreateEffect(string prefabName, Vector3 position) {
			return CreateEffect(Resources.Load<GameObject>(getEffectPath(prefabName)), position);
		}

		EffectComponent createEffect(GameObject go) {
			go.transform.parent = this.transform;

			EffectComponent comp = null;

			// The prefab is always wrapped as a particle effect, so its root needs a
			// ParticleSystem for Init to find.
			comp = go.AddComponent<EffectShurikenComponent>();

			return comp;
		}

		string getEffectPath(string prefabName) {
			return EFFECT_RESOURCE_PATH + prefabName;
		}

		public void Cleanup() {
			// Destroy takes effect at the end of the frame, so the child list does not change
			// while this loop runs.
			foreach (Transform tr in transform) {
				var ec = tr.GetComponent<EffectComponent>();

				if (ec)
					ec.DestroyEffect();
			}
		}
	}
}
