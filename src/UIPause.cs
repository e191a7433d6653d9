/*
 * Shows or hides the pause panel and its overlay together, by active state only, with no
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIPause : MonoBehaviour
    {
        public Image Overlay;
        public void Show()
        {
            this.Overlay.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
        }
        public void Hide()
        {
            this.Overlay.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}
