/*
 * Fades in a row of health blocks and removes blocks as health drops. Awake hides it at alpha 0.
 * SetHealth fades every block past the current health and flashes the first block at one point
 * left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIHealth : MonoBehaviour
    {
        private CanvasGroup canvasGroup;
        private UIHealthBlock[] healthBlocks;
        public void Awake()
        {
            this.canvasGroup = this.GetComponent<CanvasGroup>();
            this.healthBlocks = this.GetComponentsInChildren<UIHealthBlock>();
            this.gameObject.SetActive(false);
            this.canvasGroup.alpha = 0;
        }
        public void Show()
        {
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.showCoroutine());
        }
        private System.Collections.IEnumerator showCoroutine()
        {
            var t = 0f;
            var aFrom = 0f;
            var aTo = 1f;
            while (t < 1f)
            {
                // Scaled time, so the 0.5 s fade halts while Time.timeScale is zero.
                t += Time.deltaTime / 0.5f;
                this.canvasGroup.alpha = Mathf.Lerp(aFrom, aTo, t);
                yield return null;
            }
        }
        public void Hide()
        {
            this.canvasGroup.alpha = 0;
            this.gameObject.SetActive(false);
        }
        public void SetHealth(int health)
        {
            for (int i = 0, length = this.healthBlocks.Length; i < length; i++)
            {
                var hb = this.healthBlocks[i];
                // Block i stays only while health exceeds i. Example with five blocks and health
                // 2: blocks 2, 3 and 4 fade. The Showing check keeps an already faded block from
                // restarting its fade.
                if (health < i + 1 && hb.Showing)
                {
                    hb.FadeOut();
                }
            }
            // If health then reaches 0, FadeOut on block 0 stops this flash.
            if (health == 1)
            {
                this.healthBlocks[0].StartFlashing();
            }
        }
    }
}
