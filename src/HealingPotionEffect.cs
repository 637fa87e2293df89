/*
 * An item effect that, when used, sets the player's health to its maximum, refreshes the health
 * display and logs a restore message.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "HealingPotionEffect", menuName = "PRIVEVIO/Items/Effects/HealingPotionEffect", order = 1)]
public class HealingPotionEffect : ItemEffect
{
    public override void Activate(Item item)
    {
        Player.instance.health = Player.instance.maxHealth;
        GameManager.instance.uiManagerScript.UpdatePlayerHealth();
        GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + "'s health is fully restored");
    }
}
