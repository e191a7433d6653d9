/*
 * Countdown UI: Init snaps the fader out, and SetCountdownFill sets the Image fill amount.
 * SetCountdownNumber shifts the RawImage UV rect right by a tenth per number, so 3 gives uv x 0.3.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix {
	public class UICountdown : SingletonBehaviour<UICountdown> {
		public Image CountdownFill;
		public RawImage CountdownNumber;
		public UIScreenFader ScreenFader;

		public void Init () {
			ScreenFader.SnapOut();
		}

		public void SetCountdownFill (float fill) {
			CountdownFill.fillAmount = fill;
		}

		public void SetCountdownNumber (int num) {
			float u = num * 0.1f;
			Rect uv = CountdownNumber.uvRect;
			uv.x = u;
			CountdownNumber.uvRect = uv;
		}
	}
}
