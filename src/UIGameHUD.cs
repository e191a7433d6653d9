/*
 * In-game HUD holding references to its child widgets. Awake caches its RectTransform and
 * registers its dialogue component with DialogueManager. AttachTo parents the canvas under the
 * given camera transform, points the canvas at that camera and snaps the blinker closed.
 */
using UnityEngine;

namespace Dalsatix {
	public class UIGameHUD : SingletonBehaviour<UIGameHUD> {
		public UIBlinker Blinker;
		public UIFPSDisplay FPSDisplay;
		public UIReticle Reticle;
		public UIEnemyPositionIndicator EnemyPositionIndicator;
		public UIDamageDirectionIndicator DamageDirectionIndicator;
		public UIDialogue Dialogue;
		public UIPause Pause;
		public UIPlayerDead PlayerDead;
		public UIStageClear StageClear;
		public UIHealth Health;
		[HideInInspector] public RectTransform RectTr;

		public void Awake () {
			RectTr = GetComponent<RectTransform>();

			DialogueManager.Instance.SetUIDialogueComponent(Dialogue);
		}

		public void AttachTo (Transform camTr, Camera cam) {
			GetComponent<RectTransform>().SetParent(camTr);
			GetComponent<Canvas>().worldCamera = cam;

			Blinker.SnapClosed();
		}
	}
}
