/*
 * Lets a thief steal one random unequipped item from the player's inventory the first time this
 * fires with something stealable, storing it on the enemy and setting its stolen flag.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "ThiefDamageEffect", menuName = "PRIVEVIO/EnemyEffects/ThiefDamageEffect", order = 1)]
public class ThiefDamageEffect : EnemyEffect
{
	public override void Activate(Coord gridPosition, Enemy enemy = null)
	{
        if (!enemy.haveStolenItem)
        {
            if (GameManager.instance.itemManagerScript.inventory.Count > 0)
            {
                // Shuffling a ToArray copy lets the loop remove from the real inventory without
                // disturbing its own iteration.
                InventoryItem[] shuffledInventory = Utility.ShuffleArray(GameManager.instance.itemManagerScript.inventory.ToArray(), Random.Range(-int.MaxValue, int.MaxValue));
                for (int i = 0; i < shuffledInventory.Length; i++)
                {
                    // Only the first unequipped item is taken; if every item is equipped, nothing
                    // is taken and the flag stays false.
                    if (!shuffledInventory[i].equipped)
                    {
                        GameManager.instance.itemManagerScript.RemoveItemFromInventory(shuffledInventory[i]);
                        enemy.stolenItem = shuffledInventory[i];
                        GameManager.instance.uiManagerScript.AddInfoText("Thief stole " + enemy.stolenItem.item.itemName + " from " + Player.instance.entityName);
                        GameManager.instance.uiManagerScript.AddInfoText("Thief is now fleeing with the stolen item");
                        enemy.haveStolenItem = true;
                        return;
                    }
                }
            }
        }
	}
}
