/*
 * Reuses the UIDamagePoint children found in Awake: AddDamage hands the position to the first
 * available point, or else to the one with the least time left.
 */
using UnityEngine;

namespace Dalsatix {
	public class UIDamageDirectionIndicator : MonoBehaviour {
		private UIDamagePoint[] damagePoints;

		public void Awake () {
			damagePoints = GetComponentsInChildren<UIDamagePoint>();
		}

		public void AddDamage (Vector3 worldPosition) {
			UIDamagePoint target = damagePoints[0];
			float secs = target.Secs;

			for (int i = 0, length = damagePoints.Length; i < length; i++) {
				if (damagePoints[i].Available) {
					target = damagePoints[i];
					break;
				}

				// With Secs 2.5, 1.0 and 2.0 and none available, index 1 is chosen.
				if (secs > damagePoints[i].Secs) {
					target = damagePoints[i];
					secs = target.Secs;
				}
			}

			target.SetDamagePosition(worldPosition);
		}
	}
}
