/*
 * Plays the defeat fade. The overlay darkens to half alpha over 2 s, then this object's image
 * fades in over 1 s. After 5 s more, control passes to GameManager to load the game-over scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIPlayerDead : MonoBehaviour
    {
        public Image Overlay;
        public void Show()
        {
            this.Overlay.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.showCoroutine());
        }
        private System.Collections.IEnumerator showCoroutine()
        {
            var t = 0f;
            var aFrom = 0f;
            var aTo = 0.5f;
            var image = this.GetComponent<Image>();
            // Hidden first so the image stays invisible during the overlay phase. The second loop
            // reuses aFrom of 0.
            image.color = new Color(1, 1, 1, aFrom);
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / 2f;
                var c = this.Overlay.color;
                c.a = Mathf.Lerp(aFrom, aTo, t);
                this.Overlay.color = c;
                yield return null;
            }
            t = 0f;
            aTo = 1f;
            while (t < 1f)
            {
                t += Time.unscaledDeltaTime / 1f;
                var c = image.color;
                c.a = Mathf.Lerp(aFrom, aTo, t);
                image.color = c;
                yield return null;
            }
            // Unlike the unscaled fades, WaitForSeconds counts scaled time.
            yield return new WaitForSeconds(5f);
            GameManager.Instance.ToGameOverScene();
        }
    }
}
