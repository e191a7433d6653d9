/*
 * Animates a dialogue window. ShowWindow activates the object and slides the window in from the
 * right while fading it up. SetText replaces the text and lifts it into place with a fade.
 * SetAvatar fades the current portrait out sideways before fading the new one in. HideWindow
 * reverses the window slide, fades avatar and text along with the window, and deactivates the
 * object at the end, which also stops any coroutine still running on it. Start records the
 * laid-out positions as the shown positions, so the layout must be final by then.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIDialogue : MonoBehaviour
    {
        /// <summary>
        /// Durations are in seconds. Each coroutine advances t by Time.deltaTime divided by its
        /// duration, so at 60 frames per second a 0.2 s step takes about 12 frames. Progress stops
        /// while Time.timeScale is zero.
        /// </summary>
        private const float TEXT_CHANGE_DURATION_SECS = 0.2f;
        private const float WINDOW_TRANSITION_DURATION_SECS = 0.2f;
        private const float AVATAR_SWAP_DURATION = 0.2f;
        /// <summary>
        /// Portraits picked by SetAvatar; spriteS1 also serves any name SetAvatar does not
        /// recognise.
        /// </summary>
        [SerializeField] private Sprite spriteS1;
        [SerializeField] private Sprite spriteS2;
        [SerializeField] private Sprite spriteS3;
        [SerializeField] private Sprite spriteL;
        private Image window;
        private Image avatar;
        private Text text;
        /// <summary>
        /// Name of the portrait on screen. Empty means none, which makes the next swap skip its
        /// fade-out phase.
        /// </summary>
        private string avatarName;
        /// <summary>
        /// Each pair is a hidden and a shown anchored position. The shown value is read from the
        /// layout in Start and the hidden value is an offset from it. The text pair holds y
        /// positions.
        /// </summary>
        private float windowXHide;
        private float windowXShow;
        private float avatarXHide;
        private float avatarXShow;
        private float textYHide;
        private float textYShow;
        public void Awake()
        {
            this.window = this.GetComponent<Image>();
            this.text = Utils.FindChild(this.transform, "Text").GetComponent<Text>();
            this.avatar = Utils.FindChild(this.transform, "Avatar").GetComponent<Image>();
        }
        public void Start()
        {
            // In objects loaded with the scene, all Awake calls run before any Start, so these
            // reads already see Awake-time resizing such as UIMonoModeEnlarger's.
            this.windowXShow = this.window.rectTransform.anchoredPosition.x;
            this.avatarXShow = this.avatar.rectTransform.anchoredPosition.x;
            this.textYShow = this.text.rectTransform.anchoredPosition.y;
            this.avatarName = string.Empty;
            // Fully transparent until the first SetAvatar fades a portrait in.
            this.avatar.color = new Color(1, 1, 1, 0);
            // The mono offsets are the stereo ones times 1.45, the UIMonoModeEnlarger.MOD factor.
            // 30 becomes 43.5, 20 becomes 29 and 15 becomes 21.75, so slide distances stay
            // proportional to the enlarged layout.
            if (Persistence.CameraType.Equals(CameraManager.CameraType.Stereo))
            {
                this.windowXHide = this.windowXShow + 30f;
                this.avatarXHide = this.avatarXShow + 20f;
                this.textYHide = this.textYShow - 15f;
            }
            else
            {
                this.windowXHide = this.windowXShow + 43.5f;
                this.avatarXHide = this.avatarXShow + 29f;
                this.textYHide = this.textYShow - 21.75f;
            }
            this.gameObject.SetActive(false);
        }
        public void ShowWindow()
        {
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.windowMovementCoroutine(true));
        }
        public void HideWindow()
        {
            this.StartCoroutine(this.windowMovementCoroutine(false));
        }
        public void SetText(string text)
        {
            this.text.text = text;
            this.StartCoroutine(this.changeTextCoroutine());
        }
        public void SetAvatar(string avatarName)
        {
            // Repeating the current name does nothing, so the swap animation does not replay.
            if (!this.avatarName.Equals(avatarName))
            {
                Sprite sp = null;
                switch (avatarName)
                {
                    case "S1": sp = this.spriteS1; break;
                    case "S2": sp = this.spriteS2; break;
                    case "S3": sp = this.spriteS3; break;
                    case "L": sp = this.spriteL; break;
                    default: sp = this.spriteS1; break;
                }
                // StartCoroutine runs the coroutine up to its first yield before returning, so the
                // coroutine still sees the previous avatarName. The assignment must stay after
                // this call for the fade-out check to work.
                this.StartCoroutine(this.swapAvatarCoroutine(sp));
                this.avatarName = avatarName;
            }
        }
        public void ClearText()
        {
            this.text.text = string.Empty;
        }
        /// <summary>
        /// Only the name is forgotten and the sprite stays visible. The next SetAvatar, even with
        /// the same name, skips the fade-out, so the portrait jumps to transparent at the hidden
        /// position and then fades in.
        /// </summary>
        public void ClearAvatar()
        {
            this.avatarName = string.Empty;
        }
        /// <summary>
        /// t climbs from 0 past 1, and Mathf.Lerp clamps, so the last frame lands exactly on the
        /// target. Showing fades only the window. Hiding copies the window's colour, alpha
        /// included, onto avatar and text so all three fade together.
        /// </summary>
        private System.Collections.IEnumerator windowMovementCoroutine(bool show)
        {
            var t = 0f;
            var xFrom = show ? this.windowXHide : this.windowXShow;
            var xTo = show ? this.windowXShow : this.windowXHide;
            var aFrom = show ? 0f : 1f;
            var aTo = show ? 1f : 0f;
            while (t < 1)
            {
                t += Time.deltaTime / WINDOW_TRANSITION_DURATION_SECS;
                var c = this.window.color;
                c.a = Mathf.Lerp(aFrom, aTo, t);
                this.window.color = c;
                if (!show)
                {
                    this.avatar.color = c;
                    this.text.color = c;
                }
                var aPos = this.window.rectTransform.anchoredPosition;
                aPos.x = Mathf.Lerp(xFrom, xTo, t);
                this.window.rectTransform.anchoredPosition = aPos;
                yield return null;
            }
            if (!show)
            {
                this.gameObject.SetActive(false);
            }
        }
        private System.Collections.IEnumerator swapAvatarCoroutine(Sprite swapTo)
        {
            var t = 0f;
            var duration = 0.1f;
            var aHide = 0;
            var aShow = 1;
            // Example: swapping "S1" for "S2" spends about 0.1 s sliding S1 right by avatarXHide
            // minus avatarXShow while fading it, then about 0.1 s bringing S2 back. With no
            // previous portrait only the second phase runs.
            if (!string.IsNullOrEmpty(this.avatarName))
            {
                while (t < 1f)
                {
                    t += Time.deltaTime / duration;
                    var c = this.avatar.color;
                    c.a = Mathf.Lerp(aShow, aHide, t);
                    this.avatar.color = c;
                    var aPos = this.avatar.rectTransform.anchoredPosition;
                    aPos.x = Mathf.Lerp(this.avatarXShow, this.avatarXHide, t);
                    this.avatar.rectTransform.anchoredPosition = aPos;
                    yield return null;
                }
                // The fade-out loop left t at or above 1, so it is reset for the fade-in phase.
                t = 0f;
            }
            // The sprite changes only while the portrait is fully transparent, or about to be made
            // so.
            this.avatar.sprite = swapTo;
            while (t < 1f)
            {
                t += Time.deltaTime / duration;
                var c = this.avatar.color;
                c.a = Mathf.Lerp(aHide, aShow, t);
                this.avatar.color = c;
                var aPos = this.avatar.rectTransform.anchoredPosition;
                aPos.x = Mathf.Lerp(this.avatarXHide, this.avatarXShow, t);
                this.avatar.rectTransform.anchoredPosition = aPos;
                yield return null;
            }
        }
        /// <summary>
        /// The text rises from 15 units below its rest y, or 21.75 in mono, while its alpha goes 0
        /// to 1. SetText already swapped the string, so the new text first appears almost
        /// transparent.
        /// </summary>
        private System.Collections.IEnumerator changeTextCoroutine()
        {
            var t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / TEXT_CHANGE_DURATION_SECS;
                var c = this.text.color;
                c.a = Mathf.Lerp(0, 1, t);
                this.text.color = c;
                var aPos = this.text.rectTransform.anchoredPosition;
                aPos.y = Mathf.Lerp(this.textYHide, this.textYShow, t);
                this.text.rectTransform.anchoredPosition = aPos;
                yield return null;
            }
        }
    }
}
