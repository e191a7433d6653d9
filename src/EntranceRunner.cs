/*
 * Runs the entrance stage as a chain of completion callbacks. StartStage places the camera and
 * characters at the intro anchors, and Intro runs the characters along a path into dialogue.
 * Inside a blink, Intro then switches to first person at the gameplay anchor, and the tutorial
 * dialogue follows. StartInteractable resets and enables the player and arms the next-stage
 * trigger. NextStage saves progress, returns to third person at the outro anchors, and runs the
 * outro path and dialogue before the next scene loads.
 */
using UnityEngine;

namespace Dalsatix {
	public class EntranceRunner : SingletonBehaviour<EntranceRunner> {
		public StageEventTrigger NextStageTrigger;
		public Transform IntroCameraAnchor, GameplayCameraAnchor, OutroCameraAnchor;
		public Transform IntroCharacterAnchor, IntroCharacterPath, OutroCharacterAnchor, OutroCharacterPath;
		public Transform FPTarsierAnchor;
		
		public void StartStage() {
			CameraManager.Instance.transform.position = IntroCameraAnchor.position;
			Player.Instance.SnapCharactersToAnchor(IntroCharacterAnchor);
		}
		
		public void Intro() {
			Player.Instance.RunCharactersOnPath(IntroCharacterPath, () => {
				DialogueManager.Instance.PlayDialogueChain("ENTRANCE_INTRO", () => {
					UIGameHUD.Instance.Blinker.Blink(() => {
						// Hands stay hidden and the tarsier stays visible here.
						Player.Instance.ToFirstPerson(false, false);
						Player.Instance.SnapCharactersToAnchor(Player.Instance.RootTr);
						Player.Instance.SnapTarsierToAnchor(FPTarsierAnchor);
						CameraManager.Instance.transform.position = GameplayCameraAnchor.position;
					}, this.QuickTutorial);
				});
			});
		}
		
		public void QuickTutorial() {
			DialogueManager.Instance.PlayDialogueChain("ENTRANCE_TUTORIAL", this.StartInteractable);
		}
		
		public void StartInteractable() {
			Player.Instance.Init();
			Player.Instance.SetInteractable(true);
			NextStageTrigger.Enable();
		}
		
		public void NextStage() {
			GameManager.Instance.SaveClearedStage();
			UIGameHUD.Instance.Blinker.Blink(() => {
				Player.Instance.SnapCharactersToAnchor(OutroCharacterAnchor);
				Player.Instance.ToThirdPerson();
				CameraManager.Instance.transform.position = OutroCameraAnchor.position;
			}, () => {
				Player.Instance.RunCharactersOnPath(OutroCharacterPath, () => {
					DialogueManager.Instance.PlayDialogueChain("ENTRANCE_OUTRO", GameManager.Instance.ToNextScene);
				});
			});
		}	
	}
}
