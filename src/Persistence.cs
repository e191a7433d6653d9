/*
 * Keeps the chosen camera type and the cleared stage in PlayerPrefs as integers. Each getter falls
 * back to a default (Mono, Entrance) when its key was never written, and each setter calls
 * PlayerPrefs.Save right away.
 */
using UnityEngine;

namespace Dalsatix {
	public class Persistence {
		public const string KEY_CAMERA_TYPE = "cameraType";
		public const string KEY_CLEARED_STAGE = "clearedStage";

		public static CameraManager.CameraType CameraType {
			get {
				if (PlayerPrefs.HasKey(KEY_CAMERA_TYPE)) {
					return (CameraManager.CameraType) PlayerPrefs.GetInt(KEY_CAMERA_TYPE);
				}
				return CameraManager.CameraType.Mono;
			}
			set {
				PlayerPrefs.SetInt(KEY_CAMERA_TYPE, (int) value);
				PlayerPrefs.Save();
			}
		}

		public static GameManager.Stage ClearedStage {
			get {
				if (PlayerPrefs.HasKey(KEY_CLEARED_STAGE)) {
					return (GameManager.Stage) PlayerPrefs.GetInt(KEY_CLEARED_STAGE);
				}
				return GameManager.Stage.Entrance;
			}
			set {
				PlayerPrefs.SetInt(KEY_CLEARED_STAGE, (int) value);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// True until ClearedStage is first assigned, even though the getter already reports
		/// Entrance before then.
		/// </summary>
		public static bool IsNewGame() {
			return !PlayerPrefs.HasKey(KEY_CLEARED_STAGE);
		}
	}
}
