/*
 * Game-over UI: AttachTo parents its canvas under the camera, sets the canvas camera and snaps the
 * blinker closed.
 */
using UnityEngine;

namespace Dalsatix {
	public class UIGameOver : SingletonBehaviour<UIGameOver> {
		public UIScreenFader ScreenFader;
		public UIBlinker Blinker;
		public UIReticle Reticle;
		
		public void AttachTo (Transform camTr, Camera cam) {
			GetComponent<RectTransform>().SetParent(camTr);
			GetComponent<Canvas>().worldCamera = cam;

			Blinker.SnapClosed();
		}
	}
}
