/*
 * Ending-screen UI: Awake registers its dialogue component with DialogueManager. AttachTo parents
 * the canvas under the camera, sets the canvas's world camera and snaps the blinker closed so the
 * view starts covered.
 */
using UnityEngine;

namespace Dalsatix {
	public class UIEnding : SingletonBehaviour<UIEnding> {
		public UIBlinker Blinker;
		public UIScreenFader ScreenFader;
		public UIFPSDisplay FPSDisplay;
		public UIDialogue Dialogue;
		public UIFin Fin;

		public void Awake () {
			DialogueManager.Instance.SetUIDialogueComponent(Dialogue);
		}

		public void AttachTo (Transform camTr, Camera cam) {
			GetComponent<RectTransform>().SetParent(camTr);
			GetComponent<Canvas>().worldCamera = cam;

			Blinker.SnapClosed();
		}
	}
}
