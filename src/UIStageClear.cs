/*
 * Shows the stage-clear banner. Its image fades in over 1 s, holds 3 s, fades out over 1 s and
 * waits 0.25 s, then onComplete runs. That is about 5.25 s at normal time scale. The object stays
 * active at alpha 0 afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIStageClear : MonoBehaviour
    {
        public void Show(System.Action onComplete)
        {
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.showCoroutine(onComplete));
        }
        private System.Collections.IEnumerator showCoroutine(System.Action onComplete)
        {
            var t = 0f;
            var image = this.GetComponent<Image>();
            var aFrom = 0f;
            var aTo = 1f;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / 1f;
                var c = image.color;
                // Alpha starts from 0 on the first frame whatever it was before.
                c.a = Mathf.Lerp(aFrom, aTo, t);
                image.color = c;
                yield return null;
            }
            // These waits use scaled time, unlike the fades, so they stall while Time.timeScale is
            // zero.
            yield return new WaitForSeconds(3f);
            t = 0f;
            aFrom = 1f;
            aTo = 0f;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / 1f;
                var c = image.color;
                c.a = Mathf.Lerp(aFrom, aTo, t);
                image.color = c;
                yield return null;
            }
            yield return new WaitForSeconds(0.25f);
            if (onComplete != null)
                onComplete();
        }
    }
}
