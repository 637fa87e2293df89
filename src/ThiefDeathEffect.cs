/*
 * On the thief's death, hands any stolen item back through the item manager and reports the
 * outcome.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "ThiefDeathEffect", menuName = "PRIVEVIO/EnemyEffects/ThiefDeathEffect", order = 1)]
public class ThiefDeathEffect : EnemyEffect
{
	public override void Activate(Coord gridPosition, Enemy enemy = null)
	{
        if (enemy.haveStolenItem)
        {
            // The returned bool only picks the message: true means recovered, false is reported as
            // discarded for a full inventory.
            if (GameManager.instance.itemManagerScript.AddRecoveredItemToInventory(enemy.stolenItem))
            {
                GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + " recovered " + enemy.stolenItem.item.itemName + " from thief");
            }
            else
            {
                GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + " recovered " + enemy.stolenItem.item.itemName + " from thief, but discarded it cause his inventory was full");
            }
        }
	}
}
