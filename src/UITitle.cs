/*
 * Drives the title menu layers. Init snaps the fader out and shows the Mono or Stereo marker for
 * the saved camera type. Each button plays a sound effect and swaps which layer objects are
 * active; the logo and license swaps happen inside a FadeJump callback. The Mono and Stereo
 * buttons save the choice through Title and flip the markers, and ButtonStart hands scene loading
 * to Title.LoadScene.
 */
using UnityEngine;

namespace Dalsatix {
	public class UITitle : SingletonBehaviour<UITitle> {
		public GameObject LogoLayer;
		public UITitleLogo TitleLogo;
		public GameObject MainMenuLayer;
		public GameObject StageSelectLayer;
		public GameObject ModeSelectLayer;
		public GameObject LicenseLayer;
		public GameObject Mono;
		public GameObject Stereo;
		public UIScreenFader ScreenFader;

		public void Init () {
			ScreenFader.SnapOut();

			// Only Mono and Stereo are handled; any other stored value leaves both markers as they
			// are.
			switch (Persistence.CameraType) {
				case CameraManager.CameraType.Mono:
					Stereo.gameObject.SetActive(false);
					Mono.gameObject.SetActive(true);
					break;

				case CameraManager.CameraType.Stereo:
					Mono.gameObject.SetActive(false);
					Stereo.gameObject.SetActive(true);
					break;
			}
		}

// Called from being tapped on the logo

		public void TapToStart () {
			AudioManager.Instance.Play2DSE("hs_se_titlestart");
			ScreenFader.FadeJump(0.5f, () => {
				LogoLayer.SetActive(false);
				MainMenuLayer.SetActive(true);
			});
		}

		public void ButtonMono () {
			AudioManager.Instance.Play2DSE("hs_se_target");
			// Saved through Persistence, so the next Init shows this choice.
			Title.Instance.SetCameraType(CameraManager.CameraType.Mono);
			Mono.gameObject.SetActive(true);
			Stereo.gameObject.SetActive(false);
		}

		public void ButtonStereo () {
			AudioManager.Instance.Play2DSE("hs_se_target");
			Title.Instance.SetCameraType(CameraManager.CameraType.Stereo);
			Mono.gameObject.SetActive(false);
			Stereo.gameObject.SetActive(true);
		}

// 
// Callbacks from 3D buttons
//

		public void ButtonStageSelect () {
			AudioManager.Instance.Play2DSE("hs_se_target");
			ModeSelectLayer.SetActive(false);
			StageSelectLayer.SetActive(true);
		}

		public void ButtonStageSelectBack () {
			AudioManager.Instance.Play2DSE("hs_se_target");
			StageSelectLayer.SetActive(false);
			ModeSelectLayer.SetActive(true);
		}

		public void ButtonStart () {
			AudioManager.Instance.Play2DSE("hs_se_titlestart");
			// Title fades the music and the screen out before loading CountdownScene.
			Title.Instance.LoadScene("CountdownScene");
		}

		public void ButtonLicense () {
			AudioManager.Instance.Play2DSE("hs_se_target");

			ScreenFader.FadeJump(0.2f, () => {
				ModeSelectLayer.SetActive(false);
				LicenseLayer.SetActive(true);
			});
		}

		public void ButtonLicenseBack () {
			AudioManager.Instance.Play2DSE("hs_se_target");

			ScreenFader.FadeJump(0.2f, () => {
				LicenseLayer.SetActive(false);
				ModeSelectLayer.SetActive(true);
			});
		}
	}
}
