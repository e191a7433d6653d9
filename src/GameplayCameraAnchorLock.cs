/*
 * Once on start, places this object 1.7 units above the Player's root position.
 */
using UnityEngine;

namespace Dalsatix {
	public class GameplayCameraAnchorLock : MonoBehaviour {
		const float HEIGHT_OFFSET = 1.7f;

		public void Start() {
			transform.position = Player.Instance.RootTr.position + Vector3.up * HEIGHT_OFFSET;
		}
	}
}
