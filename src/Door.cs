/*
 * Swings a pair of door leaves open or shut over three seconds and reports completion through an
 * optional callback. Open and Close each stop the swing under way, play their sound and then start
 * a coroutine that eases both leaves' local Y rotation from wherever they are now, so either one
 * can begin mid-swing.
 * Open turns Left to -80 degrees and Right to +80, and Close returns both to zero.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Dalsatix
{
	public class Door : MonoBehaviour
	{
		private const float ROTATION_Y_CLOSED = 0;
		private const float ROTATION_Y_OPEN = 80;
		private const float OPEN_DURATION_SECS = 3;

		public Transform Left;
		public Transform Right;

		[SerializeField] private AudioSource audioSourceDoorOpen;
		[SerializeField] private AudioSource audioSourceDoorClose;

		public void Open(Action onComplete)
		{
			StopAllCoroutines();
			StartCoroutine(openCoroutine(onComplete));
		}

		public void Close(Action onComplete)
		{
			StopAllCoroutines();
			StartCoroutine(closeCoroutine(onComplete));
		}

		private IEnumerator openCoroutine(Action onComplete)
		{
			AudioManager.Instance.Play3DSE(audioSourceDoorOpen, 0);

			Quaternion leftFrom = Left.localRotation;
			Quaternion rightFrom = Right.localRotation;
			Quaternion leftTo = Quaternion.Euler(0, -ROTATION_Y_OPEN, 0);
			Quaternion rightTo = Quaternion.Euler(0, ROTATION_Y_OPEN, 0);

			float t = 0;
			while (t < 1.0f) {
				// Progress is squared for an ease-in: at 1.5 s of a 3 s swing t is 0.5 but the
				// leaves are only a quarter of the way, and Lerp clamps the last frame's overshoot
				// above 1.
				t += (Time.deltaTime / OPEN_DURATION_SECS);
				Left.localRotation = Quaternion.Lerp(leftFrom, leftTo, Mathf.Pow(t, 2));
				Right.localRotation = Quaternion.Lerp(rightFrom, rightTo, Mathf.Pow(t, 2));
				yield return null;
			}

			if (onComplete != null) {
				onComplete();
			}
		}

		private IEnumerator closeCoroutine(Action onComplete)
		{
			AudioManager.Instance.Play3DSE(audioSourceDoorClose, 0);

			Quaternion leftFrom = Left.localRotation;
			Quaternion rightFrom = Right.localRotation;
			Quaternion leftTo = Quaternion.Euler(0, ROTATION_Y_CLOSED, 0);
			Quaternion rightTo = Quaternion.Euler(0, ROTATION_Y_CLOSED, 0);

			float t = 0;
			while (t < 1.0f) {
				t += (Time.deltaTime / OPEN_DURATION_SECS);
				Left.localRotation = Quaternion.Lerp(leftFrom, leftTo, Mathf.Pow(t, 2));
				Right.localRotation = Quaternion.Lerp(rightFrom, rightTo, Mathf.Pow(t, 2));
				yield return null;
			}

			if (onComplete != null) {
				onComplete();
			}
		}
	}
}
