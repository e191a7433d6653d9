/*
 * Marker component for gargoyle perch points, whose Occupied flag gargoyles set and clear to claim
 * nodes in setNextNode.
 */
using UnityEngine;

namespace Dalsatix
{
    public class GargoylePathNode : MonoBehaviour
    {
        [HideInInspector] public bool Occupied;
    }
}
