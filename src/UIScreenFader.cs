/*
 * Fades a fade image's alpha to cover or uncover the view, using unscaled time so fades run while
 * the game is paused. FadeOut covers, FadeIn uncovers and disables the image, and FadeJump covers,
 * runs a callback, then uncovers. SnapOut and SnapIn do the same instantly. Only alpha and the
 * enabled flag change, so the image keeps its own colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIScreenFader : MonoBehaviour
    {
        private Image fadeImage;
        public void Awake()
        {
            this.fadeImage = this.GetComponent<Image>();
        }
        public void FadeOut(float secs, System.Action onComplete)
        {
            this.StartCoroutine(this.fadeOutCoroutine(secs, onComplete));
        }
        public void FadeIn(float secs, System.Action onComplete)
        {
            this.StartCoroutine(this.fadeInCoroutine(secs, onComplete));
        }
        public void FadeJump(float secs, System.Action onFadedOut, System.Action onComplete = null)
        {
            this.StartCoroutine(this.fadeJumpCoroutine(secs, onFadedOut, onComplete));
        }
        private System.Collections.IEnumerator fadeOutCoroutine(float secs, System.Action onComplete)
        {
            var c = this.fadeImage.color;
            c.a = 0;
            this.fadeImage.color = c;
            // Alpha is forced to 0 before enabling, so a leftover opaque colour never shows for a
            // frame.
            this.fadeImage.enabled = true;
            var t = 0f;
            while (t < 1f)
            {
                // Example: secs of 0.5 at 60 fps adds about 0.033 per frame, so the cover takes
                // about 30 frames. Lerp clamps the overshoot.
                t += Time.unscaledDeltaTime / secs;
                c.a = Mathf.Lerp(0f, 1f, t);
                this.fadeImage.color = c;
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
        private System.Collections.IEnumerator fadeInCoroutine(float secs, System.Action onComplete)
        {
            var t = 0f;
            // Alpha restarts from 1 whatever its current value. The image is not enabled here, so
            // this uncovers only what FadeOut, FadeJump or SnapOut left enabled.
            var c = this.fadeImage.color;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / secs;
                c.a = Mathf.Lerp(1f, 0f, t);
                this.fadeImage.color = c;
                yield return null;
            }
            this.fadeImage.enabled = false;
            if (onComplete != null)
            {
                onComplete();
            }
        }
        private System.Collections.IEnumerator fadeJumpCoroutine(float secs, System.Action onFadeOut, System.Action onComplete)
        {
            var c = this.fadeImage.color;
            c.a = 0;
            this.fadeImage.color = c;
            this.fadeImage.enabled = true;
            var t = 0f;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / secs;
                c.a = Mathf.Lerp(0f, 1f, t);
                this.fadeImage.color = c;
                yield return null;
            }
            if (onFadeOut != null)
            {
                // The callback runs with the image fully opaque. Three end-of-frame waits then
                // hold it opaque a few more frames, so FadeJump lasts about twice secs plus those
                // frames.
                onFadeOut();
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            t = 0f;
            // Re-reading picks up any colour change made in onFadeOut; only alpha is overwritten.
            c = this.fadeImage.color;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / secs;
                c.a = Mathf.Lerp(1f, 0f, t);
                this.fadeImage.color = c;
                yield return null;
            }
            this.fadeImage.enabled = false;
            if (onComplete != null)
            {
                onComplete();
            }
        }
        /// <summary>
        /// Instant cover with no callback, leaving the image enabled and opaque.
        /// </summary>
        public void SnapOut()
        {
            var c = this.fadeImage.color;
            c.a = 1;
            this.fadeImage.color = c;
            this.fadeImage.enabled = true;
        }
        public void SnapIn()
        {
            var c = this.fadeImage.color;
            c.a = 0;
            this.fadeImage.color = c;
            this.fadeImage.enabled = false;
        }
    }
}
