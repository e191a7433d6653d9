/*
 * Runs stage 3, a single boss fight. After the intro and first-person switch, StartGameplaySegment
 * hands the boss its death callback. The boss's death saves the clear and freezes its animation.
 * Inside a blink, the boss is then placed in front of the player for the outro dialogue and death
 * animation. AwayToEnding plays the last dialogue and moves to the next scene.
 */
using UnityEngine;

namespace Dalsatix {
	public class Stage3Runner : SingletonBehaviour<Stage3Runner> {
		[SerializeField] private BossEnemy boss;
		public StageEventTrigger StartTrigger;
		public Transform IntroCameraAnchor, GameplayCameraAnchor, 
			Outro1CameraAnchor, Outro2CameraAnchor, Outro3CameraAnchor;
		public Transform IntroCharacterAnchor, IntroCharacterPath,
			Outro1CharacterAnchor, Outro2CharacterAnchor, Outro3CharacterAnchor;
		public Transform FPTarsierAnchor;
		public Door EntranceDoor;
		

		public void StartStage() {
			CameraManager.Instance.transform.position = IntroCameraAnchor.position;
			Player.Instance.SnapCharactersToAnchor(IntroCharacterAnchor);
		}
		
		public void Intro() {
			Player.Instance.RunCharactersOnPath(IntroCharacterPath, () => {
				EntranceDoor.Close(null);
				DialogueManager.Instance.PlayDialogueChain("STAGE3_INTRO", () => {
					UIGameHUD.Instance.Blinker.Blink(() => {
						Player.Instance.ToFirstPerson(true, false);
						Player.Instance.SnapCharactersToAnchor(Player.Instance.RootTr);
						Player.Instance.SnapTarsierToAnchor(FPTarsierAnchor);
						CameraManager.Instance.transform.position = GameplayCameraAnchor.position;
					}, this.StartInteractable);
				});
			});
		}
		
		public void StartInteractable() {
			Player.Instance.Init();
			Player.Instance.SetInteractable(true);
			UIGameHUD.Instance.Health.Show();
			StartTrigger.Enable();
		}
		
		public void StartGameplaySegment() {
			AudioManager.Instance.FadeOutBGM(0.3f, "hs_bgm_enemy");
			boss.Init(OnEnemyDead);
			GameManager.Instance.Play();
		}
		
		/// <summary>
		/// Any death reported for the boss ends the stage.
		/// </summary>
		public void OnEnemyDead(Enemy e) {
			this.finish();
		}
		
		private void finish() {
			if (!GameManager.Instance.IsUpdatable()) {
				return;
			}
			GameManager.Instance.SaveClearedStage();
			// Animation is frozen at speed 0 until the boss is repositioned in the blink, then
			// resumed.
			boss.SetAnimatorSpeed(0);
			UIGameHUD.Instance.Blinker.Blink(() => {
				Player.Instance.SnapCharactersToAnchor(Outro1CharacterAnchor);
				CameraManager.Instance.transform.position = Outro1CameraAnchor.position;
				Quaternion camRot = CameraManager.Instance.CamTr.rotation;
				// Zeroing x and z and normalizing leaves a rotation about the vertical axis only,
				// so camForward is horizontal.
				camRot.x = camRot.z = 0;
				Vector3 camForward = camRot.normalized * Vector3.forward;
				// The boss is put 8 units ahead of the player along that direction, on the ground
				// at y 0, and turned to face the camera at its own height.
				Vector3 bossPos = Player.Instance.RootTr.position + camForward * 8f;
				bossPos.y = 0;
				boss.transform.position = bossPos;
				Vector3 bossLookAtPos = CameraManager.Instance.transform.position;
				bossLookAtPos.y = boss.transform.position.y;
				boss.transform.LookAt(bossLookAtPos);
				boss.SetWalkingAnim(false);
				boss.SetAnimatorSpeed(1f);
				AudioManager.Instance.FadeOutBGM(0.3f, "hs_bgm_stage");
			}, Outro);
		}
		
		public void Outro() {
			DialogueManager.Instance.PlayDialogueChain("STAGE3_OUTRO1", () => {
				boss.SetAnimatorSpeed(1);
				boss.DieAnim();
			});
		}
		
		public void AwayToEnding() {
			DialogueManager.Instance.PlayDialogueChain("STAGE3_OUTRO2", 
				GameManager.Instance.ToNextScene);
		}
	}
}
