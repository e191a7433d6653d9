/*
 * Runs stage 1. An intro walk, a door close and dialogue lead to the character grabbing a floating
 * staff, after which StaffGrabbed switches to first person and enables play. StartGameplaySegment
 * starts the gameplay state and spawns enemies in configured waves. Each wave may be preceded by a
 * dialogue chain, and each spawn waits its own delay. OnEnemyDead counts down the current wave and
 * advances to the next one. After the last wave it saves the clear and plays an outro that opens
 * the next-stage door and runs the characters out.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dalsatix {
	public class Stage1Runner : SingletonBehaviour<Stage1Runner> {
		[Serializable]
		public class EnemySpawn {
			public StatueSpawnPoint SpawnPoint;
			public float DelaySecs;
		}
		
		[Serializable]
		public class EnemyWave {
			public EnemySpawn[] spawns;
			public string DialogueChainKey;
			/// <summary>
			/// Enemies of this wave not yet killed; set to the spawn count when the wave starts.
			/// </summary>
			[HideInInspector] public int Remaining;
		}
		
		public StageEventTrigger StartTrigger;
		
		[SerializeField] private EnemyWave[] waves;
		
		public Transform IntroCameraAnchor, GameplayCameraAnchor, OutroCameraAnchor;
		public Transform IntroCharacterAnchor, IntroCharacterPath, OutroCharacterAnchor, OutroCharacterPath;
		public Transform FPTarsierAnchor;
		public Door EntranceDoor;
		public Door NextStageDoor;
		public FloatingStaff FloatingStaff;
		private EnemyWave currentWave;
		/// <summary>
		/// Index of the next wave to start, advanced as soon as a wave begins.
		/// </summary>
		private int waveIndex;
		
		public void StartStage() {
			CameraManager.Instance.transform.position = IntroCameraAnchor.position;
			Player.Instance.SnapCharactersToAnchor(IntroCharacterAnchor);
		}
		
		public void Intro() {
			Player.Instance.RunCharactersOnPath(IntroCharacterPath, () => {
				DialogueManager.Instance.PlayDialogueChain("STAGE1_INTRO1", () => {
					EntranceDoor.Close(() => {
						DialogueManager.Instance.PlayDialogueChain("STAGE1_INTRO2", 
							() => { Player.Instance.Character.SetGrabbing(true); });
					});
				});
			});
		}
		
		public void StaffGrabbed() {
			UIGameHUD.Instance.Blinker.Blink(() => {
				Destroy(this.FloatingStaff.gameObject);
				Player.Instance.Character.SetGrabbing(false);
				Player.Instance.ToFirstPerson(true, false);
				Player.Instance.SnapCharactersToAnchor(Player.Instance.RootTr);
				Player.Instance.SnapTarsierToAnchor(FPTarsierAnchor);
				CameraManager.Instance.transform.position = GameplayCameraAnchor.position;
			}, StartInteractable);
		}
		
		public void StartInteractable() {
			Player.Instance.Init();
			Player.Instance.SetInteractable(true);
			UIGameHUD.Instance.Health.Show();
			StartTrigger.Enable();
		}
		
		public void StartGameplaySegment() {
			AudioManager.Instance.FadeOutBGM(0.3f, "hs_bgm_enemy");
			GameManager.Instance.Play();
			nextWave();
		}
		
		/// <summary>
		/// With three waves, the last one starts with waveIndex at 3, so its final kill finds
		/// waveIndex equal to waves.Length and calls finish.
		/// </summary>
		public void OnEnemyDead(Enemy e) {
			if (!GameManager.Instance.IsUpdatable()) {
				return;
			}
			
			currentWave.Remaining -= 1;
			if (currentWave.Remaining <= 0) {
				if (waveIndex < waves.Length) {
					this.nextWave();
				} else {
					this.finish();
				}
			}
		}
		
		private void nextWave() {
			currentWave = waves[waveIndex];
			waveIndex += 1;
			currentWave.Remaining = currentWave.spawns.Length;
			if (String.IsNullOrEmpty(currentWave.DialogueChainKey)) {
				this.spawnCurrentWave();
			} else {
				DialogueManager.Instance.PlayDialogueChain(
					currentWave.DialogueChainKey, 
					this.spawnCurrentWave
				);
			}
		}
		
		private void spawnCurrentWave() {
			for (int i = 0, l = currentWave.spawns.Length; i < l; ++i) {
				StartCoroutine(spawnCoroutine(currentWave.spawns[i]));
			}
		}
		
		private IEnumerator spawnCoroutine(EnemySpawn spawn) {
			// Delays all count from the moment the wave spawns, not from the previous spawn. For
			// example, delays 0, 2, 2 put one enemy out at once and two together after two
			// seconds.
			yield return new WaitForSeconds(spawn.DelaySecs);
			spawn.SpawnPoint.Spawn(OnEnemyDead);
		}
		
		private void finish() {
			// Ignored when the game is not updatable, so no clear is saved then.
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
				DialogueManager.Instance.PlayDialogueChain("STAGE1_OUTRO1", () => {
					NextStageDoor.Open(()=>{
						DialogueManager.Instance.PlayDialogueChain("STAGE1_OUTRO2", () => {
							Player.Instance.RunCharactersOnPath(OutroCharacterPath, GameManager.Instance.ToNextScene);
						});
					});
				});
			});
		}
	}
}
