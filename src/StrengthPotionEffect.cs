/*
 * An item effect that raises the player's strength by one, logs the gain, then calls
 * PotionOfStrengthConsumed on the player.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenuAttribute(fileName = "PotionOfStrengthEffect", menuName = "PRIVEVIO/Items/Effects/PotionOfStrengthEffect", order = 1)]
public class StrengthPotionEffect : ItemEffect
{
    public override void Activate(Item item)
    {
        Player.instance.strength++;
        GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + " feels stronger, as the he gains 1 strength point.");
        Player.instance.PotionOfStrengthConsumed();
    }
}
