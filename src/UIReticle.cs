/*
 * Drives a reticle through idle, lock-on and confirmed states. Show and Hide grow or shrink the
 * idle reticle. LockOn swaps to the locked reticle and fills a progress image over the given
 * seconds. LockOff empties the fill and shrinks back before restoring the idle reticle, and
 * Confirm switches back at once. Each public method first stops every running coroutine, so a
 * completion callback from an earlier transition never fires after a newer one; all timing is
 * unscaled and runs while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIReticle : MonoBehaviour
    {
        [SerializeField]
        private Image unlockedReticle;
        [SerializeField]
        private Image lockedOnReticle;
        [SerializeField]
        private Image lockOnFill;
        [HideInInspector]
        public bool IsShowing;
        [HideInInspector]
        public bool IsLockedOn;
        public void Show()
        {
            this.unlockedReticle.gameObject.SetActive(true);
            this.lockedOnReticle.gameObject.SetActive(false);
            this.lockOnFill.gameObject.SetActive(false);
            // IsShowing turns true only after the 0.3 s grow completes, so callers see false
            // during the animation.
            this.IsShowing = false;
            this.IsLockedOn = false;
            this.StopAllCoroutines();
            this.StartCoroutine(this.scaleCoroutine(this.unlockedReticle, Vector3.zero, Vector3.one * 0.4f, 0.3f, () => { this.IsShowing = true; }));
        }
        public void Hide()
        {
            this.unlockedReticle.gameObject.SetActive(true);
            this.lockedOnReticle.gameObject.SetActive(false);
            this.lockOnFill.gameObject.SetActive(false);
            this.IsShowing = false;
            this.IsLockedOn = false;
            this.StopAllCoroutines();
            this.StartCoroutine(this.scaleCoroutine(this.unlockedReticle, Vector3.one * 0.4f, Vector3.zero, 0.3f, () =>
            {
                this.unlockedReticle.gameObject.SetActive(false);
            }));
        }
        public void LockOn(float secs)
        {
            this.unlockedReticle.gameObject.SetActive(false);
            this.lockedOnReticle.gameObject.SetActive(true);
            this.lockOnFill.gameObject.SetActive(true);
            this.IsLockedOn = true;
            this.StopAllCoroutines();
            // Both coroutines run together. The fill reaches 1 after secs, about 120 frames at 60
            // fps for 2 s, while the locked reticle grows from 0.4 to 0.8 in 0.1 s. IsShowing is
            // left unchanged.
            this.StartCoroutine(this.fillCoroutine(this.lockOnFill, 0, 1, secs, null));
            this.StartCoroutine(this.scaleCoroutine(this.lockedOnReticle, Vector3.one * 0.4f, Vector3.one * 0.8f, 0.1f, null));
        }
        public void LockOff()
        {
            this.unlockedReticle.gameObject.SetActive(false);
            this.lockedOnReticle.gameObject.SetActive(true);
            this.lockOnFill.gameObject.SetActive(true);
            this.lockOnFill.fillAmount = 0;
            this.IsLockedOn = false;
            this.StopAllCoroutines();
            this.StartCoroutine(this.scaleCoroutine(this.lockedOnReticle, Vector3.one * 0.8f, Vector3.one * 0.4f, 0.1f, () =>
            {
                this.unlockedReticle.gameObject.SetActive(true);
                this.lockedOnReticle.gameObject.SetActive(false);
                this.lockOnFill.gameObject.SetActive(false);
            }));
        }
        public void Confirm()
        {
            this.unlockedReticle.gameObject.SetActive(true);
            this.lockedOnReticle.gameObject.SetActive(false);
            this.lockOnFill.gameObject.SetActive(false);
            this.IsLockedOn = false;
            // No animation, and IsShowing keeps its value.
            this.StopAllCoroutines();
        }
        private System.Collections.IEnumerator scaleCoroutine(Image image, Vector3 scaleFrom, Vector3 scaleTo, float secs, System.Action onComplete)
        {
            var t = 0f;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / secs;
                // Vector3.Slerp interpolates magnitude as well as direction. It clamps t, so the
                // final scale is exact.
                image.rectTransform.localScale = Vector3.Slerp(scaleFrom, scaleTo, t);
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
        private System.Collections.IEnumerator fillCoroutine(Image image, float fillFrom, float fillTo, float secs, System.Action onComplete)
        {
            var t = 0f;
            while (t < 1f)
            {
                // With secs of zero and a nonzero frame time, t becomes infinite on the first
                // frame and the clamped Lerp jumps straight to fillTo.
                t += Time.unscaledDeltaTime / secs;
                image.fillAmount = Mathf.Lerp(fillFrom, fillTo, t);
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
