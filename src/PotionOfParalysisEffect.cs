/*
 * An item effect that stuns the player: it adds 40 to the energy balance, sets the stunned flag,
 * activates stunnedPE and logs a message.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "PotionOfParalysisEffect", menuName = "PRIVEVIO/Items/Effects/PotionOfParalysisEffect", order = 1)]
public class PotionOfParalysisEffect : ItemEffect
{
    public override void Activate(Item item)
    {
        Player.instance.energyBalance += 40; // Eliminates ability to act for 4 turns.
        Player.instance.stunned = true;
        Player.instance.stunnedPE.SetActive(true);
        GameManager.instance.uiManagerScript.AddInfoText(Player.instance.entityName + "'s feel his entire body go numb, as he drinks the Potion Of Paralysis.");
    }
}
