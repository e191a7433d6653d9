/*
 * Makes its object trail its parent. On the first frame a parent exists, it snaps to the parent's
 * world pose. After that, each frame it slerps rotation and lerps position toward the parent at a
 * rate that grows with the remaining angle.
 */
namespace Dalsatix {
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class DampedFollow : MonoBehaviour {
		[SerializeField]
		private float speedMin = 4;
		
		[SerializeField]
		private float speedMax = 8;
		
		[SerializeField]
		private float angleClamp = 0;

		[SerializeField]
		private bool useUnscaledTime = false;
		
		private Transform rootTr;
		private Transform parentTr;
		private Vector3 pos;
		private Quaternion rot;
		private bool inited;

		private float deltaTime {
			get {
				return (useUnscaledTime) ? Time.unscaledDeltaTime : Time.deltaTime;
			}
		}
		
		public void Awake() {
			rootTr = transform;
			parentTr = rootTr.parent;
		}
		
		public void Update() {
			if ( inited == false ) {
				// If Awake found no parent, setup waits until the object is attached to one.
				if ( !parentTr ) {
					if ( rootTr.parent == null ) {
						return;
					}
					
					parentTr = rootTr.parent;
				}
					
				rot = parentTr.rotation;
				pos = parentTr.position;

				rootTr.rotation = rot;
				rootTr.position = pos;
				
				inited = true;
			} else {
				Quaternion targetRotation = parentTr.rotation;
				float angle = Quaternion.Angle(rot, targetRotation);
				float dist = angle / 180;
				// With the defaults 4 and 8, a 90 degree gap gives damp = 4 + 4 × 0.5 = 6, which
				// is multiplied by deltaTime to give the slerp fraction.
				float damp = speedMin + (speedMax - speedMin) * dist;
				
				rot = Quaternion.Slerp(rot, targetRotation, deltaTime * damp);
				rootTr.rotation = rot;
				
				if ( angleClamp > 0 ) {
					Vector3 euler = rootTr.localRotation.eulerAngles;
					// Angles above 180 count as negative turns. With angleClamp 30, an x of 300
					// becomes 330 and an x of 50 becomes 30.
					euler.x = ((euler.x > 180) ? Mathf.Clamp(euler.x, 360 - angleClamp, 360) : Mathf.Clamp(euler.x, 0, angleClamp));
					euler.y = ((euler.y > 180) ? Mathf.Clamp(euler.y, 360 - angleClamp, 360) : Mathf.Clamp(euler.y, 0, angleClamp));
					euler.z = ((euler.z > 180) ? Mathf.Clamp(euler.z, 360 - angleClamp, 360) : Mathf.Clamp(euler.z, 0, angleClamp));
				
					rootTr.localRotation = Quaternion.Euler(euler);
				}
				
				pos = Vector3.Lerp(pos, parentTr.position, deltaTime * damp);
				rootTr.position = pos;
			}
		}
	}
}
