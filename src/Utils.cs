/*
 * FindChild returns the first transform with the given name among the root and all its
 * descendants, inactive ones included, or null if none matches. AttachChild reparents a child and
 * resets its local pose and scale.
 */
namespace Dalsatix {
	using System;
    using UnityEngine;
    using Object = UnityEngine.Object;

	public sealed class Utils {
		public static Transform FindChild(Transform root, string name) {
			Transform[] tfs = root.GetComponentsInChildren<Transform>(true);
			for ( int i = 0, n = tfs.Length; i < n; ++i ) {
				if ( tfs[i].name == name ) {
					return tfs[i];
				}
			}

			return null;
		}
		
		public static void AttachChild(Transform child, Transform parent) {
			child.parent = parent;
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
		}
	}
}
