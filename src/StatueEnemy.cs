/*
 * Drives a statue enemy that runs along a chain of path nodes, then closes in on the player and
 * plays an attack. SetPathNodes must precede Init, which reads the first node. Movement is
 * switched by SetMoving, which StatueRunBehaviour calls on entering and leaving the run animation
 * state. The attack's hit arrives through AnimationEvent, and death runs through DieAnim,
 * StatueDieBehaviour and DieFinished, which fades the statue out and then destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Dalsatix
{
    public class StatueEnemy : Enemy
    {
        public float MovementSpeed;

        [HideInInspector] private bool isMoving;
        private Transform[] pathNodes;
        private StatueEnemyTarget target;
        private EnemyFadeHelper fadeHelper;

        [SerializeField] private AudioSource audioSourceFootsteps;
        [SerializeField] private AudioSource audioSourceDeath;

        private readonly int HASH_PARAM_RUNNING = Animator.StringToHash("Running");
        private readonly int HASH_PARAM_ATTACK_TRIGGER = Animator.StringToHash("AttackTrigger");
        private readonly int HASH_PARAM_DAMAGE_TRIGGER = Animator.StringToHash("DamageTrigger");
        private readonly int HASH_PARAM_DIE_TRIGGER = Animator.StringToHash("DieTrigger");

        /// <summary>
        /// Index into pathNodes of the node currently being walked to; starts at 0.
        /// </summary>
        private int nextNodeIndex;
        /// <summary>
        /// Set once the last node is reached, marking the final leg toward the player.
        /// </summary>
        private bool closingIn;
        private Vector3 destinationPosition;
        private bool attackedForWarning;
        private bool dead;

        public override void Awake()
        {
            base.Awake();
            target = Utils.FindChild(rootTr, "Target").GetComponent<StatueEnemyTarget>();
            target.RegisterEnemy(this);
            fadeHelper = GetComponent<EnemyFadeHelper>();
        }

        public override void Init(Action<Enemy> onDead)
        {
            this.onDead = onDead;
            // Fails if pathNodes is unset or empty, so SetPathNodes must be called first with at
            // least one node.
            destinationPosition = pathNodes[nextNodeIndex].position;
            SetRunningAnim(true);
            target.Enable();
            UIGameHUD.Instance.EnemyPositionIndicator.Register(rootTr, shouldShowPositionIndicator);
        }

        protected override void registerToAnimatorBehaviours()
        {
            EnemyStateMachineBehaviour<StatueEnemy>[] behaviours = animator.GetBehaviours<EnemyStateMachineBehaviour<StatueEnemy>>();
            for (int i = 0, imax = behaviours.Length; i < imax; i++) behaviours[i].RegisterEnemy(this);
        }

        private bool shouldShowPositionIndicator()
        {
            // Shown only before the strike, while alive, within 10 units of the player, and off
            // screen.
            if (attackedForWarning) return false;
            if (dead) return false;
            float dist = (Player.Instance.RootTr.position - rootTr.position).magnitude;
            if (dist > 10f) return false;
            Vector3 camViewportP = CameraManager.Instance.Cam.WorldToViewportPoint(rootTr.position);
            if (camViewportP.x >= 0f && camViewportP.x <= 1f && camViewportP.y >= 0f && camViewportP.y <= 1f && camViewportP.z >= 0f) return false;
            return true;
        }

        public void SetPathNodes(Transform[] pathNodes)
        {
            this.pathNodes = pathNodes;
        }

        public void Update()
        {
            if (GameManager.Instance.Paused) { return; }

            if (isMoving)
            {
                bool byPassed = moveTowardDestination();
                if (byPassed)
                {
                    // Advance through the nodes in array order; after the last node, switch once
                    // to the close-in leg.
                    if (nextNodeIndex < pathNodes.Length - 1)
                    {
                        destinationPosition = pathNodes[++nextNodeIndex].position;
                    }
                    else if (!closingIn)
                    {
                        closingIn = true;
                        // Target point 3 units from the player's current position toward the
                        // statue, captured once and not updated as the player moves.
                        destinationPosition = Player.Instance.RootTr.position + (rootTr.position - Player.Instance.RootTr.position).normalized * 3f;
                    }
                    else
                    {
                        // Arriving at the close-in point starts the attack animation and stops
                        // movement.
                        AttackAnim();
                        SetMoving(false);
                    }
                }
            }
        }

        public void SetMoving(bool moving)
        {
            isMoving = moving;
            if (moving)
            {
                AudioManager.Instance.Play3DSE(audioSourceFootsteps, 0f);
            }
            else
            {
                audioSourceFootsteps.Stop();
            }
        }

        public void DieFinished()
        {
            // The effect is placed 0.3 up and 2 units behind the statue's facing direction.
            Vector3 effPos = rootTr.position + Vector3.up * 0.3f + rootTr.forward * -2f;
            EffectManager.Instance.PlayEffect("Enemy_Destroy", effPos);
            AudioManager.Instance.Play3DSE(audioSourceDeath, 0f);
            // Destroy is the fade callback, so the object is removed only once the fade completes.
            fadeHelper.Fade(Destroy);
        }

        public void AttackAnim()
        {
            animator.SetTrigger(HASH_PARAM_ATTACK_TRIGGER);
        }

        public void SetRunningAnim(bool running)
        {
            animator.SetBool(HASH_PARAM_RUNNING, running);
        }

        public void DamageAnim()
        {
            animator.SetTrigger(HASH_PARAM_DAMAGE_TRIGGER);
        }

        public void DieAnim()
        {
            animator.SetTrigger(HASH_PARAM_DIE_TRIGGER);
        }

        private bool moveTowardDestination()
        {
            Vector3 direction = (destinationPosition - rootTr.position).normalized;
            smoothToDirection((destinationPosition - rootTr.position).normalized);
            float step = MovementSpeed * Time.deltaTime;
            Vector3 velocity = direction * step;
            rootTr.position += velocity;
            // Arrival counts within one frame's step; the position is not snapped onto the node.
            return (destinationPosition - rootTr.position).magnitude <= step;
        }

        private void smoothToDirection(Vector3 direction)
        {
            float dot = Vector3.Dot(rootTr.forward, direction);
            float theta = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f));
            float normalizedTheta = theta / Mathf.PI;
            // Turn speed is 8 when already facing the target and rises to 16 when facing away.
            float rotationSpeedFactor = normalizedTheta == 0f ? 8f : 8f + 8f * normalizedTheta;
            Quaternion targetRot = Quaternion.LookRotation(direction);
            rootTr.rotation = Quaternion.Lerp(rootTr.rotation, targetRot, Time.deltaTime * rotationSpeedFactor);
        }

        public override void Hit()
        {
            DisableTarget();
            AudioManager.Instance.Play2DSE("hs_se_pattack", 0f);
            EffectManager.Instance.PlayEffect("EF_Staff_Hit", rootTr.position + Vector3.up * 1f);
            // dead is set here, and DieFinished runs later when the death state exits.
            DieAnim();
            dead = true;
        }

        public void DisableTarget()
        {
            target.Disable();
        }

        public override void AnimationEvent(string eventName)
        {
            switch (eventName)
            {
                case "Attack":
                    attackedForWarning = true;
                    // The flag is set even if dead, so the indicator stays hidden, but a dead
                    // statue never hits the player.
                    if (!dead)
                    {
                        Player.Instance.Hit(rootTr.position);
                    }
                    break;
            }
        }
    }
}
