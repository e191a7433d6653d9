/*
 * Drives a boss that walks a looping path of nodes and pauses at some of them. While it is paused,
 * its child targets can be hit and it may drop rocks near the player. Awake collects the targets
 * and path nodes, and Init starts the activation animation. Animator state behaviours then call
 * back ActivateFinished, DamageFinished and DieFinished to move between states. Update does
 * per-frame work only in Idle and Walking, and animation events decide when a walking step may
 * move the boss. Each Hit either plays a damage animation or, once every target reports Finished,
 * turns the eye green, clears the rocks and calls Die.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalsatix
{
    public class BossEnemy : Enemy
    {
        /// <summary>
        /// The parameter hashes are computed once per instance, so Animator calls skip string
        /// lookups.
        /// </summary>
        private readonly int HASH_PARAM_WALKING = Animator.StringToHash("Walking");
        private readonly int HASH_PARAM_DAMAGE_TRIGGER = Animator.StringToHash("DamageTrigger");
        private readonly int HASH_PARAM_DAMAGE_LOCATION = Animator.StringToHash("DamageLocation");
        private readonly int HASH_PARAM_DIE_TRIGGER = Animator.StringToHash("DieTrigger");
        private readonly int HASH_PARAM_ACTIVATE_TRIGGER = Animator.StringToHash("ActivateTrigger");

        /// <summary>
        /// The eye's colour and blinking follow the boss: it is red and blinking from Init, then
        /// green with blinking stopped once all targets are finished.
        /// </summary>
        public BossEye Eye;

        public GameObject RockEnemyPrefab;
        public float MovementSpeed;
        /// <summary>
        /// These percentage points are added to the rock drop chance each time the boss idles at a
        /// node that allows rock drops; see Idle.
        /// </summary>
        public int StackingRockDropChance;

        [SerializeField] private AudioSource audioSourceActivate;
        [SerializeField] private AudioSource audioSourceFootstepLeft;
        [SerializeField] private AudioSource audioSourceFootstepRight;
        [SerializeField] private AudioSource audioSourceKneel;

        // path
        public Transform PathRoot;

        /// <summary>
        /// The nodes are in hierarchy order under PathRoot, and the boss visits them in that order,
        /// wrapping back to index 0.
        /// </summary>
        private BossPathNode[] pathNodes;

        // enemy target
        private BossEnemyTarget[] targets;

        // step
        private bool stepMovable;

        // timing
        private float idleDurationSecs;
        /// <summary>
        /// Counts the seconds spent idling so far; standIdle compares it with idleDurationSecs, and
        /// it is reset when walking resumes.
        /// </summary>
        private float secs;

        /// <summary>
        /// Holds the index of the node being walked to. Idle checks CanDropRocksHere on this node
        /// because it runs before the index is advanced.
        /// </summary>
        private int nextNodeIndex;
        /// <summary>
        /// The chance out of 100 starts at 0, so the first idle at a rock node never drops rocks.
        /// </summary>
        private int rockDropChance;

        /// <summary>
        /// Holds rocks spawned by this boss that have not yet reported death, so they can all be
        /// killed when the boss dies.
        /// </summary>
        private List<RockEnemy> liveRocks;

        // foot step
        private bool leftFootGrounded = true;

        /// <summary>
        /// Each foot starts grounded, so no footstep sound plays until that foot has first risen
        /// above its lift height.
        /// </summary>
        private bool rightFootGrounded = true;

        public State EnemyState { get; private set; }

        /// <summary>
        /// base.Awake must run first because it assigns rootTr, which the target lookup below
        /// searches.
        /// </summary>
        public override void Awake()
        {
            // init nodes
            base.Awake();
            targets = rootTr.GetComponentsInChildren<BossEnemyTarget>();
            foreach (var t in targets)
            {
                // Registering lets each target report hits back to this boss.
                t.RegisterEnemy(this);
            }

            liveRocks = new List<RockEnemy>();
            pathNodes = PathRoot.GetComponentsInChildren<BossPathNode>();
        }

        public override void Init(Action<Enemy> onDead)
        {
            this.onDead = onDead;
            Eye.SetEyeColorRed();
            Eye.StartBlinking();
            // The boss stays in the Activating state until the Animator's activate state ends and
            // ActivateFinished starts the walk.
            Activate();
        }

        protected override void registerToAnimatorBehaviours()
        {
            var behaviours = animator.GetBehaviours<EnemyStateMachineBehaviour<BossEnemy>>();
            foreach (var b in behaviours)
            {
                b.RegisterEnemy(this);
            }
        }

        public void Update()
        {
            // While the game is paused nothing advances, including footstep detection and the idle
            // timer.
            if (GameManager.Instance.Paused)
            {
                return;
            }
            // foot step
            updateFootsteps();

            // in-a-state-stuffs
            switch (EnemyState)
            {
                case State.Still:
                    break;
                case State.Activating:
                    break;
                case State.Idle:
                    standIdle();
                    break;
                case State.Walking:
                    // The StepStart and StepEnd animation events set stepMovable, so the boss only
                    // moves forward between those two events; otherwise it only turns toward the
                    // node.
                    if (stepMovable)
                    {
                        var destinationReached = moveTowardDestination();
                        if (destinationReached)
                        {
                            // reached destination, idle for N sec
                            idleDurationSecs = pathNodes[nextNodeIndex].GetIdleSecs();

                            if (idleDurationSecs > 0.0f)
                            {
                                Idle();
                            }

                            // The index advances even when Idle was entered, so the next Walk
                            // heads for the following node; with 3 nodes the order is 0, 1, 2, 0.
                            ++nextNodeIndex;
                            if (nextNodeIndex >= pathNodes.Length)
                            {
                                nextNodeIndex = 0;
                            }
                        }
                    }
                    else
                    {
                        var destinationPos = pathNodes[nextNodeIndex].transform.position;
                        var destinationDir = (destinationPos - rootTr.position).normalized;
                        smoothToDirection(destinationDir);
                    }

                    break;
                case State.Damage:
                    break;
                case State.Dead:
                    break;
            }
        }

        /// <summary>
        /// Each foot uses two heights so a small wobble does not retrigger its sound. The left foot
        /// lifts above 0.75 and lands at or below 0.65, the right foot above 0.40 and at or below
        /// 0.3, all in world y. A sound plays only on the change from lifted to grounded.
        /// </summary>
        private void updateFootsteps()
        {
            if (leftFootGrounded)
            {
                if (audioSourceFootstepLeft.transform.position.y > 0.75f)
                {
                    leftFootGrounded = false;
                }
            }
            else
            {
                if (audioSourceFootstepLeft.transform.position.y <= 0.65f)
                {
                    AudioManager.Instance.Play3DSE(audioSourceFootstepLeft, 0.0f);
                    leftFootGrounded = true;
                }
            }

            if (rightFootGrounded)
            {
                if (audioSourceFootstepRight.transform.position.y > 0.40f)
                {
                    rightFootGrounded = false;
                }
            }
            else
            {
                if (audioSourceFootstepRight.transform.position.y <= 0.3f)
                {
                    AudioManager.Instance.Play3DSE(audioSourceFootstepRight, 0.0f);
                    rightFootGrounded = true;
                }
            }
        }

        public void Activate()
        {
            EnemyState = State.Activating;
            AudioManager.Instance.Play3DSE(audioSourceActivate, 0.0f);
            ActivateAnim();
        }

        /// <summary>
        /// Targets can be hit only while the boss idles; Walk and Damage disable them again.
        /// </summary>
        public void Idle()
        {
            enableTargets();
            // Example with StackingRockDropChance set to 30: successive idles at rock nodes roll
            // against 0, 30, 60, 90. When a roll of 0..99 falls below the chance, rocks drop and
            // the chance resets to 0, then 30 is added, so the next roll is against 30.
            if (GameManager.Instance.IsUpdatable() && pathNodes[nextNodeIndex].CanDropRocksHere)
            {
                if (UnityEngine.Random.Range(0, 100) < rockDropChance)
                {
                    DropRocks();
                    rockDropChance = 0;
                }

                rockDropChance += StackingRockDropChance;
            }

            EnemyState = State.Idle;
            SetWalkingAnim(false);
        }

        public void Walk()
        {
            disableTargets();
            EnemyState = State.Walking;
            SetWalkingAnim(true);
        }

        public void Damage(int location)
        {
            disableTargets();
            EnemyState = State.Damage;
            DamageAnim(location);
        }

        /// <summary>
        /// Die only records the state and notifies the owner; DieAnim and DieFinished handle the
        /// animation and the move to the ending.
        /// </summary>
        public void Die()
        {
            EnemyState = State.Dead;
            onDead?.Invoke(this);
        }

        public void DropRocks()
        {
            StartCoroutine(dropRockCoroutine());
        }

        private IEnumerator dropRockCoroutine()
        {
            // one rock per destroyed target, plus one
            var amount = targets.Length - getRemainingTargets() + 1;
            var dirIndex = -(amount / 2);
            var playerPos = Player.Instance.RootTr.position;
            var enemyPos = rootTr.position;

            // keep y coordinates of player and enemy the same so that the direction will be horizontal only
            playerPos.y = enemyPos.y;
            var playerDir = (playerPos - enemyPos).normalized;
            // Crossing the flattened boss-to-player direction with up gives a horizontal sideways
            // axis, along which the rocks are spaced one unit apart.
            var perp = Vector3.Cross(playerDir, Vector3.up);

            for (var i = 0; i < amount; i++)
            {
                // Each landing point lies 5 to 8 units from the player back toward the boss. It is
                // shifted sideways by dirIndex and sits 2 to 5 units above the player's height.
                var dropPos = playerPos + -playerDir * UnityEngine.Random.Range(5.0f, 8.0f) + perp * (dirIndex * 1.0f) + Vector3.up * (UnityEngine.Random.Range(2.0f, 5.0f));
                var e = Instantiate(RockEnemyPrefab).GetComponent<RockEnemy>();
                // Rocks spawn 30 to 35 units above their landing point and are given that point as
                // their drop destination.
                e.transform.position = dropPos + Vector3.up * UnityEngine.Random.Range(30.0f, 35.0f);
                e.SetDropDestinationPosition(dropPos);
                // Hover time grows by one second per rock: 7, 8 and 9 seconds for the first three
                // rocks.
                e.HoverDurationSecs = 4.0f + (3.0f + i);
                e.Init(onRockDead);
                liveRocks.Add(e);

                if (i < amount)
                {
                    // Spawns are spaced 0.3 seconds apart. StopAllCoroutines in Hit ends any drop
                    // still in progress when the boss dies.
                    yield return new WaitForSeconds(0.3f);
                }

                ++dirIndex;
            }
        }

        private void onRockDead(Enemy e)
        {
            liveRocks.Remove(e as RockEnemy);
        }

        private void destroyRemainingRocks()
        {
            // Iterating from the end keeps the remaining indices valid in case a rock's Die
            // removes it from liveRocks through onRockDead.
            for (var i = (liveRocks.Count - 1); i >= 0; i--)
            {
                liveRocks[i].Die();
            }
        }

        /// <summary>
        /// Stepping is enabled and idleDurationSecs is cleared so that walking starts at once after
        /// activation.
        /// </summary>
        public void ActivateFinished()
        {
            stepMovable = true;
            idleDurationSecs = 0.0f;
            Walk();
        }

        public void DieFinished()
        {
            Stage3Runner.Instance.AwayToEnding();
        }

        public void DamageFinished()
        {
            // If the game is not updatable, the boss stays in the Damage state instead of resuming
            // its walk.
            if (!GameManager.Instance.IsUpdatable())
            {
                return;
            }
            secs = 0.0f;
            Walk();
        }

        public void SetAnimatorSpeed(float speed)
        {
            animator.speed = speed;
        }

        public void ActivateAnim()
        {
            animator.SetTrigger(HASH_PARAM_ACTIVATE_TRIGGER);
        }

        public void SetWalkingAnim(bool walking)
        {
            animator.SetBool(HASH_PARAM_WALKING, walking);
        }

        public void DamageAnim(int location)
        {
            // trigger
            animator.SetFloat(HASH_PARAM_DAMAGE_LOCATION, location);
            animator.SetTrigger(HASH_PARAM_DAMAGE_TRIGGER);
        }

        public void DieAnim()
        {
            AudioManager.Instance.Play3DSE(audioSourceKneel, 0.0f);
            animator.SetTrigger(HASH_PARAM_DIE_TRIGGER);
        }

        private void standIdle()
        {
            secs += Time.deltaTime;
            if (secs >= idleDurationSecs)
            {
                Walk();
                secs = 0.0f;
            }
        }

        private bool moveTowardDestination()
        {
            var destinationPos = pathNodes[nextNodeIndex].transform.position;

            var destinationDir = (destinationPos - rootTr.position).normalized;

            // rotate
            smoothToDirection((destinationPos - rootTr.position).normalized);

            // movement
            var step = MovementSpeed * Time.deltaTime;
            var move = destinationDir * step;
            rootTr.position += move;

            // Arrival is reported once the distance left after this frame's move is at most one
            // frame's step.
            return (destinationPos - rootTr.position).magnitude <= step;
        }

        private void smoothToDirection(Vector3 direction)
        {
            var d = Vector3.Dot(rootTr.forward, direction);
            // Turning speed grows with the angle to the target. Stiffness is 2 when already facing
            // the direction, 3 at 90 degrees and 4 when facing away. The clamp keeps Acos defined
            // if rounding pushes the dot product slightly past ±1.
            var stiffness = 2f + 2f * Mathf.Acos(Mathf.Clamp(d, -1.0f, 1.0f)) / Mathf.PI;
            var targetRotation = Quaternion.LookRotation(direction);
            // Lerping by deltaTime times stiffness covers a share of the remaining rotation each
            // frame, so turning slows as the facing nears the target.
            rootTr.rotation = Quaternion.Lerp(rootTr.rotation, targetRotation, Time.deltaTime * stiffness);
        }

        public override void Hit()
        {
            AudioManager.Instance.Play2DSE("hs_se_pattack");
        }

        public void Hit(Vector3 targetPosition, int location)
        {
            EffectManager.Instance.PlayEffect("EF_Staff_Hit", targetPosition);
            Hit();
            if (allTargetsDestroyed())
            {
                Eye.SetEyeColorGreen();
                // On the last target, existing rocks are killed and StopAllCoroutines halts any
                // drop in progress before Die notifies the owner.
                destroyRemainingRocks();
                foreach (var t in targets)
                {
                    t.DisableGreen();
                }
                StopAllCoroutines();
                Die();
            }
            else
            {
                Damage(location);
            }
        }

        private int getRemainingTargets()
        {
            var count = 0;
            foreach (var t in targets)
            {
                // A target whose state is Finished counts as destroyed; any other state counts as
                // remaining.
                if (!t.ObjectState.Equals(InteractableObject.State.Finished))
                {
                    count++;
                }
            }

            return count;
        }

        private bool allTargetsDestroyed()
        {
            return getRemainingTargets() <= 0;
        }

        private void enableTargets()
        {
            foreach (var t in targets)
            {
                // Finished targets are left untouched, both here and when disabling.
                if (!t.ObjectState.Equals(InteractableObject.State.Finished))
                {
                    t.Enable();
                }
            }
        }

        private void disableTargets()
        {
            foreach (var t in targets)
            {
                if (!t.ObjectState.Equals(InteractableObject.State.Finished))
                {
                    t.Disable();
                }
            }
        }

        public override void AnimationEvent(string eventName)
        {
            switch (eventName)
            {
                // Event names other than these two are ignored.
                case "StepStart":
                    stepMovable = true;
                    break;
                case "StepEnd":
                    stepMovable = false;
                    break;
            }
        }

        public enum State
        {
            Still,
            Activating,
            Idle,
            Walking,
            Damage,
            Dead,
        }
    }
}
