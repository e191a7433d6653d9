/*
 * Drives a gargoyle enemy through a state machine that Update advances each unpaused frame. It
 * wakes up, hops between free GargoylePathNode objects found near it, and sometimes breaks off to
 * swoop at the camera and strike the player. Transitions come from three sources: Update's arrival
 * checks, Animator callbacks (ActivateFinished, AttackFinished, the leap behaviours toggling
 * LeapLocomoting), and AnimationEvent. Path nodes are shared with other gargoyles through their
 * Occupied flag, so each gargoyle claims a node before moving to it and releases it when leaving
 * or dying. Hit ends the cycle by disabling the target and entering Dead.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Dalsatix
{
    public class GargoyleEnemy : Enemy
    {
        /// <summary>
        /// Listed roughly in cycle order: Still until activated, then Idle and Leaping repeat, and
        /// the five attack states run from PreAttackRising through AttackRetreating back to Idle.
        /// </summary>
        public enum State
        {
            Still,
            Activating,
            Idle,
            Leaping,
            PreAttackRising,
            AttackClosingIn,
            Attacking,
            PostAttackRising,
            AttackRetreating,
            Dead
        }

        public float LeapSpeed;
        public float RiseSpeed;
        public float CloseInSpeed;
        public float RetreatSpeed;
        public float LeapYOffset;
        public float MinIdleDurationSecs;
        public float MaxIdleDurationSecs;
        public int MinConsecutiveLeaps;
        public int MaxConsecutiveLeaps;
        /// <summary>
        /// Percentage points added to attackChance after each completed leap run that does not end
        /// in an attack, so the odds grow until an attack happens.
        /// </summary>
        public int StackingAttackChance;

        [SerializeField] private AudioSource audioSourceActivate;
        [SerializeField] private AudioSource audioSourceFlapping;
        [SerializeField] private AudioSource audioSourceLeap;
        [SerializeField] private AudioSource audioSourceDeath;

        private GargoyleEnemyTarget target;
        private EnemyFadeHelper fadeHelper;

        /// <summary>
        /// Set true and false by the pre-leap and leap Animator behaviours; while false,
        /// leapTowardDestination only turns and never moves, so the body waits for the animation
        /// before travelling.
        /// </summary>
        [HideInInspector] public bool LeapLocomoting;

        /// <summary>
        /// Update does nothing in Still, so the gargoyle stays inert until Init calls Activate.
        /// </summary>
        private State state = State.Still;
        private float idleDurationSecs = 0f;
        private float secs = 0f;
        private float totalLeapDistance = 0f;
        /// <summary>
        /// The leap's ground-line position, without the arc height; the arc offset is re-added on
        /// top of it every frame.
        /// </summary>
        private Vector3 unmodifiedLeapPosition;
        /// <summary>
        /// Percent chance, compared against Random.Range(0, 100), that a finished leap run turns
        /// into an attack; reset to 0 by PreAttackRise.
        /// </summary>
        private int attackChance = 0;
        private int remainingLeaps;
        /// <summary>
        /// The node this gargoyle has claimed as its leap or retreat target; null until setNextNode
        /// first finds one.
        /// </summary>
        private GargoylePathNode currentNode;
        private Vector3 destinationPosition;
        /// <summary>
        /// Set by the "Attack" animation event and cleared only after the retreat ends, hiding the
        /// off-screen indicator for the rest of that attack cycle.
        /// </summary>
        private bool attackedForWarning;
        private Vector3 torsoOffset;

        private readonly int HASH_PARAM_LEAPING = Animator.StringToHash("Leaping");
        private readonly int HASH_PARAM_FLYING = Animator.StringToHash("Flying");
        private readonly int HASH_PARAM_ATTACK_TRIGGER = Animator.StringToHash("AttackTrigger");
        private readonly int HASH_PARAM_ACTIVATE_TRIGGER = Animator.StringToHash("ActivateTrigger");
        private readonly int HASH_PARAM_DIE_TRIGGER = Animator.StringToHash("DieTrigger");

        /// <summary>
        /// True for the five states from PreAttackRising through AttackRetreating;
        /// shouldShowPositionIndicator uses it to show the indicator only while an attack is under
        /// way.
        /// </summary>
        public bool IsInAttackState
        {
            get
            {
                return state.Equals(State.PreAttackRising)
                    || state.Equals(State.AttackClosingIn)
                    || state.Equals(State.Attacking)
                    || state.Equals(State.PostAttackRising)
                    || state.Equals(State.AttackRetreating);
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Registering with the child target lets the target route hits back to this enemy; the
            // target stays disabled until ActivateFinished.
            target = Utils.FindChild(rootTr, "Target").GetComponent<GargoyleEnemyTarget>();
            target.RegisterEnemy(this);
            fadeHelper = GetComponent<EnemyFadeHelper>();
            // One unit up, used as the torso height where the hit effect plays.
            torsoOffset = Vector3.up * 1f;
        }

        public override void Init(Action<Enemy> onDead)
        {
            this.onDead = onDead;
            // Activate runs before the HUD registration, so the state is already Activating when
            // the indicator first queries shouldShowPositionIndicator.
            Activate();
            UIGameHUD.Instance.EnemyPositionIndicator.Register(rootTr, shouldShowPositionIndicator);
        }

        protected override void registerToAnimatorBehaviours()
        {
            // Gives every GargoyleEnemy-typed Animator behaviour a reference to this enemy, which
            // is how the leap behaviours reach LeapLocomoting.
            EnemyStateMachineBehaviour<GargoyleEnemy>[] behaviours = animator.GetBehaviours<EnemyStateMachineBehaviour<GargoyleEnemy>>();
            for (int i = 0, imax = behaviours.Length; i < imax; i++) behaviours[i].RegisterEnemy(this);
        }

        private bool shouldShowPositionIndicator()
        {
            // The indicator shows only during an attack, only before the strike has landed, and
            // only when the gargoyle is off screen.
            if (!IsInAttackState) return false;
            if (attackedForWarning) return false;
            Vector3 camViewportP = CameraManager.Instance.Cam.WorldToViewportPoint(rootTr.position);
            // A viewport point inside 0..1 on x and y with non-negative z is on screen and in
            // front of the camera, so no indicator is needed.
            if (camViewportP.x >= 0f && camViewportP.x <= 1f && camViewportP.y >= 0f && camViewportP.y <= 1f && camViewportP.z >= 0f) return false;
            return true;
        }

        public void Update()
        {
            // All timers advance only here through Time.deltaTime, so pausing freezes idle waits,
            // leaps and flights together.
            if (GameManager.Instance.Paused) { return; }

            switch (state)
            {
                case State.Still:
                    break;
                case State.Activating:
                    break;
                case State.Idle:
                    // While leaps remain, the gargoyle waits only 0.1 s between hops; once the run
                    // is spent it stands and faces the player for idleDurationSecs.
                    if (remainingLeaps > 0)
                    {
                        leapTransition();
                    }
                    else
                    {
                        standIdle();
                    }
                    break;
                case State.Leaping:
                    // Arrival counts one leap. More leaps go back to Idle to chain the next hop,
                    // and the last leap rolls for an attack.
                    if (leapTowardDestination(currentNode.transform.position))
                    {
                        --remainingLeaps;
                        if (remainingLeaps > 0) { Idle(); }
                        else
                        {
                            // When the game is not updatable the gargoyle just idles, and
                            // attackChance does not grow.
                            if (!GameManager.Instance.IsUpdatable())
                            {
                                Idle();
                                break;
                            }
                            // Random.Range(0, 100) returns 0..99, so with attackChance 0 the first
                            // run never attacks; with StackingAttackChance 25 the odds go 0, 25,
                            // 50, 75 and then 100 percent, unless another enemy is already
                            // attacking.
                            int rand = UnityEngine.Random.Range(0, 100);
                            if (rand < attackChance && !Stage2Runner.Instance.IsAnyEnemyAttacking())
                            {
                                PreAttackRise();
                            }
                            else
                            {
                                Idle();
                                // Idle comes first here, and its zero remainingLeaps makes the
                                // next frame take the standIdle path.
                                attackChance += StackingAttackChance;
                            }
                        }
                    }
                    break;
                case State.PreAttackRising:
                    if (riseTowardDestination(destinationPosition, true))
                    {
                        CloseIn();
                    }
                    break;
                case State.AttackClosingIn:
                    // Flight aims at the point CloseIn fixed, 3 units short of the camera, and
                    // faces the full 3D direction rather than a flattened one.
                    if (flyTowardDestination(destinationPosition, CloseInSpeed, false))
                    {
                        // The perch is released while the gargoyle is away, so other gargoyles may
                        // take it during the attack.
                        if (currentNode)
                        {
                            currentNode.Occupied = false;
                        }
                        Attack();
                    }
                    break;
                case State.Attacking:
                    break;
                case State.PostAttackRising:
                    if (riseTowardDestination(destinationPosition, false))
                    {
                        // A new node is picked from the position above the strike point.
                        // setNextNode skips currentNode, so the retreat goes to a different free
                        // node when one is within range.
                        setNextNode();
                        Retreat();
                    }
                    break;
                case State.AttackRetreating:
                    if (flyTowardDestination(currentNode.transform.position, RetreatSpeed, true))
                    {
                        // Clearing the flag allows the indicator again, and a fresh leap count
                        // restarts the hopping cycle.
                        attackedForWarning = false;
                        setRemainingLeaps();
                        Idle();
                    }
                    break;
                case State.Dead:
                    break;
            }
        }

        public void Activate()
        {
            AudioManager.Instance.Play3DSE(audioSourceActivate, 0f);
            state = State.Activating;
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0, imax = renderers.Length; i < imax; i++)
            {
                // Only renderers whose shared material name contains the given text are changed;
                // accessing .material gives that renderer its own material instance before
                // _GrowStrength is set.
                if (renderers[i].sharedMaterial.name.Contains("dragon_mat"))
                {
                    renderers[i].material.SetFloat("_GrowStrength", 0.95f);
                }
            }
            ActivateAnim();
        }

        public void Leap()
        {
            AudioManager.Instance.Play3DSE(audioSourceLeap, 0f);
            state = State.Leaping;
            // The arc is measured from the start point, so the full distance must be captured here
            // before any movement.
            unmodifiedLeapPosition = rootTr.position;
            totalLeapDistance = (currentNode.transform.position - rootTr.position).magnitude;
            SetLeapingAnim(true);
        }

        public void Idle()
        {
            audioSourceFlapping.Stop();
            state = State.Idle;
            SetLeapingAnim(false);
            SetFlyingAnim(false);
        }

        public void PreAttackRise()
        {
            AudioManager.Instance.Play3DSE(audioSourceFlapping, 0f);
            state = State.PreAttackRising;
            attackChance = 0;
            // The rise target is a fixed height of RiseSpeed * 1.5 above the current position,
            // which takes about 1.5 s at RiseSpeed.
            destinationPosition = rootTr.position + Vector3.up * RiseSpeed * 1.5f;
            SetLeapingAnim(false);
            SetFlyingAnim(true);
        }

        public void CloseIn()
        {
            state = State.AttackClosingIn;
            // The point lies 3 units from the camera along the camera-to-gargoyle line; a gargoyle
            // 10 units away therefore flies about 7 units.
            destinationPosition = CameraManager.Instance.CamTr.position + (rootTr.position - CameraManager.Instance.CamTr.position).normalized * 3f;
        }

        public void Attack()
        {
            audioSourceFlapping.Stop();
            state = State.Attacking;
            AttackAnim();
        }

        public void PostAttackRise()
        {
            AudioManager.Instance.Play3DSE(audioSourceFlapping, 0f);
            state = State.PostAttackRising;
            destinationPosition = rootTr.position + Vector3.up * RiseSpeed * 1.5f;
        }

        public void Retreat()
        {
            state = State.AttackRetreating;
        }

        public void Die()
        {
            audioSourceFlapping.Stop();
            state = State.Dead;
            DieAnim();
        }

        public void ActivateFinished()
        {
            target.Enable();
            // The first idle wait is short, 0.25 to 0.5 s, and later waits use
            // MinIdleDurationSecs..MaxIdleDurationSecs.
            idleDurationSecs = UnityEngine.Random.Range(0.25f, 0.5f);
            Idle();
        }

        public void AttackFinished()
        {
            // Ignored unless still Attacking, so a Hit during the strike animation keeps the
            // gargoyle in Dead.
            if (state.Equals(State.Attacking))
            {
                PostAttackRise();
            }
        }

        public void DieFinished()
        {
            AudioManager.Instance.Play3DSE(audioSourceDeath, 0f);
            EffectManager.Instance.PlayEffect("Enemy_Destroy", rootTr.position);
            // Destroy is passed as the fade callback, so the object is removed only after the fade
            // completes.
            fadeHelper.Fade(Destroy);
        }

        public void ActivateAnim()
        {
            animator.SetTrigger(HASH_PARAM_ACTIVATE_TRIGGER);
        }

        public void SetLeapingAnim(bool moving)
        {
            animator.SetBool(HASH_PARAM_LEAPING, moving);
        }

        public void SetFlyingAnim(bool moving)
        {
            animator.SetBool(HASH_PARAM_FLYING, moving);
        }

        public void AttackAnim()
        {
            animator.SetTrigger(HASH_PARAM_ATTACK_TRIGGER);
        }

        public void DieAnim()
        {
            animator.SetTrigger(HASH_PARAM_DIE_TRIGGER);
        }

        private void leapTransition()
        {
            secs += Time.deltaTime;
            // Short fixed pause between consecutive hops of one run.
            if (secs >= .1f)
            {
                setNextNode();
                Leap();
                secs = 0f;
            }
        }

        private void standIdle()
        {
            Vector3 playerPos = Player.Instance.RootTr.position;
            // Flattening the player position to this height keeps the turn horizontal.
            playerPos.y = rootTr.position.y;
            smoothToDirection((playerPos - rootTr.position).normalized);
            secs += Time.deltaTime;
            if (secs >= idleDurationSecs)
            {
                setRemainingLeaps();
                setNextNode();
                Leap();
                secs = 0f;
                // A new idle duration is rolled only after the wait ends, so each stand uses the
                // value rolled at the previous one.
                idleDurationSecs = UnityEngine.Random.Range(MinIdleDurationSecs, MaxIdleDurationSecs);
            }
        }

        private bool leapTowardDestination(Vector3 destinationPosition)
        {
            // The direction comes from the ground-line position rather than rootTr, so the arc
            // height never bends the travel path.
            Vector3 direction = (destinationPosition - unmodifiedLeapPosition).normalized;
            Vector3 targetPos = destinationPosition;
            targetPos.y = rootTr.position.y;
            smoothToDirection((targetPos - rootTr.position).normalized);
            // Turning still happens before this check, so the gargoyle faces its target during the
            // wind-up.
            if (!LeapLocomoting) return false;
            float distance = (destinationPosition - unmodifiedLeapPosition).magnitude;
            float step = LeapSpeed * Time.deltaTime;
            Vector3 delta = direction * step;
            unmodifiedLeapPosition += delta;
            distance = (destinationPosition - unmodifiedLeapPosition).magnitude;
            // remaining falls from 1 at the start to 0 at the node, and sin(π * remaining) gives a
            // single hump; with totalLeapDistance 4, halfway has remaining 0.5 and the full
            // LeapYOffset height.
            float remaining = distance / totalLeapDistance;
            float yOffset = LeapYOffset * Mathf.Sin(Mathf.PI * remaining);
            rootTr.position = unmodifiedLeapPosition + Vector3.up * yOffset;
            distance = (destinationPosition - unmodifiedLeapPosition).magnitude;
            // Arrival counts once the ground-line distance is within one frame's step; the
            // position is not snapped onto the node.
            return distance <= step;
        }

        private bool flyTowardDestination(Vector3 destinationPosition, float speed, bool lookAtFlatY)
        {
            Vector3 direction = (destinationPosition - rootTr.position).normalized;
            if (lookAtFlatY)
            {
                Vector3 targetPos = destinationPosition;
                targetPos.y = rootTr.position.y;
                smoothToDirection((targetPos - rootTr.position).normalized);
            }
            else
            {
                smoothToDirection(direction);
            }
            float step = speed * Time.deltaTime;
            Vector3 velocity = direction * step;
            rootTr.position += velocity;
            // Same one-step arrival rule as the leap: the last frame may stop short or overshoot
            // by less than a step.
            return (destinationPosition - rootTr.position).magnitude <= step;
        }

        private bool riseTowardDestination(Vector3 destinationPosition, bool lookAtPlayerPosition)
        {
            Vector3 direction = (destinationPosition - rootTr.position).normalized;
            if (lookAtPlayerPosition)
            {
                smoothToDirection((CameraManager.Instance.CamTr.position - rootTr.position).normalized);
            }
            float step = RiseSpeed * Time.deltaTime;
            Vector3 velocity = direction * step;
            rootTr.position += velocity;
            return (destinationPosition - rootTr.position).magnitude <= step;
        }

        private void setRemainingLeaps()
        {
            // The int overload excludes the upper bound, so the +1 makes MaxConsecutiveLeaps
            // reachable; Min 1 and Max 3 give 1, 2 or 3.
            remainingLeaps = UnityEngine.Random.Range(MinConsecutiveLeaps, MaxConsecutiveLeaps + 1);
        }

        private void setNextNode()
        {
            // Layer index to bit mask, so the overlap query below only returns colliders on the
            // node layer.
            int mask = 1 << LayerMask.NameToLayer("GargoylePathNode");
            // Only nodes within 16 units of the current position are candidates.
            Collider[] overlappedColliders = Physics.OverlapSphere(rootTr.position, 16f, mask);
            GargoylePathNode[] availableNodes = new GargoylePathNode[overlappedColliders.Length];
            int index = 0;
            for (int i = 0, imax = overlappedColliders.Length; i < imax; i++)
            {
                GargoylePathNode node = overlappedColliders[i].gameObject.GetComponent<GargoylePathNode>();
                // The current node and any node claimed by another gargoyle are skipped; the array
                // is filled only up to index.
                if (node.Equals(currentNode)) continue;
                if (node.Occupied) continue;
                availableNodes[index] = node;
                ++index;
            }
            if (index == 0)
            {
                // No other free node lies within reach, so the gargoyle keeps the one it has.
                if (currentNode)
                {
                    currentNode.Occupied = true;
                }
                return;
            }
            
            // Fisher-Yates shuffle of the candidate indices; only the first entry is used, so this
            // picks one free node uniformly. With a single candidate the default 0 stands.
            int[] indexArray = new int[index];
            if (index > 1)
            {
                for (int i = 0; i < index; i++)
                {
                    indexArray[i] = i;
                }
                for (int i = index - 1; i >= 0; --i)
                {
                    int randIndex = UnityEngine.Random.Range(0, i + 1);
                    int tmp = indexArray[i];
                    indexArray[i] = indexArray[randIndex];
                    indexArray[randIndex] = tmp;
                }
            }
            // The old node is released only once a new one is found, so a gargoyle always holds a
            // claim while it has a node.
            if (currentNode)
            {
                currentNode.Occupied = false;
            }
            currentNode = availableNodes[indexArray[0]];
            currentNode.Occupied = true;
        }

        private void smoothToDirection(Vector3 direction)
        {
            float dot = Vector3.Dot(rootTr.forward, direction);
            float theta = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f));
            float normalizedTheta = theta / Mathf.PI;
            // Turn speed scales with the angle: facing the target gives 6 (both branches agree), a
            // right angle gives 9, and fully reversed gives 12. Lerp then moves deltaTime * factor
            // of the way each frame.
            float rotationSpeedFactor = normalizedTheta == 0f ? 6f : 6f + 6f * normalizedTheta;
            Quaternion targetRot = Quaternion.LookRotation(direction);
            rootTr.rotation = Quaternion.Lerp(rootTr.rotation, targetRot, Time.deltaTime * rotationSpeedFactor);
        }

        public override void Hit()
        {
            // The target is disabled and the node released before dying, so no further hits
            // register and the perch becomes free for others.
            target.Disable();
            if (currentNode)
            {
                currentNode.Occupied = false;
            }
            AudioManager.Instance.Play2DSE("hs_se_pattack", 0f);
            EffectManager.Instance.PlayEffect("EF_Staff_Hit", rootTr.position + torsoOffset);
            Die();
        }

        public override void AnimationEvent(string eventName)
        {
            switch (eventName)
            {
                case "Attack":
                    // The strike lands on an animation frame; setting the flag here hides the
                    // off-screen indicator once the player has been hit.
                    attackedForWarning = true;
                    Player.Instance.Hit(rootTr.position);
                    break;
            }
        }
    }
}
