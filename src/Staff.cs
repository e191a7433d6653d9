/*
 * Drives the staff's gem glow, its damage animation and a flash at its head. Glow and Dim fade the
 * gem material's _SwitchGemColor toward 1 or 0 over 0.2 s, stopping any fade in progress first,
 * and do nothing while the staff is inactive, since an inactive object cannot start coroutines.
 * Damage fires the damage trigger and passes health as a float parameter.
 */
using UnityEngine;
using System.Collections;

namespace Dalsatix
{
	public class Staff : MonoBehaviour
	{
		private const float GLOW_TRANSITION_SECS = 0.2f; 

		[SerializeField] private GameObject gemObj;
		private Transform rootTr;
		private Animator animator;
		private Transform gemHeadTr;
		private Material gemMat;

		private readonly int HASH_PARAM_DAMAGE_TRIGGER = Animator.StringToHash("DamageTrigger");
		private readonly int HASH_PARAM_HEALTH = Animator.StringToHash("Health");

		public void Awake()
		{
			rootTr = transform;
			gemHeadTr = Utils.FindChild(rootTr, "GemHead");
			gemMat = gemObj.GetComponent<Renderer>().material;
			animator = GetComponent<Animator>();
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Glow()
		{
			if (!gameObject.activeSelf) {
				return;
			}
			// Starting and stopping by name lets a new call cancel the old fade. The new fade
			// starts from the current value, so a Dim at 0.5 fades from 0.5 to 0 over the full 0.2
			// s.
			StopCoroutine("gemCoroutine");
			StartCoroutine("gemCoroutine", true);
		}

		public void Dim()
		{
			if (!gameObject.activeSelf) {
				return;
			}
			StopCoroutine("gemCoroutine");
			StartCoroutine("gemCoroutine", false);
		}

		private IEnumerator gemCoroutine(bool glow)
		{
			float cFrom = gemMat.GetFloat("_SwitchGemColor");
			float cTo = (glow ? 1 : 0);

			float t = 0;
			while (t < 1.0f) {
				t += Time.deltaTime / GLOW_TRANSITION_SECS;
				float c = Mathf.Lerp(cFrom, cTo, t);
				gemMat.SetFloat("_SwitchGemColor", c);
				yield return null;
			}
		}

		public void Damage(int health)
		{
			animator.SetTrigger(HASH_PARAM_DAMAGE_TRIGGER);
			animator.SetFloat(HASH_PARAM_HEALTH, health);
		}

		public void Flash()
		{
			EffectManager.Instance.PlayEffect("EF_Staff_Light", gemHeadTr, true);
		}
	}
}
