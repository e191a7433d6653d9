/*
 * In non-stereo mode, scales every RectTransform here, this object's own and inactive children's
 * included, by MOD. This covers size, anchored position and Text font size. Doing it in Awake lets
 * later Start methods read the enlarged layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalsatix
{
    public class UIMonoModeEnlarger : MonoBehaviour
    {
        public const float MOD = 1.45f;
        public void Awake()
        {
            if (Persistence.CameraType.Equals(CameraManager.CameraType.Stereo))
            {
                return;
            }
            var rectTrs = this.GetComponentsInChildren<RectTransform>(true);
            foreach (var t in rectTrs)
            {
                var s = t.sizeDelta;
                s.x *= MOD;
                s.y *= MOD;
                t.sizeDelta = s;
                var pos = t.anchoredPosition;
                pos.x *= MOD;
                pos.y *= MOD;
                t.anchoredPosition = pos;
                var txt = t.GetComponent<Text>();
                if (txt)
                {
                    // The cast truncates: a 14-point font becomes 20, not 20.3.
                    txt.fontSize = (int)(txt.fontSize * MOD);
                }
            }
        }
    }
}
