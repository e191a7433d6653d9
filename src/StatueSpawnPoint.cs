/*
 * Spawns a statue prefab at this point and hands it this object's direct children, in hierarchy
 * order, as its path.
 */
using System;
using UnityEngine;

namespace Dalsatix
{
    public class StatueSpawnPoint : MonoBehaviour
    {
        public GameObject EnemyPrefab;

        public void Spawn(Action<Enemy> onDead)
        {
            GameObject obj = Instantiate(EnemyPrefab, transform.position, Quaternion.identity) as GameObject;
            StatueEnemy enemy = obj.GetComponent<StatueEnemy>();
            // Children are read in sibling order, which sets the order the statue walks the path.
            Transform[] pathNodes = new Transform[transform.childCount];
            int index = 0;
            foreach (Transform child in transform)
            {
                pathNodes[index] = child;
                index++;
            }
            // Path nodes must be set before Init, since Init reads the first node.
            enemy.SetPathNodes(pathNodes);
            enemy.Init(onDead);
        }
    }
}
