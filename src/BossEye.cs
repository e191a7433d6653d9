/*
 * Animates a boss eye through a shared material and lets callers set a red or green eye colour.
 * After a random interval it steps the material's _cell value through frames 0 to 5 and back,
 * hiding the eye texture from frame 2 onward. Each Update first advances any running blink, then
 * the idle timer that may start the next one. A new blink starts only while play is set.
 */
using UnityEngine;

namespace Dalsatix
{
    public class BossEye : MonoBehaviour
    {
        [SerializeField] private bool play;

        [SerializeField] private Color eyeColorRed;
        [SerializeField] private Color eyeColorGreen;

        private Material eyeMat;

        /// <summary>
        /// This is true while a blink runs, and it is cleared only when the rewind passes frame 0.
        /// </summary>
        private bool playBlink;
        private bool rewindBlink;
        private int blinkSpriteNum;

        private float blinkTime;

        [SerializeField] private float minBlinkInterval = 2.0f;
        private float maxBlinkInterval = 5.0f;
        private float blinkInterval = 5.0f;

        private float idleTime;
        private float idleTimeOffset;

        private float blinkSpeed = 0.1f;

        public void Awake()
        {
            // The shared material is edited directly, so every renderer using it shows the same
            // blink and colour.
            eyeMat = this.GetComponent<Renderer>().sharedMaterial;
            blinkInterval = UnityEngine.Random.Range(minBlinkInterval, maxBlinkInterval);
            eyeMat.SetFloat("_cell", 0.0f);
            eyeMat.SetColor("_EyeColor", Color.black);
        }

        public void Update()
        {
            blinkAnimation();

            idle();
        }

        public void StartBlinking()
        {
            play = true;
        }

        public void StopBlinking()
        {
            play = false;
        }

        public bool IsBlinking()
        {
            return playBlink;
        }

        public float GetBlinkSpeed()
        {
            return blinkSpeed;
        }

        public void SetBlinkSpeed(float speed)
        {
            blinkSpeed = speed;
        }

        public void SetEyeColorRed()
        {
            eyeMat.SetColor("_EyeColor", eyeColorRed);
        }

        public void SetEyeColorGreen()
        {
            eyeMat.SetColor("_EyeColor", eyeColorGreen);
            StopBlinking();
        }

        // Run the Blinking effect
        private void blinkAnimation()
        {
            if (!playBlink)
            {
                return;
            }

            blinkTime += Time.deltaTime;

            if (blinkTime >= blinkSpeed)
            {
                // Trace: the frames sent are 0, 1, 2, 3 and 4, then 5 once the counter reaches 5
                // and rewinds, then 4 down to 0. The counter then hits -1, and the blink ends with
                // the eye texture shown again.
                eyeMat.SetFloat("_cell", blinkSpriteNum);

                if (!rewindBlink)
                {
                    blinkSpriteNum++;
                }
                else
                {
                    blinkSpriteNum--;
                }

                if (blinkSpriteNum == 2)
                {
                    eyeMat.SetFloat("_hideEyeTex", 1f);
                }
                else if (blinkSpriteNum == 5)
                {
                    rewindBlink = true;
                }
                else if (blinkSpriteNum == -1 && rewindBlink)
                {
                    blinkSpriteNum = 0;
                    rewindBlink = false;
                    playBlink = false;
                    eyeMat.SetFloat("_hideEyeTex", 0f);
                }

                blinkTime = 0.0f;
            }
        }

        // Idle time remaining until the next blinking
        private void idle()
        {
            idleTime += Time.deltaTime;

            if (idleTime > (blinkInterval + idleTimeOffset))
            {
                if (!IsBlinking() && play)
                {
                    playBlink = true;
                }

                // The integer overload of Random.Range excludes its maximum, so an interval of 4.7
                // seconds gives an offset of 0 or 1 whole seconds. The offset uses the old
                // interval, before a new one is drawn.
                idleTimeOffset = UnityEngine.Random.Range(0, (int) (blinkInterval * 0.5f));
                idleTime = 0.0f;
                blinkInterval = Random.Range(minBlinkInterval, maxBlinkInterval);
            }
        }
    }
}
