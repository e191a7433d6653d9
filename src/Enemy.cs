/*
 * Base class for enemies. Awake caches the transform, the child named "View" and the Animator,
 * then lets the subclass hook up its Animator state behaviours. Destroy hides the view, notifies
 * the onDead callback given to Init and destroys the GameObject.
 */
using System;
using UnityEngine;

namespace Dalsatix
{
    public abstract class Enemy : MonoBehaviour
    {
        protected Transform rootTr;
        protected GameObject view;
        protected Animator animator;
        protected Action<Enemy> onDead;

        public virtual void Awake()
        {
            rootTr = this.transform;
            view = Utils.FindChild(rootTr, "View").gameObject;
            animator = this.GetComponent<Animator>();
            registerToAnimatorBehaviours();
        }

        protected abstract void registerToAnimatorBehaviours();

        public abstract void Init(Action<Enemy> onDead);

        public abstract void Hit();

        public virtual void AnimationEvent(string eventName)
        {
        }

        public void Destroy()
        {
            view.SetActive(false);
            onDead?.Invoke(this);
            // Because it takes an argument, this call resolves to UnityEngine.Object.Destroy, not
            // the parameterless Destroy above.
            Destroy(gameObject);
        }
    }
}
