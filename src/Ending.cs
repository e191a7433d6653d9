/*
 * Runs the ending cutscene as a chain of callbacks. Setup places the character and tarsier on the
 * giant's hands and starts the intro walk. Three frames later the gyro is calibrated and the eyes
 * open. When the walk ends, a blink switches to a first-person view from the hand. ENDING_2 leads
 * to a blink back to the outro view, then ENDING_3, the outro walk and the fin screen. Update pins
 * both riders to the hand anchors every frame.
 */
using UnityEngine;
using System.Collections;

namespace Dalsatix {
	public class Ending : SingletonBehaviour<Ending> {
		[SerializeField]
		MainCharacter character;

		[SerializeField]
		Tarsier tarsier;

		[SerializeField]
		EndingBoss boss;

		[SerializeField]
		Transform introWalkCameraAnchor;

		[SerializeField]
		Transform outroWalkCameraAnchor;

		[SerializeField]
		Transform introWalkAnchor;

		[SerializeField]
		Transform introWalkPath;

		[SerializeField]
		Transform outroWalkAnchor;

		[SerializeField]
		Transform outroWalkPath;

		public void Start() {
			CameraManager.Instance.Init();
			UIEnding.Instance.AttachTo(CameraManager.Instance.CamTr, CameraManager.Instance.Cam);

			StartCoroutine(startCoroutine());
		}

		IEnumerator startCoroutine() {
			// Stage clips are unloaded before the title music is loaded and played.
			initializeAudio();

			character.SnapToAnchor(boss.CharacterHandAnchor);
			tarsier.SnapToAnchor(boss.TarsierHandAnchor);

			boss.SnapToAnchor(introWalkAnchor);
			CameraManager.Instance.transform.position = introWalkCameraAnchor.position;

			// This walk runs alongside the eye-opening and ENDING_1; the next step starts only
			// when the giant reaches its last anchor.
			boss.Run(introWalkPath, firstPersonIdle);

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			//자이로 calibration
			CameraManager.Instance.CalibrateGyro();
			yield return new WaitForEndOfFrame();

			// The ENDING_1 dialogue this leads to has no callback, so it does not advance the
			// sequence.
			UIEnding.Instance.Blinker.OpenEyes(introWalk);
		}

		void initializeAudio() {
			AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_stage");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_enemy");

			AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_title");
			AudioManager.Instance.PlayBGM("hs_bgm_title");
		}

		void introWalk() {
			StartCoroutine(introWalkCoroutine());
		}

		IEnumerator introWalkCoroutine() {
			yield return new WaitForSeconds(2);
			DialogueManager.Instance.PlayDialogueChain("ENDING_1", null);
		}

		void firstPersonIdle() {
			UIEnding.Instance.Blinker.Blink(() => {
				// This runs while the eyes are shut: the character is hidden, the tarsier starts
				// looking at the camera, and the camera moves 1.7 units above the character's hand
				// anchor.
				character.Hide();

				tarsier.SetLookAtTarget(CameraManager.Instance.CamTr);
				tarsier.SetLookingAt(true);
				CameraManager.Instance.transform.position = boss.CharacterHandAnchor.position + Vector3.up * 1.7f;
			}, firstPersonIdleHackSequence);
		}

		void firstPersonIdleHackSequence() {
			StartCoroutine(firstPersonIdleCoroutine());
		}

		IEnumerator firstPersonIdleCoroutine() {
			yield return new WaitForSeconds(5);
			DialogueManager.Instance.PlayDialogueChain("ENDING_2", outro);
		}

		void outro() {
			UIEnding.Instance.Blinker.Blink(() => {
				character.Show();
				tarsier.SetLookingAt(false);
				// Only the giant is moved here; Update carries the riders to its new hand
				// positions.
				boss.SnapToAnchor(outroWalkAnchor);
				CameraManager.Instance.transform.position = outroWalkCameraAnchor.position;
			}, () => {
				DialogueManager.Instance.PlayDialogueChain("ENDING_3", outroStartWalk);
			});
		}

		void outroStartWalk() {
			// The fin screen appears 3 seconds after the walk starts, whether or not the walk has
			// finished.
			boss.Run(outroWalkPath, null);
			StartCoroutine(outroWalkCoroutine());
		}

		IEnumerator outroWalkCoroutine() {
			yield return new WaitForSeconds(3);
			fin();
		}

		void fin() {
			UIEnding.Instance.Fin.Show();
		}

		public void Update() {
			updateCharacterPositions();
		}

		/// <summary>
		/// This runs every frame, so anything else that moves the character or tarsier is
		/// overwritten.
		/// </summary>
		void updateCharacterPositions() {
			character.RootTr.position = boss.CharacterHandAnchor.position;
			character.RootTr.rotation = boss.CharacterHandAnchor.rotation;

			tarsier.RootTr.position = boss.TarsierHandAnchor.position;
			tarsier.RootTr.rotation = boss.TarsierHandAnchor.rotation;
		}

		public void ToTitleScene() {
			LoadScene("TitleScene");
		}

		public void LoadScene(string sceneName) {
			// The music and the screen fade out together, and the scene changes when the screen
			// fade finishes.
			AudioManager.Instance.FadeOutBGM(0.5f, null);

			UIEnding.Instance.ScreenFader.FadeOut(1f, () => {
				Application.LoadLevel(sceneName);
			});
		}

		//forced break when pause main thread
		public void OnApplicationPause(bool paused) {
			// Only the Stereo camera type reacts to a pause; resuming is ignored.
			if (Persistence.CameraType.Equals(CameraManager.CameraType.Stereo) && paused) {
				//forced break when pause main thread
				AudioManager.Instance.StopBGM();
				Application.LoadLevel("TitleScene");
				return;
			}
		}
	}
}
