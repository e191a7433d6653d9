/*
 * Owns the camera rig of a scene: its own transform is the rig that the stage runners move, and
 * Init builds a "Head" child under it that the gyro turns. In Mono the head holds one camera; in
 * Stereo it holds a "LeftEye" and "RightEye" pair, each drawing one half of the screen. Update
 * turns the head by the gyro attitude relative to the calibration that CalibrateGyro sets, so
 * the heading at calibration becomes straight ahead. It is a scene object and is not kept across
 * scene loads.
 */
using UnityEngine;

namespace Dalsatix
{
	public class CameraManager : SingletonBehaviour<CameraManager>
	{
		private const float EYE_OFFSET_X = 0.032f;

		public enum CameraType
		{
			Mono,
			Stereo,
		}

		/// <summary>
		/// The head; null until Init.
		/// </summary>
		public Transform CamTr { get; private set; }

		/// <summary>
		/// The mono camera, or the left eye in Stereo.
		/// </summary>
		public Camera Cam { get; private set; }

		/// <summary>
		/// A turn about world up that cancels the gyro heading taken by CalibrateGyro.
		/// </summary>
		private Quaternion calibration = Quaternion.identity;


		public void Init()
		{
			Input.gyro.enabled = true;

			GameObject head = new GameObject("Head");
			CamTr = head.transform;
			CamTr.SetParent(transform, false);
			CamTr.localPosition = Vector3.zero;
			CamTr.localRotation = Quaternion.identity;

			if (Persistence.CameraType.Equals(CameraType.Stereo)) {
				Cam = addEye("LeftEye", -EYE_OFFSET_X, new Rect(0, 0, 0.5f, 1));
				addEye("RightEye", EYE_OFFSET_X, new Rect(0.5f, 0, 0.5f, 1));
			} else {
				Cam = head.AddComponent<Camera>();
			}
		}

		private Camera addEye(string name, float offsetX, Rect rect)
		{
			GameObject eye = new GameObject(name);
			eye.transform.SetParent(CamTr, false);
			eye.transform.localPosition = new Vector3(offsetX, 0, 0);
			eye.transform.localRotation = Quaternion.identity;
			Camera cam = eye.AddComponent<Camera>();
			cam.rect = rect;
			return cam;
		}

		public void Update()
		{
			if (CamTr == null) {
				return;
			}
			CamTr.localRotation = calibration * gyroRotation();
		}

		public void CalibrateGyro()
		{
			calibration = Quaternion.Euler(0, -gyroRotation().eulerAngles.y, 0);
		}

		/// <summary>
		/// The gyro attitude, given in the device's right-handed axes, turned into the engine's
		/// left-handed axes and a quarter turn about x, so a phone held up before the eyes looks
		/// level and ahead.
		/// </summary>
		private static Quaternion gyroRotation()
		{
			Quaternion q = Input.gyro.attitude;
			return Quaternion.Euler(90, 0, 0) * new Quaternion(q.x, q.y, -q.z, -q.w);
		}
	}
}
