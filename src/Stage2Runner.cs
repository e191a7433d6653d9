/*
 * Runs stage 2, where every GargoyleEnemy in the scene must be killed. The intro walks the
 * characters in, closes the entrance door and plays dialogue, then a blink switches to first
 * person and enables play. StartGameplaySegment hands each gargoyle the death callback and starts
 * play. When the kill count reaches the number of gargoyles, the clear is saved. The outro then
 * opens the next-stage door, plays dialogue and runs the characters to the next scene.
 */
using UnityEngine;

namespace Dalsatix {
	public class Stage2Runner : SingletonBehaviour<Stage2Runner> {
		private GargoyleEnemy[] gargoyleEnemies;
		public StageEventTrigger StartTrigger;
		public Transform IntroCameraAnchor, GameplayCameraAnchor, OutroCameraAnchor;
		public Transform IntroCharacterAnchor, IntroCharacterPath, OutroCharacterAnchor, OutroCharacterPath;
		public Transform FPTarsierAnchor;
		public Door EntranceDoor;
		public Door NextStageDoor;
		
		private int killCount;
		
		public void Awake() {
			// Gargoyles are collected once in Awake, so the list and the win count are fixed to
			// those present when the scene loads.
			this.gargoyleEnemies = FindObjectsOfType<GargoyleEnemy>();
		}
		
		public void StartStage() {
			CameraManager.Instance.transform.position = IntroCameraAnchor.position;
			Player.Instance.SnapCharactersToAnchor(IntroCharacterAnchor);
		}
		
		public void Intro() {
			Player.Instance.RunCharactersOnPath(IntroCharacterPath, () => {
				// No callback is given, so the dialogue starts without waiting for the door.
				EntranceDoor.Close(null);
				DialogueManager.Instance.PlayDialogueChain("STAGE2_INTRO", () => {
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
			for (int i = 0, l = this.gargoyleEnemies.Length; i < l; ++i) {
				this.gargoyleEnemies[i].Init(OnEnemyDead);
			}
			GameManager.Instance.Play();
		}
		
		public bool IsAnyEnemyAttacking() {
			// Returns true at the first gargoyle in attack state, and false when none is or the
			// list is empty.
			for (int i = 0, l = this.gargoyleEnemies.Length; i < l; ++i) {
				if (this.gargoyleEnemies[i].IsInAttackState) {
					return true;
				}
			}
			
			return false;
		}
		
		public void OnEnemyDead(Enemy e) {
			killCount += 1;
			if (killCount >= gargoyleEnemies.Length) {
				this.finish();
			}
		}
		
		private void finish() {
			if (!GameManager.Instance.IsUpdatable()) {
				return;
			}
			GameManager.Instance.SaveClearedStage();
			GameManager.Instance.StageClear(this.outro);
		}
		
		private void outro() {
			UIGameHUD.Instance.Blinker.Blink(() => {
				Player.Instance.SnapCharactersToAnchor(OutroCharacterAnchor);
				Player.Instance.ToThirdPerson();
				CameraManager.Instance.transform.position = OutroCameraAnchor.position;
				AudioManager.Instance.FadeOutBGM(0.3f, "hs_bgm_stage");
			}, () => {
				NextStageDoor.Open(()=>{
					DialogueManager.Instance.PlayDialogueChain("STAGE2_OUTRO", () => {
						Player.Instance.RunCharactersOnPath(OutroCharacterPath, GameManager.Instance.ToNextScene);
					});
				});
			});
		}
	}
}
