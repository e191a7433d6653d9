/*
 * Spins the StaffPivot child about world up at 90 degrees per second, so it makes one full turn
 * every four seconds.
 */
using UnityEngine;

namespace Dalsatix
{
	public class FloatingStaff : MonoBehaviour
	{
		private Transform staffTr;

		public void Awake()
		{
			staffTr = Utils.FindChild(transform, "StaffPivot");
		}

		public void Update()
		{
			staffTr.Rotate(Vector3.up, Time.deltaTime * 90.0f, Space.World);
		}
	}
}
