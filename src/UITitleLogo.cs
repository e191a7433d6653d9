/*
 * Hides the start prompt on wake and fires the animator's PlayTrigger when Play is called. It
 * shows the prompt again once EnableTapToStart runs, and quits the application on Escape.
 */
namespace Dalsatix {
	using UnityEngine;
	using UnityEngine.UI;

	public class UITitleLogo : MonoBehaviour {
		[SerializeField]
		private GameObject tapToStart;
		
		[SerializeField]
		private Animator animator;
			
		private readonly int HASH_PARAM_PLAY_TRIGGER = Animator.StringToHash("PlayTrigger");
		
		public void Awake() {
			tapToStart.SetActive(false);
		}
		
		public void Play() {
			animator.SetTrigger(HASH_PARAM_PLAY_TRIGGER);
		}

		public void EnableTapToStart() {
			tapToStart.SetActive(true);
		}
		
		public void Update() {
			if ( Input.GetKeyDown(KeyCode.Escape) ) {
				Application.Quit();
			}
		}
	}
}
