/*
 * Runs the stage picker. On wake it selects the entrance toggle and hides the stage toggles that
 * saved progress has not unlocked. Each toggle handler plays a sound and stores its stage in
 * Countdown.NextStage. Escape triggers UITitle's back action.
 */
namespace Dalsatix {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	
	public class UIStageSelectToggle : MonoBehaviour {
		[SerializeField]
		private Toggle entranceToggle;

		[SerializeField]
		private Toggle stage1Toggle;

		[SerializeField]
		private Toggle stage2Toggle;
		
		[SerializeField]
		private Toggle stage3Toggle;
		
		public void Awake() {
			// The entrance toggle starts on, so NextStage is set to Entrance to match it before
			// anything is chosen.
			entranceToggle.isOn = true;
			Countdown.NextStage = GameManager.Stage.Entrance;
			
			if ( Persistence.IsNewGame() ) {
				stage1Toggle.gameObject.SetActive(false);
				stage2Toggle.gameObject.SetActive(false);
				stage3Toggle.gameObject.SetActive(false);
			} else {
				// Clearing Entrance leaves only Stage1 unlocked, and clearing Stage1 unlocks
				// Stage1 and Stage2. Any other cleared stage falls to the default case and shows
				// every toggle.
				switch ( Persistence.ClearedStage ) {
					case GameManager.Stage.Entrance:
						stage2Toggle.gameObject.SetActive(false);
						stage3Toggle.gameObject.SetActive(false);
						break;
					case GameManager.Stage.Stage1:
						stage3Toggle.gameObject.SetActive(false);
						break;
					default: {
						break;
					}
				}
			}
		}

		public void Update() {
			if ( Input.GetKeyDown(KeyCode.Escape) ) {
				UITitle.Instance.ButtonStageSelectBack();
			}
		}

		public void ToggleEntrance(bool val) {
			// A toggle turning off calls this with false, which is ignored. NextStage therefore
			// follows the last toggle switched on.
			if ( val ) {
				AudioManager.Instance.Play2DSE("hs_se_target");
				Countdown.NextStage = GameManager.Stage.Entrance;
			}
		}
		
		public void ToggleStage1(bool val) {
			if ( val ) {
				AudioManager.Instance.Play2DSE("hs_se_target");
				Countdown.NextStage = GameManager.Stage.Stage1;
			}
		}

		public void ToggleStage2(bool val) {
			if ( val ) {
				AudioManager.Instance.Play2DSE("hs_se_target");
				Countdown.NextStage = GameManager.Stage.Stage2;
			}
		}
		
		public void ToggleStage3(bool val) {
			if ( val ) {
				AudioManager.Instance.Play2DSE("hs_se_target");
				Countdown.NextStage = GameManager.Stage.Stage3;
			}
		}
	}
}
