/*
 * Holds boss path settings for one node: whether rocks may drop there and how long to idle. The
 * idle time is zero when MaxIdleSecs is not positive; otherwise it is random between the two
 * bounds.
 */
using UnityEngine;

namespace Dalsatix
{
    public class BossPathNode : MonoBehaviour
    {
        public bool CanDropRocksHere;
        public float MinIdleSecs;
        public float MaxIdleSecs;

        public float GetIdleSecs()
        {
            if (MaxIdleSecs <= 0.0f)
            {
                return 0.0f;
            }
            return UnityEngine.Random.Range(MinIdleSecs, MaxIdleSecs);
        }
    }
}
