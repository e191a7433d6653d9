/*
 * One health block that either flashes or fades away. FadeOut stops every coroutine on the block,
 * the flash included, before starting its own. Showing is cleared at once, because StartCoroutine
 * runs the coroutine up to its first yield, so UIHealth sees the change within the same call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIHealthBlock : MonoBehaviour
    {
        private Image image;
        [HideInInspector]
        public bool Showing;
        public void Awake()
        {
            this.Showing = true;
            this.image = this.GetComponent<Image>();
        }
        public void StartFlashing()
        {
            this.StartCoroutine(this.flashCoroutine());
        }
        public void FadeOut()
        {
            this.StopAllCoroutines();
            this.StartCoroutine(this.fadeOutCoroutine());
        }
        private System.Collections.IEnumerator fadeOutCoroutine()
        {
            this.Showing = false;
            var t = 0f;
            var aFrom = 1f;
            var aTo = 0f;
            var sFrom = Vector3.one;
            // Over 0.25 s the block fades from full alpha and doubles in size, starting at alpha 1
            // whatever its colour was.
            var sTo = Vector3.one * 2f;
            while (t < 1f)
            {
                t += Time.deltaTime / 0.25f;
                var c = this.image.color;
                c.a = Mathf.Lerp(aFrom, aTo, t);
                this.image.color = c;
                this.image.rectTransform.localScale = Vector3.Lerp(sFrom, sTo, t);
                yield return null;
            }
        }
        /// <summary>
        /// Alternates white and red every 0.25 s without end; only FadeOut or deactivation stops
        /// it. Setting the whole colour also keeps alpha at 1.
        /// </summary>
        private System.Collections.IEnumerator flashCoroutine()
        {
            var t = 0f;
            var cFrom = Color.white;
            var cTo = Color.red;
            while (t < 1f)
            {
                t += Time.deltaTime / 0.25f;
                this.image.color = Color.Lerp(cFrom, cTo, t);
                if (t >= 1f)
                {
                    t = 0f;
                    var c = cFrom;
                    cFrom = cTo;
                    cTo = c;
                }
                yield return null;
            }
        }
    }
}
