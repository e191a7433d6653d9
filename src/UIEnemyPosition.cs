/*
 * Draws one arrow that turns its parent transform toward a tracked transform on the ground plane.
 * Register sets the target and a visibility predicate, activates the object and starts an endless
 * pulse of the outer image. Each Update asks the predicate whether to show the images and re-aims
 * while shown. When the target is gone the object deactivates itself, which also stops the pulse
 * until the next Register.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIEnemyPosition : MonoBehaviour
    {
        public delegate bool ShouldShowDelegate();
        [SerializeField] private Image outer;
        [SerializeField] private Image alertIcon;
        private RectTransform rootRectTr;
        private Transform parentTr;
        private bool showing;
        private ShouldShowDelegate shouldShow;
        private Transform followTr;
        /// <summary>
        /// Unity's overloaded equality also reports a destroyed Transform as null, so a destroyed
        /// target frees this slot for UIEnemyPositionIndicator.
        /// </summary>
        public bool NoFollow { get { return this.followTr == null; } }
        public void Awake()
        {
            this.rootRectTr = this.GetComponent<RectTransform>();
            this.parentTr = this.rootRectTr.parent;
        }
        public void Start()
        {
            this.gameObject.SetActive(false);
        }
        public void Register(Transform followTr, ShouldShowDelegate shouldShow)
        {
            this.followTr = followTr;
            this.shouldShow = shouldShow;
            this.hide();
            this.enable();
            this.StartCoroutine(this.pulseCoroutine());
        }
        public void Update()
        {
            if (this.NoFollow)
            {
                this.disable();
                return;
            }
            // Reset every frame; faceTarget overrides it only while showing.
            this.alertIcon.rectTransform.rotation = Quaternion.identity;
            if (this.shouldShow())
            {
                if (!this.showing)
                {
                    this.show();
                }
                this.faceTarget();
            }
            else
            {
                if (this.showing)
                {
                    this.hide();
                }
            }
        }
        private void faceTarget()
        {
            var camPos = CameraManager.Instance.CamTr.position;
            var tgtPos = this.followTr.position;
            // Both points are flattened to y = 0 so only horizontal direction counts.
            camPos.y = tgtPos.y = 0;
            var camYawRot = CameraManager.Instance.CamTr.rotation;
            // Zeroing the x and z quaternion parts keeps only y and w, which, normalized, leave a
            // heading around the vertical axis.
            camYawRot.x = camYawRot.z = 0;
            var camForward = camYawRot.normalized * Vector3.forward;
            var toTgt = (tgtPos - camPos).normalized;
            // Vector3.Angle is unsigned, 0 to 180, so the sign of the cross product's y picks the
            // side. Example: a target 90° to the right gives cross.y > 0 and an angle of 270,
            // while one 90° to the left stays at 90.
            var angle = Vector3.Angle(camForward, toTgt);
            var cross = Vector3.Cross(camForward, toTgt);
            if (cross.y > 0)
            {
                angle = 360 - angle;
            }
            this.parentTr.localRotation = Quaternion.Euler(0, 0, angle);
            // Gives the icon the HUD's own rotation so it keeps the HUD's orientation while the
            // parent turns.
            this.alertIcon.rectTransform.rotation = UIGameHUD.Instance.RectTr.rotation;
        }
        private void show()
        {
            this.outer.enabled = true;
            this.alertIcon.enabled = true;
            this.showing = true;
        }
        private void hide()
        {
            this.outer.enabled = false;
            this.alertIcon.enabled = false;
            this.showing = false;
        }
        private void enable()
        {
            this.gameObject.SetActive(true);
        }
        private void disable()
        {
            this.gameObject.SetActive(false);
            this.showing = false;
        }
        /// <summary>
        /// Scale ping-pongs between 1 and 1.5 every 0.5 s. Because t is reset inside the loop, the
        /// loop never exits on its own.
        /// </summary>
        private System.Collections.IEnumerator pulseCoroutine()
        {
            var t = 0f;
            var sFrom = Vector3.one;
            var sTo = Vector3.one * 1.5f;
            while (t < 1f)
            {
                t += Time.deltaTime / 0.5f;
                this.outer.rectTransform.localScale = Vector3.Lerp(sFrom, sTo, t);
                if (t >= 1f)
                {
                    t = 0f;
                    var s = sFrom;
                    sFrom = sTo;
                    sTo = s;
                }
                yield return null;
            }
        }
    }
}
