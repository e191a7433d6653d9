/*
 * Shows one damage marker on a rotating parent. SetDamagePosition stores the source position and
 * resets Secs to 3. It then flashes the flash image (alpha 0 to 1 to 0, 0.25 s each way) while the
 * direction image cycles between white and red every 0.25 s. After the flash, Update counts Secs
 * down; at zero it stops the glow and fades the direction image out over 1 s, then deactivates the
 * object. Every frame, faceTarget turns the parent toward the source relative to the camera's
 * heading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix {
	public class UIDamagePoint : MonoBehaviour {
		private const float LINGER_DURATION_SECS = 3;

		[SerializeField] private Image directionImage;
		[SerializeField] private Image flashImage;
		private RectTransform rootRectTr;
		private Transform parentTr;
		private Vector3 damageWorldPosition;
		private bool fading;
		private bool lingering;

		public float Secs { get; private set; }
		/// <summary>
		/// Secs starts at 0, so unused points count as available, and a point that is already
		/// fading can be reused.
		/// </summary>
		public bool Available { get { return (Secs <= 0); } }

		public void Awake () {
			rootRectTr = GetComponent<RectTransform>();
			parentTr = rootRectTr.parent;
		}

		public void Start () {
			gameObject.SetActive(false);
		}

		public void Update () {
			faceTarget();

			if (fading) {
				return;
			}

			// Secs only counts down once the flash has ended, so a marker is visible for about 0.5
			// + 3 + 1 = 4.5 s.
			if (!lingering) {
				return;
			}

			Secs -= Time.deltaTime;
			if (Secs <= 0) {
				StopAllCoroutines();
				StartCoroutine(fadeCoroutine());
				fading = true;
			}
		}

		private void faceTarget () {
			Vector3 from = CameraManager.Instance.CamTr.position;
			from.y = 0;
			Vector3 to = damageWorldPosition;
			to.y = 0;

			Quaternion camRot = CameraManager.Instance.CamTr.rotation;
			// Keeping only the Y and W parts and normalizing leaves a rotation about the vertical
			// axis only.
			camRot.x = camRot.z = 0;
			Vector3 camFwd = camRot.normalized * Vector3.forward;
			Vector3 damageFwd = (to - from).normalized;

			float angle = Vector3.Angle(camFwd, damageFwd);
			Vector3 cross = Vector3.Cross(camFwd, damageFwd);
			// Damage 90° to the right gives cross.y > 0 and a Z rotation of 270, while damage 90°
			// to the left stays at 90.
			if (cross.y > 0) {
				angle = 360 - angle;
			}

			parentTr.localRotation = Quaternion.Euler(0, 0, angle);
		}

		public void SetDamagePosition (Vector3 worldPosition) {
			damageWorldPosition = worldPosition;
			Secs = LINGER_DURATION_SECS;

			faceTarget();

			StopAllCoroutines();

			// The object must be active before StartCoroutine, which does not run coroutines on an
			// inactive GameObject.
			gameObject.SetActive(true);

			fading = false;
			lingering = false;

			StartCoroutine(flashCoroutine());
			StartCoroutine(glowCoroutine());
		}

		private IEnumerator flashCoroutine () {
			directionImage.color = Color.white;

			float t = 0;
			float aFrom = 0;
			float aTo = 1;
			float duration = 0.25f;

			while (t < 1) {
				t += (Time.deltaTime / duration);

				Color c = flashImage.color;
				c.a = Mathf.Lerp(aFrom, aTo, t);
				flashImage.color = c;

				yield return null;
			}

			t = 0;
			aFrom = 1;
			aTo = 0;

			while (t < 1) {
				t += (Time.deltaTime / duration);

				Color c = flashImage.color;
				c.a = Mathf.Lerp(aFrom, aTo, t);
				flashImage.color = c;

				yield return null;
			}

			lingering = true;
		}

		private IEnumerator fadeCoroutine () {
			float t = 0;
			float aFrom = 1;
			float aTo = 0;
			float duration = 1.0f;

			while (t < 1) {
				t += (Time.deltaTime / duration);

				Color c = directionImage.color;
				c.a = Mathf.Lerp(aFrom, aTo, t);
				directionImage.color = c;

				yield return null;
			}

			gameObject.SetActive(false);
		}

		private IEnumerator glowCoroutine () {
			float t = 0;
			Color cFrom = Color.white;
			Color cTo = Color.red;
			float duration = 0.25f;

			while (t < 1) {
				if (fading) yield break;

				t += (Time.deltaTime / duration);
				Color c = Color.Lerp(cFrom, cTo, t);
				directionImage.color = c;

				if (t >= 1) {
					t = 0;
					Color temp = cFrom;
					cFrom = cTo;
					cTo = temp;
				}

				yield return null;
			}
		}
	}
}
