/*
 * Gives each subclass a lazily resolved shared instance: the cached one, else one found in the
 * scene, else a copy of a prefab loaded from Resources, else a new GameObject with the component
 * added.
 */
using UnityEngine;

namespace Dalsatix {
	public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
		private static T instance;

		public static T Instance {
			get {
				// Unity's bool conversion is also false for destroyed objects, so a destroyed
				// instance is looked up again.
				if (!instance) {
					instance = FindObjectOfType<T>();
					if (!instance) {
						// ToString gives the namespace-qualified name, so SwipeManager resolves to
						// Prefabs/Dalsatix.SwipeManager.
						string className = typeof(T).ToString();
						string prefabPath = "Prefabs/" + className;
						GameObject prefab = Resources.Load<GameObject>(prefabPath);
						if (prefab) {
							GameObject go = Object.Instantiate(prefab);
							instance = go.GetComponent<T>();
						} else {
							GameObject go = new GameObject(className);
							instance = go.AddComponent<T>();
						}
					}
				}

				return instance;
			}
		}
	}
}
