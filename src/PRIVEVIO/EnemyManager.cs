/*
 * Picks an enemy prefab for a 1-based level by drawing from that level's weighted table row, and
 * uses the last row for levels past the table.
 */
using UnityEngine;

namespace PRIVEVIO
{
	public class EnemyManager : MonoBehaviour {
        public GameObject[] enemies;
        public LevelEnemyProbability[] levelEnemyProbabilities;

        public GameObject GetEnemyPrefab(int level)
        {
            // Level 1 maps to row 0. With three rows, level 5 becomes 4 and falls back to row 2.
            level--;
            if (level < levelEnemyProbabilities.Length)
            {
                Debug.Log(level);
                return enemies[levelEnemyProbabilities[level].enemies[Utility.RandomChance(levelEnemyProbabilities[level].enemyProbabilities)]];
            }

            level = levelEnemyProbabilities.Length - 1;
            return enemies[levelEnemyProbabilities[level].enemies[Utility.RandomChance(levelEnemyProbabilities[level].enemyProbabilities)]];
        }
    }

}
