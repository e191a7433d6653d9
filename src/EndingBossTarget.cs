/*
 * On Awake, reparents TargetTransform under this object and gives its first child renderer a fixed
 * color; reading material gives that renderer its own material copy.
 */
using UnityEngine;

namespace Dalsatix {
	public class EndingBossTarget : MonoBehaviour {
		public Transform TargetTransform;
		Renderer rndr;

		public void Awake() {
			if (TargetTransform != null) {
				Utils.AttachChild(transform, TargetTransform);
				rndr = TargetTransform.GetComponentInChildren<Renderer>();
				rndr.material.color = new Color255(75, 187, 120, 255).Color;
			}
		}
	}
}
