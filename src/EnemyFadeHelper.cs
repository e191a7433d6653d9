/*
 * Fades the material of every child renderer by driving its _Fade float from 1 to 0 over one
 * second, then invokes the optional completion callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dalsatix
{
    public class EnemyFadeHelper : MonoBehaviour
    {
        private Material[] mats;

        public void Awake()
        {
            var rs = GetComponentsInChildren<Renderer>();
            mats = new Material[rs.Length];
            for (var i = 0; i < mats.Length; i++)
            {
                // Renderer.material returns a per-renderer instance, so the fade affects only this
                // object's renderers.
                mats[i] = rs[i].material;
            }
        }

        public void Fade(Action onComplete)
        {
            StartCoroutine(fadeCoroutine(onComplete));
        }

        private IEnumerator fadeCoroutine(Action onComplete)
        {
            const float duration = 1;
            var t = 0f;
            var aFrom = 1;
            var aTo = 0;
            while (t < 1)
            {
                // t can pass 1 on the last frame, but Mathf.Lerp clamps it, so the final value
                // written is exactly 0.
                t += Time.deltaTime / duration;
                for (var i = 0; i < mats.Length; i++)
                {
                    mats[i].SetFloat("_Fade", Mathf.Lerp(aFrom, aTo, t));
                }
                yield return null;
            }
            onComplete?.Invoke();
        }
    }
}
