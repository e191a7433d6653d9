/*
 * Runs the title scene: Awake caps the frame rate at 60, and Start initialises the title UI and
 * starts a coroutine. That coroutine unloads three dynamic clips, loads and plays the title music,
 * waits three end-of-frame yields, then fades the screen in with the logo's Play passed as the
 * fade callback. LoadScene fades the music out over 0.3 s and the screen out over 0.5 s, loading
 * the scene in the fade callback.
 */
using UnityEngine;
using System.Collections;

namespace Dalsatix {
	public class Title : SingletonBehaviour<Title> {
		public void Awake () {
			Application.targetFrameRate = 60;
		}

		public void Start () {
			UITitle.Instance.Init();
			StartCoroutine(startCoroutine());
		}

		private IEnumerator startCoroutine () {
			initializeAudio();

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			UITitle.Instance.ScreenFader.FadeIn(1.0f, UITitle.Instance.TitleLogo.Play);
		}

		private void initializeAudio () {
			AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_stage");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_enemy");
			AudioManager.Instance.LoadDynamicClip(AudioManager.DynamicClipType.BGM, "hs_bgm_title");
			AudioManager.Instance.PlayBGM("hs_bgm_title", 0.0f);
		}

		public void SetCameraType (CameraManager.CameraType cameraType) {
			Persistence.CameraType = cameraType;
		}

		public void LoadScene (string sceneName) {
			AudioManager.Instance.FadeOutBGM(0.3f);
			UITitle.Instance.ScreenFader.FadeOut(0.5f, () => {
				Application.LoadLevel(sceneName);
			});
		}
	}
}
