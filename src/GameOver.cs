/*
 * Runs the game-over scene, where the player chooses retry or title by holding the camera reticle
 * on a target. Start sets up the camera and UI, then a coroutine unloads stage audio, calibrates
 * the gyro and opens the eyes. The triggers and reticle are turned on only after that. Update
 * raycasts each frame, times the lock-on and activates the object when the timer reaches its
 * duration. Retry and ToTitleScene disable both triggers, open a door and load the chosen scene
 * after the eyes close.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dalsatix {
	public class GameOver : MonoBehaviour {
		/// <summary>
		/// Static, so it keeps its value across scene loads; Retry loads the scene named by this
		/// value followed by "Scene".
		/// </summary>
		public static GameManager.Stage RetryStage;

		public StageEventTrigger RetryTrigger;
		public StageEventTrigger TitleTrigger;
		public Door RetryDoor, TitleDoor;
		
		private InteractableObject selectedObject;
		private float objectLockOnSecs = 0;
		private bool interactable;
		
		public void Start() {
			CameraManager.Instance.Init();
			UIGameOver.Instance.AttachTo(CameraManager.Instance.CamTr, CameraManager.Instance.Cam);
			StartCoroutine(startCoroutine());
		}
	
		private IEnumerator startCoroutine() {
			this.initializeAudio();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			CameraManager.Instance.CalibrateGyro();
			
			yield return new WaitForEndOfFrame();
			
			// Triggers and reticle are enabled only in the OpenEyes callback, so no selection can
			// start before the eyes have opened.
			UIGameOver.Instance.Blinker.OpenEyes(() => {
				RetryTrigger.Enable();
				TitleTrigger.Enable();
				SetInteractable(true);
			});
		}
		
		private void initializeAudio() {
			AudioManager.Instance.UnloadDynamicClip("hs_se_stage0_loop");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_title");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_stage");
			AudioManager.Instance.UnloadDynamicClip("hs_bgm_enemy");
		}
	
		public void Update() {		
			if (interactable && UIGameOver.Instance.Reticle.IsShowing) {
				RefreshObjectSelection();
			}
			
			// Lock-on time builds up only while the reticle reports locked on. For example, with
			// LockOnDurationSecs of 1.5 at 60 frames per second, activation comes after about 90
			// frames.
			if (selectedObject) {
				if (!selectedObject.IsSelectable()) {
					ClearSelection();
					return;
				}
				
				if (UIGameOver.Instance.Reticle.IsLockedOn) {
					objectLockOnSecs += Time.deltaTime;
					if (objectLockOnSecs >= selectedObject.LockOnDurationSecs) {
						AudioManager.Instance.Play2DSE("hs_se_target");	
						UIGameOver.Instance.Reticle.Confirm();
						selectedObject.Activate();
						ClearSelection();
					}
				}
			}
		}
		
		public void RefreshObjectSelection() {
			Ray ray = new Ray(CameraManager.Instance.CamTr.position, CameraManager.Instance.CamTr.forward);
			// BlockReticle is in the mask so a blocking collider in front of a target is hit first
			// and clears the selection.
			int layerBitMask = 1 << LayerMask.NameToLayer("InteractableObject") | 1 << LayerMask.NameToLayer("BlockReticle");
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 1000f, layerBitMask)) {
				GameObject obj = hitInfo.collider.gameObject;
				if (obj.layer == LayerMask.NameToLayer("BlockReticle")) {
					ClearSelection();
					return;
				}
				
				InteractableObject io = obj.GetComponent<InteractableObject>();
				// Skipping the object already selected keeps its timer from being reset every
				// frame.
				if (io.IsSelectable() && !io.Equals(selectedObject)) {
					SelectObject(io);
				}
			} else {
				ClearSelection();
			}
		}
		
		public void SelectObject(InteractableObject interactableObject) {
			UIGameOver.Instance.Reticle.LockOn(interactableObject.LockOnDurationSecs);
			this.selectedObject = interactableObject;
			this.selectedObject.LockOn();
			this.objectLockOnSecs = 0;
		}
		
		public void ClearSelection() {
			if (!interactable || !selectedObject) {
				return;
			}
			
			UIGameOver.Instance.Reticle.LockOff();
			selectedObject.LockOff();
			selectedObject = null;
			objectLockOnSecs = 0f;
		}
		
		public void SetInteractable(bool interactable) {
			if (this.interactable == interactable) {
				return;
			}
			
			if (interactable) {
				UIGameOver.Instance.Reticle.Show();
			} else {
				UIGameOver.Instance.Reticle.Hide();
			}
			
			this.interactable = interactable;
		}
		
		public void Retry() {
			// Both triggers are disabled and input is turned off before the door opens, so no
			// second choice can start a competing load.
			RetryTrigger.Disable();
			TitleTrigger.Disable();
			this.SetInteractable(false);
			RetryDoor.Open(()=>{
				this.LoadScene(GameOver.RetryStage.ToString() + "Scene");			
			});
		}
		
		public void ToTitleScene() {
			RetryTrigger.Disable();
			TitleTrigger.Disable();
			this.SetInteractable(false);
			TitleDoor.Open(()=>{
				this.LoadScene("TitleScene");
			});
		}
		
		public void LoadScene(string sceneName) {
			AudioManager.Instance.FadeOutBGM(0.3f);
			UIGameOver.Instance.Blinker.CloseEyes(() => {
				Application.LoadLevel(sceneName);
			});
		}

		public void OnApplicationPause(bool paused) {
			if ((Persistence.CameraType.Equals(CameraManager.CameraType.Stereo)) && (paused)) {
				AudioManager.Instance.StopBGM();
				Application.LoadLevel("TitleScene");
			}
		}
	}
}
