/*
 * Sets the Image alpha to AlphaFrom on Awake, then from Start ping-pongs it between AlphaFrom and
 * AlphaTo, each leg lasting DurationSecs of scaled time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Dalsatix {
	public class UIAlphaTweener : MonoBehaviour {
		public float AlphaFrom;
		public float AlphaTo = 1.0f;
		public float DurationSecs = 2.0f;

		private Image image;

		public void Awake () {
			image = GetComponent<Image>();
			Color c = image.color;
			c.a = AlphaFrom;
			image.color = c;
		}

		public void Start () {
			StartCoroutine(tweenCoroutine());
		}

		private IEnumerator tweenCoroutine () {
			float t = 0;
			float aFrom = AlphaFrom;
			float aTo = AlphaTo;
			bool forward = true;

			// t is reset to 0 each time it reaches 1, so this loop never exits.
			while (t < 1) {
				t += (Time.deltaTime / DurationSecs);
				float ts = Mathf.Clamp01(forward ? t : (1 - t));

				Color c = image.color;
				// Eased by t^0.75: at t = 0.5 the alpha is about 59% of the way from aFrom to aTo.
				c.a = Mathf.Lerp(aFrom, aTo, Mathf.Pow(ts, 0.75f));
				image.color = c;

				if (t >= 1) {
					t = 0;
					forward = !forward;
				}

				yield return null;
			}
		}
	}
}
