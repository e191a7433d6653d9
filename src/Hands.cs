/*
 * First-person hands holding the staff, parented to the camera through AttachTo. Aiming is an
 * animator bool, and attacking fires a trigger that also clears aiming. Show and Hide switch the
 * hands and the staff together, and Showing reports only the hands' own active flag.
 */
using UnityEngine;

namespace Dalsatix
{
	public class Hands : MonoBehaviour
	{
		public bool Showing
		{
			get { return gameObject.activeSelf; }
		}

		public Staff Staff;

		private Transform rootTr;
		private Animator animator;

		private readonly int HASH_PARAM_AIMING = Animator.StringToHash("Aiming");
		private readonly int HASH_PARAM_ATTACK_TRIGGER = Animator.StringToHash("AttackTrigger");

		public void Awake()
		{
			rootTr = transform;
			animator = GetComponent<Animator>();
		}

		public void AttachTo(Transform camTr)
		{
			Utils.AttachChild(rootTr, camTr);
		}

		public void SetAimingAnim(bool aiming)
		{
			animator.SetBool(HASH_PARAM_AIMING, aiming);
		}

		public void AttackAnim()
		{
			animator.SetTrigger(HASH_PARAM_ATTACK_TRIGGER);
			SetAimingAnim(false);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			Staff.Show();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			Staff.Hide();
		}
	}
}
