/*
 * Shows a countdown before loading the next stage. Start sets the UI to the whole number of
 * seconds, waits three frames, then fades the screen in. After the fade, a per-frame loop drains a
 * one-second fill and lowers the shown number each time the fill drops below zero. When the total
 * time is used up, it waits half a second and fades out into the scene named NextStage plus
 * "Scene". NextStage is static, so it must be set before this scene starts.
 */
using UnityEngine;
using System.Collections;

namespace Dalsatix {
	public class Countdown : SingletonBehaviour<Countdown> {
		public static GameManager.Stage NextStage;
		public float CountdownSecs;

		public void Start() {
			UICountdown.Instance.Init();
			UICountdown.Instance.SetCountdownNumber((int)CountdownSecs);
			StartCoroutine(startCoroutine());
		}

		IEnumerator startCoroutine() {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			UICountdown.Instance.ScreenFader.FadeIn(0.5f, startCountdown);
		}

		void startCountdown() {
			StartCoroutine(countdownCoroutine());
		}

		IEnumerator countdownCoroutine() {
			var t = CountdownSecs;
			var sec = (int)CountdownSecs;
			var f = 1f;

			while (t >= 0) {
				t -= Time.deltaTime;
				f -= Time.deltaTime;
				UICountdown.Instance.SetCountdownFill(f);

				// With CountdownSecs 3, the number drops from 3 to 2, 1 and 0 at roughly
				// one-second marks, and t passes zero around the same time as the last drop.
				if (f < 0) {
					sec--;
					UICountdown.Instance.SetCountdownNumber(sec);
					f++;
				}

				yield return null;
			}

			yield return new WaitForSeconds(0.5f);
			LoadScene(NextStage.ToString() + "Scene");
		}

		public void LoadScene(string sceneName) {
			UICountdown.Instance.ScreenFader.FadeOut(0.5f, () => {
				Application.LoadLevel(sceneName);
			});
		}
	}
}
