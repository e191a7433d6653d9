/*
 * Runs one stage scene from start to exit, and the serialized stage chooses the audio, the runner,
 * the next scene and the progress to save. Start attaches the HUD and hands to the camera, and
 * then a coroutine sets up audio, waits a few frames, calibrates the gyro, starts the stage runner
 * and opens the eyes. Update moves GameState from IntroWait to Intro and calls the runner's Intro;
 * Playing is reached only through Play, and GameOver is final. Every scene change goes through
 * LoadScene, which closes the eyes before loading.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Dalsatix
{
	public class GameManager : SingletonBehaviour<GameManager>
	{
		private const float INTRO_WAIT_DURATION_SECS = 1.0f;

		public enum Stage
		{
			Entrance	= 0,
			Stage1		= 1,
			Stage2		= 2,
			Stage3		= 3,
		}
		public enum State
		{
			IntroWait,
			Intro,
			Playing,
			GameOver,
		}

		/// <summary>
		/// Set per scene in the inspector, and every switch below keys on it; a value outside the
		/// four cases makes them do nothing.
		/// </summary>
		[SerializeField] private Stage stage;

		public State GameState { get; private set; }

		public bool Paused { get; private set; }


		/// <summary>
		/// Uses scaled time, so it stops growing while Pause has set timeScale to 0.
		/// </summary>
		private float introWaitSecs;


		public void Start()
		{
			CameraManager.Instance.Init();
			UIGameHUD.Instance.AttachTo(CameraManager.Instance.CamTr, CameraManager.Instance.Cam);
			Player.Instance.Hands.AttachTo(CameraManager.Instance.CamTr);

			StartCoroutine(startCoroutine());
		}

		private IEnumerator startCoroutine()
		{
			initializeAudio();
			// ジャイロ、カメラの初期化が完了するまで待つ
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			// Calibration waits for three end-of-frame yields, and the stage starts one frame
			// after it.
			CameraManager.Instance.CalibrateGyro();
			yield return new WaitForEndOfFrame();
			startStage();
			UIGameHUD.Instance.Blinker.OpenEyes(null);
		}

		private void initializeAudio()
		{
			// Entrance frees the stage and title music and plays only the ambience loop. Each
			// numbered stage frees the title and ambience clips, loads both the stage and enemy
			// BGM, and starts only the stage track.
			switch (stage) {
			case Stage.Entrance:
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_stage");
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_enemy");
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_title");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.Ambience, "hs_se_stage0_loop");
				AudioManager.Instance.PlayAmbience("hs_se_stage0_loop", 0);
				break;
			case Stage.Stage1:
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_title");
				AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_stage");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_enemy");
				AudioManager.Instance.PlayBGM("hs_bgm_stage", 0);
				break;
			case Stage.Stage2:
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_title");
				AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_stage");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_enemy");
				AudioManager.Instance.PlayBGM("hs_bgm_stage", 0);
				break;
			case Stage.Stage3:
				AudioManager.Instance.UnloadDynamicClip("hs_bgm_title");
				AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_stage");
				AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_enemy");
				AudioManager.Instance.PlayBGM("hs_bgm_stage", 0);
				break;
			}
		}

		private void startStage()
		{
			switch (stage) {
			case Stage.Entrance:
				EntranceRunner.Instance.StartStage();
				break;
			case Stage.Stage1:
				Stage1Runner.Instance.StartStage();
				break;
			case Stage.Stage2:
				Stage2Runner.Instance.StartStage();
				break;
			case Stage.Stage3:
				Stage3Runner.Instance.StartStage();
				break;
			}
		}

		private void stageIntro()
		{
			switch (stage) {
			case Stage.Entrance:
				EntranceRunner.Instance.Intro();
				break;
			case Stage.Stage1:
				Stage1Runner.Instance.Intro();
				break;
			case Stage.Stage2:
				Stage2Runner.Instance.Intro();
				break;
			case Stage.Stage3:
				Stage3Runner.Instance.Intro();
				break;
			}
		}

		/// <summary>
		/// The only place GameState becomes Playing, so IsUpdatable stays false until a caller
		/// invokes this after the intro.
		/// </summary>
		public void Play()
		{
			GameState = State.Playing;
		}

		public void StageClear(Action onComplete)
		{
			AudioManager.Instance.Play2DSE("hs_se_stageclear", 0);
			UIGameHUD.Instance.StageClear.Show(onComplete);
		}

		public void SaveClearedStage()
		{
			// Keeps the furthest stage: with Stage2 saved, clearing Stage1 compares 1 > 2 and
			// leaves Stage2 in place. A new game saves whatever stage was cleared.
			if (Persistence.IsNewGame() || stage > Persistence.ClearedStage) {
				Persistence.ClearedStage = stage;
			}
		}

		public void GameOver()
		{
			// Repeat calls return early, so RetryStage and the death screen are set only once.
			if (GameState.Equals(State.GameOver)) {
				return;
			}

			GameState = State.GameOver;
			Dalsatix.GameOver.RetryStage = stage;
			UIGameHUD.Instance.PlayerDead.Show();
		}

		public bool IsUpdatable()
		{
			return GameState.Equals(State.Playing) && !Paused;
		}

		public void Update()
		{
			// Escape quits to the title only while unpaused, and this check runs before the
			// GameOver return, so it still works after death; while paused, Escape resumes
			// instead, as handled below.
			if (!Paused && Input.GetKeyDown(KeyCode.Escape)) {
				ToTitleScene();
			}
			if (GameState.Equals(State.GameOver)) {
				return;
			}
			if (GameState.Equals(State.IntroWait)) {
				if (stage.Equals(Stage.Entrance)) {
					// タイトル画面の場合には赤いocrを見たらOK
					Ray ray = new Ray(CameraManager.Instance.CamTr.position, CameraManager.Instance.CamTr.forward);
					// The mask holds only the IntroTrigger layer, checked up to 1000 units along
					// the camera's gaze.
					int layerBitMask = 1 << LayerMask.NameToLayer("IntroTrigger");
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, 1000, layerBitMask)) {
						GameState = State.Intro;
						stageIntro();
					}
				} else {
					introWaitSecs += Time.deltaTime;
					if (introWaitSecs >= INTRO_WAIT_DURATION_SECS) {
						GameState = State.Intro;
						stageIntro();
					}
				}
			}

			// Skipped after GameOver because of the earlier return.
			if (Paused) {
				// Pause → Gameを終了して次の画面に戻る
				if (SwipeManager.Instance.SwipedLeft) {
					ToTitleScene();
				} else if (SwipeManager.Instance.SwipedRight || Input.GetKeyDown(KeyCode.Escape)) {
					Pause(false);
				}
			}
		}

		public void Pause(bool pause)
		{
			if (GameState.Equals(State.GameOver)) {
				return;
			}

			Paused = pause;
			if (Paused) {
				// Clears the player's selection so that no lock-on survives the pause; timeScale 0
				// then freezes everything driven by scaled deltaTime.
				Player.Instance.ClearSelection(false);
				UIGameHUD.Instance.Pause.Show();
				Time.timeScale = 0;
			} else {
				UIGameHUD.Instance.Pause.Hide();
				Time.timeScale = 1.0f;
			}
		}

		public void ToNextScene()
		{
			// BGM fades only when leaving the entrance and the last stage; between numbered stages
			// the music is not faded before the load.
			switch (stage) {
			case Stage.Entrance:
				AudioManager.Instance.FadeOutBGM(0.3f, null);
				LoadScene("Stage1Scene");
				break;
			case Stage.Stage1:
				LoadScene("Stage2Scene");
				break;
			case Stage.Stage2:
				LoadScene("Stage3Scene");
				break;
			case Stage.Stage3:
				AudioManager.Instance.FadeOutBGM(0.3f, null);
				LoadScene("EndingScene");
				break;
			}
		}

		public void ToGameOverScene()
		{
			AudioManager.Instance.FadeOutBGM(0.3f, null);
			LoadScene("GameOverScene");
		}

		public void ToTitleScene()
		{
			AudioManager.Instance.FadeOutBGM(0.3f, null);
			LoadScene("TitleScene");
		}

		public void LoadScene(string sceneName)
		{
			// timeScale is global and survives a scene load, so it is reset to 1 just before
			// loading in case a pause left it at 0.
			UIGameHUD.Instance.Blinker.CloseEyes(()=>{
				// スキップモード用にならすの止める
				Time.timeScale = 1;
				Application.LoadLevel(sceneName);
			});
		}

		public void OnApplicationPause(bool paused)
		{
			// スキップモードになった時の処理
			if (Persistence.CameraType.Equals(CameraManager.CameraType.Stereo) && paused) {
				// In stereo camera mode, sending the app to the background drops straight to the
				// title with no blink or fade.
				AudioManager.Instance.StopBGM();
				Application.LoadLevel("TitleScene");
				return;
			}

			if (GameState.Equals(State.GameOver)) {
				return;
			}

			// ポーズになった時の処理
			if (paused && !Paused) {
				Pause(true);
			}
		}
	}
}
