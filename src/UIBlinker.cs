/*
 * Animates two eyelid images over the view, each move taking 0.5 s of unscaled time. The upper lid
 * moves between y 218.5 (open) and -1500 (closed), and the lower lid between the negated values.
 * Awake finds the UpperEyelid and LowerEyelid children and their Fill children and hides all four
 * images; they are shown while closing or closed and hidden again once open. CloseEyes, OpenEyes
 * and Blink each wait one more unscaled second after the movement before calling onComplete. So a
 * close or open reports after about 1.5 s, and a blink (close, 0.5 s hold, open, wait) after about
 * 2.5 s.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix {
	public class UIBlinker : MonoBehaviour {
		private const float DURATION_SECS = 0.5f;
		private const float OPEN_POS_Y = 218.5f;
		private const float CLOSED_POS_Y = -1500;

		private RectTransform upperEyelid;
		private RectTransform lowerEyelid;
		private Image upperEyelidImage;
		private Image lowerEyelidImage;
		private Image upperFill;
		private Image lowerFill;

		public void Awake () {
			upperEyelid = Utils.FindChild(transform, "UpperEyelid").GetComponent<RectTransform>();
			lowerEyelid = Utils.FindChild(transform, "LowerEyelid").GetComponent<RectTransform>();
			upperEyelidImage = upperEyelid.GetComponent<Image>();
			lowerEyelidImage = lowerEyelid.GetComponent<Image>();
			upperFill = Utils.FindChild(upperEyelid, "Fill").GetComponent<Image>();
			lowerFill = Utils.FindChild(lowerEyelid, "Fill").GetComponent<Image>();

			enableRenderers(false);
		}

		/// <summary>
		/// Jumps straight to the closed pose and shows the lids, so the view starts fully covered.
		/// </summary>
		public void SnapClosed () {
			Vector3 upper = upperEyelid.anchoredPosition;
			upper.y = CLOSED_POS_Y;
			Vector3 lower = lowerEyelid.anchoredPosition;
			lower.y = -CLOSED_POS_Y;

			upperEyelid.anchoredPosition = upper;
			lowerEyelid.anchoredPosition = lower;

			enableRenderers(true);
		}

		public void CloseEyes (Action onComplete) {
			StartCoroutine(closeEyesCoroutine(onComplete));
		}

		public void OpenEyes (Action onComplete) {
			StartCoroutine(openEyesCoroutine(onComplete));
		}

		public void Blink (Action onClosed, Action onComplete) {
			StartCoroutine(blinkCoroutine(onClosed, onComplete));
		}

		private IEnumerator closeEyesCoroutine (Action onComplete) {
			float t = 0;

			enableRenderers(true);

			while (t < 1) {
				// Unscaled time keeps the lids moving while the time scale is 0; at 60 fps t grows
				// by about 0.033 per frame, so a move takes about 30 frames.
				t += (Time.unscaledDeltaTime / DURATION_SECS);

				Vector3 up = upperEyelid.anchoredPosition;
				// Mathf.Lerp clamps t, so the frame where t passes 1 lands exactly on the closed
				// position.
				up.y = Mathf.Lerp(OPEN_POS_Y, CLOSED_POS_Y, t);
				Vector3 lw = lowerEyelid.anchoredPosition;
				lw.y = Mathf.Lerp(-OPEN_POS_Y, -CLOSED_POS_Y, t);

				upperEyelid.anchoredPosition = up;
				lowerEyelid.anchoredPosition = lw;

				yield return null;
			}

			t = 0;

			while (t < 1f) {
				t += Time.unscaledDeltaTime;
				yield return null;
			}

			if (onComplete != null) { onComplete(); }
		}

		private IEnumerator openEyesCoroutine (Action onComplete) {
			float t = 0;

			// Starts from the fixed closed pose whatever the current position, and does not show
			// the images, so they must already be visible, as after SnapClosed or CloseEyes.
			while (t < 1) {
				t += (Time.unscaledDeltaTime / DURATION_SECS);

				Vector3 up = upperEyelid.anchoredPosition;
				up.y = Mathf.Lerp(CLOSED_POS_Y, OPEN_POS_Y, t);
				Vector3 lw = lowerEyelid.anchoredPosition;
				lw.y = Mathf.Lerp(-CLOSED_POS_Y, -OPEN_POS_Y, t);

				upperEyelid.anchoredPosition = up;
				lowerEyelid.anchoredPosition = lw;

				yield return null;
			}

			enableRenderers(false);

			t = 0;

			while (t < 1f) {
				t += Time.unscaledDeltaTime;
				yield return null;
			}

			if (onComplete != null) { onComplete(); }
		}

		private IEnumerator blinkCoroutine (Action onClosed, Action onComplete) {
			enableRenderers(true);

			float t = 0;

			while (t < 1) {
				t += (Time.unscaledDeltaTime / DURATION_SECS);

				Vector3 up = upperEyelid.anchoredPosition;
				up.y = Mathf.Lerp(OPEN_POS_Y, CLOSED_POS_Y, t);
				Vector3 lw = lowerEyelid.anchoredPosition;
				lw.y = Mathf.Lerp(-OPEN_POS_Y, -CLOSED_POS_Y, t);

				upperEyelid.anchoredPosition = up;
				lowerEyelid.anchoredPosition = lw;

				yield return null;
			}

			// Called while the lids are fully shut, before the 0.5 s hold and the reopening.
			if (onClosed != null) { onClosed(); }

			t = 0;

			while (t < 0.5f) {
				t += Time.unscaledDeltaTime;
				yield return null;
			}

			t = 0;

			while (t < 1) {
				t += (Time.unscaledDeltaTime / DURATION_SECS);

				Vector3 up = upperEyelid.anchoredPosition;
				up.y = Mathf.Lerp(CLOSED_POS_Y, OPEN_POS_Y, t);
				Vector3 lw = lowerEyelid.anchoredPosition;
				lw.y = Mathf.Lerp(-CLOSED_POS_Y, -OPEN_POS_Y, t);

				upperEyelid.anchoredPosition = up;
				lowerEyelid.anchoredPosition = lw;

				yield return null;
			}

			enableRenderers(false);

			t = 0;

			while (t < 1f) {
				t += Time.unscaledDeltaTime;
				yield return null;
			}

			if (onComplete != null) { onComplete(); }
		}
		
		private void enableRenderers (bool enable) {
			upperFill.enabled = upperEyelidImage.enabled = lowerFill.enabled = lowerEyelidImage.enabled = enable;
		}
	}
}
