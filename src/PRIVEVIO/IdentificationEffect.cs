/*
 * An item effect that marks the used item identified and logs a message naming it; an item already
 * identified only gets the message.
 */
using UnityEngine;

namespace PRIVEVIO
{
    [CreateAssetMenu(fileName = "IdentificationEffect", menuName = "PRIVEVIO/Items/Effects/IdentificationEffect", order = 1)]
    public class IdentificationEffect : ItemEffect
    {
        public override void Activate(Item item)
        {
            // Only mark identified if not already identified.
            if (!item.identified)
            {
                item.identified = true;
            }
            GameManager.instance.uiManagerScript.AddInfoText("You used the " + item.itemName);
        }
    }
}
