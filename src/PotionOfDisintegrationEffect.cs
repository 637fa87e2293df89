/*
 * An item effect that kills the player: health goes to zero, the cause-of-death text is stored on
 * the game manager and logged, then GameOver is called.
 */
using UnityEngine;
using PRIVEVIO;

[CreateAssetMenu(fileName = "PotionOfDisintegrationEffect", menuName = "PRIVEVIO/Items/Effects/PotionOfDisintegrationEffect", order = 1)]
public class PotionOfDisintegrationEffect : ItemEffect
{
    public override void Activate(Item item)
    {
        Player.instance.health = 0;
        GameManager.instance.causeOfDeathStr = Player.instance.entityName +" was killed when he consumed the Potion Of Disintegration.";
        GameManager.instance.uiManagerScript.AddInfoText(GameManager.instance.causeOfDeathStr);
        GameManager.instance.GameOver();
    }
}
