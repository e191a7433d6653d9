/*
 * A target that, when activated, fires the UnityEvent assigned in the inspector and then marks
 * itself Finished, so listeners run while the state is still Activating. Awake copies
 * TargetTransform's pose once rather than following it, and the optional effect plays only while
 * the trigger is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Dalsatix
{
	public class StageEventTrigger : InteractableObject
	{
		public GameObject EffectPrefab;
		public Transform TargetTransform;
		public UnityEvent Callback;

		private EffectComponent ef;

		public void Awake()
		{
			// トリガーの位置をコントロール
			if (TargetTransform != null) {
				transform.position = TargetTransform.position;
				transform.rotation = TargetTransform.rotation;
			}

			if (EffectPrefab) {
				ef = EffectManager.Instance.CreateEffect(EffectPrefab, transform, false);
			}
		}

		protected override void enable()
		{
			if (ef) {
				ef.PlayEffect();
			}
		}

		protected override void disable()
		{
			if (ef) {
				ef.StopEffect();
			}
		}

		protected override void activate()
		{
			Callback.Invoke();
			ObjectState = InteractableObject.State.Finished;
			if (ef) {
				ef.StopEffect();
			}
		}
	}
}
