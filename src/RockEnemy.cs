/*
 * Drives a rock enemy that drops to a set point, bobs and spins there, and then charges the
 * camera, hitting the player and destroying itself on arrival. Spawning code is expected to call
 * SetDropDestinationPosition before Update runs, since the Dropping state starts immediately. Hit
 * or arrival both go through Die, which guards against running twice.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Dalsatix
{
    public class RockEnemy : Enemy
    {
        public enum State
        {
            Dropping,
            Hovering,
            Charging,
            Dead
        }

        public float DropSpeed;
        public float ChargeSpeed;
        /// <summary>
        /// Total seconds spent hovering before the charge; each half bob lasts a fifth of it.
        /// </summary>
        [HideInInspector] public float HoverDurationSecs;

        [SerializeField] private AudioSource audioSourceCharge;
        [SerializeField] private AudioSource audioSourceDeath;

        private RockEnemyTarget target;

        private State state = State.Dropping;
        private float secs = 0f;
        /// <summary>
        /// Flips each half bob, reversing the start and end heights of the Slerp.
        /// </summary>
        private bool hoverDir;
        private float hoverT;
        private Vector3 destinationPosition;
        private float hoverRotRandU;
        /// <summary>
        /// Per-axis spin speeds in degrees per second, chosen once in Awake.
        /// </summary>
        private float hoverRotRandF;
        private float hoverRotRandR;

        public override void Awake()
        {
            base.Awake();
            target = Utils.FindChild(rootTr, "Target").GetComponent<RockEnemyTarget>();
            target.RegisterEnemy(this);
            // Each axis gets a speed of 50 to 140 degrees per second with a random sign, so every
            // rock tumbles differently.
            hoverRotRandU = UnityEngine.Random.Range(50f, 140f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
            hoverRotRandF = UnityEngine.Random.Range(50f, 140f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
            hoverRotRandR = UnityEngine.Random.Range(50f, 140f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
        }

        public override void Init(Action<Enemy> onDead)
        {
            this.onDead = onDead;
            Vector3 playerPos = Player.Instance.RootTr.position;
            playerPos.y = rootTr.position.y;
            // Flattening the player position to this height faces the rock toward the player
            // without tilting.
            rootTr.rotation = Quaternion.LookRotation((playerPos - rootTr.position).normalized);
            target.Enable();
            UIGameHUD.Instance.EnemyPositionIndicator.Register(rootTr, shouldShowPositionIndicator);
        }

        public void SetDropDestinationPosition(Vector3 position)
        {
            destinationPosition = position;
        }

        protected override void registerToAnimatorBehaviours()
        {
            EnemyStateMachineBehaviour<RockEnemy>[] behaviours = animator.GetBehaviours<EnemyStateMachineBehaviour<RockEnemy>>();
            for (int i = 0, imax = behaviours.Length; i < imax; i++) behaviours[i].RegisterEnemy(this);
        }

        private bool shouldShowPositionIndicator()
        {
            // The indicator is only for the approach phases; once charging or dead it is hidden.
            if (!state.Equals(State.Dropping) && !state.Equals(State.Hovering)) return false;
            Vector3 camViewportP = CameraManager.Instance.Cam.WorldToViewportPoint(rootTr.position);
            if (camViewportP.x >= 0f && camViewportP.x <= 1f && camViewportP.y >= 0f && camViewportP.y <= 1f && camViewportP.z >= 0f) return false;
            return true;
        }

        public void Update()
        {
            if (GameManager.Instance.Paused) { return; }

            switch (state)
            {
                case State.Dropping:
                    if (moveTowardDestination(destinationPosition, DropSpeed, false))
                    {
                        // Starting at 0.5 begins the bob halfway through a swing, near where the
                        // drop ended; hoverDir false makes the first swing move from the upper
                        // offset toward the lower one.
                        hoverT = 0.5f;
                        hoverDir = false;
                        Hover();
                    }
                    break;
                case State.Hovering:
                    hoverIdle();
                    break;
                case State.Charging:
                    if (moveTowardDestination(destinationPosition, ChargeSpeed, true))
                    {
                        // Reaching the charge point counts as a successful strike, and the rock
                        // dies right after hitting the player.
                        Player.Instance.Hit(rootTr.position);
                        Die();
                    }
                    break;
            }
        }

        public void Drop()
        {
            state = State.Dropping;
        }

        public void Hover()
        {
            state = State.Hovering;
        }

        public void Charge()
        {
            AudioManager.Instance.Play3DSE(audioSourceCharge, 0f);
            // The charge target sits 1 unit from the camera along the line toward the rock,
            // captured once, so later camera motion does not redirect the charge.
            destinationPosition = CameraManager.Instance.CamTr.position + (rootTr.position - CameraManager.Instance.CamTr.position).normalized * 1f;
            state = State.Charging;
        }

        public void Die()
        {
            // Guards against a second Die, for example a Hit landing on the same frame as the
            // charge arrives.
            if (state.Equals(State.Dead)) return;
            AudioManager.Instance.Play3DSE(audioSourceDeath, 0f);
            EffectManager.Instance.PlayEffect("EF_BlockBreak", rootTr.position);
            state = State.Dead;
            target.Disable();
            Destroy();
        }

        private void hoverIdle()
        {
            // self rotation
            rootTr.Rotate(Vector3.up, hoverRotRandU * Time.deltaTime);
            rootTr.Rotate(Vector3.forward, hoverRotRandF * Time.deltaTime);
            rootTr.Rotate(Vector3.right, hoverRotRandR * Time.deltaTime);
            // hovering
            secs += Time.deltaTime;
            // With HoverDurationSecs 2, each swing lasts 0.4 s, so about five swings happen before
            // the charge.
            hoverT += Time.deltaTime / (HoverDurationSecs / 5f);
            if (hoverT < 1f)
            {
                Vector3 upPos = hoverDir ? destinationPosition + Vector3.up * 0.3f : destinationPosition + Vector3.up * -0.3f;
                Vector3 downPos = hoverDir ? destinationPosition + Vector3.up * -0.3f : destinationPosition + Vector3.up * 0.3f;
                rootTr.position = Vector3.Slerp(downPos, upPos, hoverT);
            }
            else
            {
                // On the frame a swing ends the position is not updated; the next swing starts
                // from hoverT 0 in the reversed direction.
                hoverT = 0f;
                hoverDir = !hoverDir;
            }
            // charging
            if (secs >= HoverDurationSecs)
            {
                Charge();
                secs = 0f;
            }
        }

        private bool moveTowardDestination(Vector3 destinationPosition, float speed, bool lookAtPlayerPosition)
        {
            Vector3 direction = (destinationPosition - rootTr.position).normalized;
            if (lookAtPlayerPosition)
            {
                smoothToDirection((CameraManager.Instance.CamTr.position - rootTr.position).normalized);
            }
            float step = speed * Time.deltaTime;
            Vector3 velocity = direction * step;
            rootTr.position += velocity;
            // Arrival counts within one frame's step; the position is not snapped onto the
            // destination.
            return (destinationPosition - rootTr.position).magnitude <= step;
        }

        private void smoothToDirection(Vector3 direction)
        {
            float dot = Vector3.Dot(rootTr.forward, direction);
            float theta = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f));
            float normalizedTheta = theta / Mathf.PI;
            // With a factor of at least 100, deltaTime * factor reaches 1 at frame times around 10
            // ms or longer, and Quaternion.Lerp clamps t, so the turn is nearly instant.
            float rotationSpeedFactor = normalizedTheta == 0f ? 100f : 100f + 20f * normalizedTheta;
            Quaternion targetRot = Quaternion.LookRotation(direction);
            rootTr.rotation = Quaternion.Lerp(rootTr.rotation, targetRot, Time.deltaTime * rotationSpeedFactor);
        }

        public override void Hit()
        {
            AudioManager.Instance.Play2DSE("hs_se_pattack", 0f);
            EffectManager.Instance.PlayEffect("EF_Staff_Hit", rootTr.position);
            Die();
        }
    }
}
