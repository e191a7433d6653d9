/*
 * Shows frames per second, smoothed by an exponential moving average and refreshed once per
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIFPSDisplay : MonoBehaviour
    {
        private const float REFRESH_INTERVAL_SECS = 1f;
        private float refreshSecs;
        private float delta;
        private Text uiText;
        public void Awake()
        {
            this.uiText = this.GetComponent<Text>();
        }
        public void Update()
        {
            this.refreshSecs += Time.unscaledDeltaTime;
            // Each frame, delta moves a tenth of the way toward the latest unscaled frame time. At
            // a steady 0.02 s it converges to 0.02, shown as "50.00 FPS". Unscaled time keeps it
            // counting while paused.
            this.delta += (Time.unscaledDeltaTime - this.delta) * 0.1f;
            if (this.refreshSecs >= REFRESH_INTERVAL_SECS)
            {
                var fps = 1f / this.delta;
                this.uiText.text = string.Format("{0:F2} FPS", fps);
                this.refreshSecs = 0f;
            }
        }
    }
}
