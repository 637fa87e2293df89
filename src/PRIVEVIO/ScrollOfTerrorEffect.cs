/*
 * An item effect that gives each enemy in the game manager's list a random number of terror turns
 * scaled by the utility modifier.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "ScrollOfTerrorEffect", menuName = "PRIVEVIO/Items/Effects/ScrollOfTerrorEffect", order = 1)]
    public class ScrollOfTerrorEffect : ItemEffect
    {
        int minNumberOfTerrorTurns = 4;
        int maxNumberOfTerrorTurns = 8;

        public override void Activate(Item item)
        {
            // Apply terror to every enemy in the level.
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                // Int Random.Range excludes its top, hence max + 1; with modifier 1 the result is
                // 4 to 8 turns.
                GameManager.instance.enemies[i].inTerrorTurns = Random.Range(Mathf.FloorToInt(minNumberOfTerrorTurns * GameManager.instance.utilityModifier), Mathf.CeilToInt((maxNumberOfTerrorTurns + 1) * GameManager.instance.utilityModifier));
            }
        }
    }
}
